/*
 * Shows the drift evaluation summary on the race result screen: a title, five evaluation names
 * with their counts, and a DetailPage switch that moves the whole panel between two positions set
 * in the inspector.
 */
using UnityEngine;

public class UIRaceResultDriftScript : MonoBehaviour {
	/// <summary>
	/// detailX and detailY place the panel when the detail page is shown; basicX and basicY place
	/// it otherwise.
	/// </summary>
	[SerializeField]
	private float detailY = 0;
	[SerializeField]
	private float detailX = 0;
	[SerializeField]
	private float basicY = 0;
	[SerializeField]
	private float basicX = 0;
	// 項目私設定用
	[SerializeField]
	private UILabel	labelLATE;
	[SerializeField]
	private UILabel	labelLATE_value;

	[SerializeField]
	private UILabel	labelEARLY;
	[SerializeField]
	private UILabel	labelEARLY_value;

	[SerializeField]
	private UILabel	labelGOOD;
	[SerializeField]
	private UILabel	labelGOOD_value;

	[SerializeField]
	private UILabel	labelEXCELLENT;
	[SerializeField]
	private UILabel	labelEXCELLENT_value;

	[SerializeField]
	private UILabel	labelULTIMATE;
	[SerializeField]
	private UILabel	labelULTIMATE_value;
	
	[SerializeField]
	private UILabel	labalTitle;

	// タイトルを設定する
	public void SetTitle(string title)
	{
		labalTitle.text = title;
	}

	// 評価ラベルテキストを設定する
	public void SetEvalutionLabel(string textLate, string textEarly, string textGood, string textExcellent, string textUltimate)
	{
		labelLATE.text = textLate;
		labelEARLY.text = textEarly;
		labelEXCELLENT.text = textExcellent;
		labelGOOD.text = textGood;
		labelULTIMATE.text = textUltimate;
	}

	// 評価値ラベルテキストを設定する
	public void SetEvalutionValue(int late, int early, int good, int excellent, int ultimate)
	{
		// "00" pads to at least two digits, so 7 shows as "07" while 123 stays "123".
		labelLATE_value.text = late.ToString("00");
		labelEARLY_value.text = early.ToString("00");
		labelEXCELLENT_value.text = excellent.ToString("00");
		labelGOOD_value.text = good.ToString("00");
		labelULTIMATE_value.text = ultimate.ToString("00");
	}

	// 詳細ページを表示する
	public bool DetailPage
	{
		set
		{
			// Only x and y are replaced; the current z is kept.
			Vector3 pos = this.transform.localPosition;
			if(value)
			{
				pos.y = detailY;
				pos.x = detailX;
			}
			else
			{
				pos.y = basicY;
				pos.x = basicX;
			}
			this.transform.localPosition = pos;
		}
	}

	// Use this for initialization
	void Start () {
		// Starts on the basic layout.
		DetailPage = false;
	}
}
