/*
 * Displays one drift corner's result row: a corner number label, plus IN and OUT sub-items that
 * each have title, evaluation and difference labels found by child name in Awake.
 */
using UnityEngine;

public class UIRaceResultDriftCornerScript : MonoBehaviour
{
	[SerializeField]
	private UILabel	labelCornerNo;
	[SerializeField]
	private GameObject objectIn;
	[SerializeField]
	private GameObject objectOut;

	private ResultLabelItem labelItemIn;
	private ResultLabelItem labelItemOut;

	// 表示用文字列
	public static string textCorner = "コーナー";
	public static string textIn = "IN";
	public static string textOut = "OUT";

	public static string GetGameObjectName(int no)
	{
		return "Corner" + no;
	}

	// 番号表示
	public void SetCornerNo(int no)
	{
		// With the default text, corner 3 reads "コーナー3".
		labelCornerNo.text = textCorner + no;
		labelItemIn.Title = textIn;
		labelItemOut.Title = textOut;
	}

	// 結果全て設定
	public void SetupResult(string inEval, string inDiff, string outEval, string outDiff)
	{
		labelItemIn.Evalution = inEval;
		labelItemIn.Diff = inDiff;
		labelItemOut.Evalution = outEval;
		labelItemOut.Diff = outDiff;
	}

	// Awake is called.
	void Awake () {
		labelItemIn.SetupGameObject(objectIn);
		labelItemOut.SetupGameObject(objectOut);
	}

	/// <summary>
	/// Being a struct held in fields, SetupGameObject called on labelItemIn updates the field
	/// itself; working on a local copy would leave the field's labels unset.
	/// </summary>
	private struct ResultLabelItem
	{
		private UILabel labelTitle;
		private UILabel labelEval;
		private UILabel labelDiff;

		public string Title{
			get{return labelTitle.text;}
			set{labelTitle.text = value;}
		}
		public string Evalution{
			get{return labelEval.text;}
			set{labelEval.text = value;}
		}
		public string Diff{
			get{return labelDiff.text;}
			set{labelDiff.text = value;}
		}
		public void SetupGameObject(GameObject obj) {
			// Each child "Title", "Eval" and "Diff" needs a UILabel, or this throws.
			labelTitle = obj.transform.FindChild("Title").GetComponent<UILabel>();
			labelEval = obj.transform.FindChild("Eval").GetComponent<UILabel>();
			labelDiff = obj.transform.FindChild("Diff").GetComponent<UILabel>();
		}
	}
}
