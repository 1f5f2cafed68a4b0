/*
 * Builds the race result screen. The basic page shows player and rival times, top speed, 0-100 or
 * 0-60 time and a drift grade tally; the detail page lists each corner's entry and exit grades and
 * distances. initText copies localized strings into statics shared with the formatters and
 * UIRaceResultDriftCornerScript, so call it before SetResult, or NumEvalDriftInfo keeps its
 * built-in grade names. SetResult formats every value by isYardMile for the child result scripts.
 * The detail buttons swap pages, and display shows or hides the content.
 */
using System.Text;
using UnityEngine;

/// <summary> 結果表示 </summary>
public class UIRaceResultScript : MonoBehaviour
{
	//================================================================
	private const string textIdUltimate				= "100010001";
	/// <summary>
	/// Keys into the shared text list for grade names, titles, button captions and corner labels.
	/// </summary>
	private const string textIdExcellent			= "100010002";
	private const string textIdGood					= "100010003";
	private const string textIdLate					= "100010004";
	private const string textIdEarly				= "100010005";
	
	private const string textIdTime					= "100011001";
	private const string textIdMaxSpeed				= "100011002";
	private const string textId0_100kmh				= "100011003";
	private const string textId0_60mph				= "100011004";

	private const string textIdDrift				= "100011005";
	private const string textIdPlayer				= "100011006";
	private const string textIdRival				= "100011007";

	private const string textIdButtonDetail			= "100011101";
	private const string textIdButtonNext			= "100011102";
	private const string textIdButtonBack			= "100011103";
	private const string textIdButtonShare			= "100011104";

	private const string textIdCorner				= "100011201";
	private const string textIdIn					= "100011202";
	private const string textIdOut					= "100011203";

	//================================================================
	[SerializeField] private GameObject objPageBasic;
	/// <summary>
	/// The Content child of the basic page, which display toggles without touching objPageBasic
	/// itself.
	/// </summary>
	private GameObject objPageBasicContent;
	[SerializeField] private GameObject objPageDetail;
	[SerializeField] private GameObject objBlockBoth;

	[SerializeField] private UIRaceResultPlayerScript resultPlayer;
	[SerializeField] private UIRaceResultPlayerScript resultEnemy;
	[SerializeField] private UIRaceResultDriftScript resultDrift;
	[SerializeField] private UIRaceResultDetailScript resultDetail;

	//----------------------------------------------------------------

	[SerializeField] private UILabel labelButtonDetail;
	[SerializeField] private UILabel labelButtonNext;
	[SerializeField] private UILabel labelButtonBack;
	[SerializeField] private UILabel labelButtonShare;

	//----------------------------------------------------------------

	[SerializeField] private UILabel labelTitleTime;
	[SerializeField] private UILabel labelTitleMaxSpeed;
	[SerializeField] private UILabel labelTitle0_100Accel;

	/// <summary>
	/// Picks miles and yards over kilometres and metres for every formatted value and title; set it
	/// before SetResult.
	/// </summary>
	public bool isYardMile;	//フィート/イエード単位

	//================================================================
	public void initText()
	{
		setupInitText();
	}
	public UIUserProfileScript GetUserProfileScript(bool player_flag)
	{
		// True returns the player's profile script, false the rival's.
		UIRaceResultPlayerScript rs = player_flag ? resultPlayer : resultEnemy;
		return rs.GetUserProfileScript();
	}
	public void SetResult(RaceUIScript.ResultInfo info)
	{
		// The titles depend on isYardMile, just as the values do.
		setupCarResultTitle();
		setupCarResult(info.playerResult, resultPlayer);
		setupCarResult(info.enemyResult , resultEnemy);
		setupCornerResult(info.cornerResult);

	}

	private void setupCarResult(RaceUIScript.ResultInfo.RaceCarResult carResult, UIRaceResultPlayerScript result)
	{
		result.SetTime(toStringGoalTime(carResult.time));
		result.SetMaxSpeed(toStringSpeed(carResult.maxSpeed));
		result.Set0_100Accel(toStringSecondTime(carResult.timeTo100));
	}
	/// <summary>リザルトタイトルの文字をセットアップ</summary>
	private void setupCarResultTitle()
	{
		var textList = GARRIREXRacing.service.textList;
		labelTitleTime.text = textList.GetText(textIdTime);
		labelTitleMaxSpeed.text = textList.GetText(textIdMaxSpeed);
		labelTitle0_100Accel.text = textList.GetText(isYardMile ? textId0_60mph : textId0_100kmh);
	}
	/// <summary>コーナーのリザルトをセットアップ</summary>
	private void setupCornerResult(RaceUIScript.CornerResultItem[] cornerResults)
	{
		int driftScoreTotal = 0;	//ドリフトスコアの合計
		NumEvalDriftInfo evalNum = new NumEvalDriftInfo();

		int cornerNo = 1;			//コーナー数
		// Corner items are created for the full count before the loop numbers them from 1.
		resultDetail.CreateCornerItems(cornerResults.Length);
		foreach(var cr in cornerResults)
		{
			// Entry and exit grades both count toward the tally.
			countDriftResult(ref evalNum, cr.In);
			countDriftResult(ref evalNum, cr.Out);
			driftScoreTotal += setupCornerDriftResult(cornerNo, cr.In, cr.Out);
			cornerNo++;
		}
		resultDrift.SetTitle(GARRIREXRacing.service.textList.GetText(textIdDrift));
		resultDrift.SetEvalutionLabel(NumEvalDriftInfo.textLate, NumEvalDriftInfo.textEarly, NumEvalDriftInfo.textGood, NumEvalDriftInfo.textExcellent, NumEvalDriftInfo.textUltimate);
		resultDrift.SetEvalutionValue(evalNum.Late, evalNum.Early, evalNum.Good, evalNum.Excellent, evalNum.Ultimate);
	}
	/// <summary>
	/// None and any unlisted grade add nothing.
	/// </summary>
	private void countDriftResult(ref NumEvalDriftInfo info, RaceUIScript.DriftResultItem drift)
	{
		switch(drift.evalution)
		{
		case RaceUIScript.EvalDrift.Early :	info.Early++;		break;
		case RaceUIScript.EvalDrift.Late :	info.Late++;		break;
		case RaceUIScript.EvalDrift.Good :	info.Good++;		break;
		case RaceUIScript.EvalDrift.Excellent :	info.Excellent++;	break;
		case RaceUIScript.EvalDrift.Ultimate :	info.Ultimate++;	break;
		}
	}
	private int setupCornerDriftResult(int cornerNo, RaceUIScript.DriftResultItem cornerIn, RaceUIScript.DriftResultItem cornerOut)
	{
		int score = 0;
		string evalIn, diffIn;
		score += setDriftResultText(cornerIn, out evalIn, out diffIn);
		string evalOut, diffOut;
		score += setDriftResultText(cornerOut, out evalOut, out diffOut);

		resultDetail.SetupCornerResult(cornerNo, evalIn, diffIn, evalOut, diffOut);
		return score;
	}
	// ドリフトのリザルトをテキストを作成し、絶対値で得点を返す
	private int setDriftResultText(RaceUIScript.DriftResultItem driftResult, out string eval, out string diff)
	{
		int val;
		// A corner half without a grade shows dashes and scores 0.
		if(driftResult.evalution == RaceUIScript.EvalDrift.None)
		{
			val = 0;
			diff = "-----";
		}
		else
		{
			// Example: -0.57 m gives -57, the text -0.57m and a score of 57.
			val = UIDriftDiffNumberScript.CalcDispNumberCentValue(driftResult.diffDistance, isYardMile);
			diff = toStringDriftDiff(val);
		}
		eval = toStringDriftEval(driftResult.evalution);
		return Mathf.Abs(val);
	}

	//================================================================
	/// <summary>結果ページを表示</summary>
	public bool display
	{
		set
		{
			objPageBasicContent.SetActive(value);
			objBlockBoth.SetActive(value);
			// Hiding the results also returns from the detail page to the basic page.
			if(!value && displayDetail)
			{
				displayDetail = false;
			}
		}
	}

	/// <summary>ドリフト詳細表示</summary>
	private bool displayDetail
	{
		get
		{
			return objPageDetail.activeInHierarchy;
		}
		set
		{
			// The two pages are mutually exclusive, and resultDrift is told which one is shown.
			objPageBasic.SetActive(!value);
			objPageDetail.SetActive(value);
			resultDrift.DetailPage = value;
		}
	}
	public void OnClickButtonDetail()
	{
		displayDetail = true;
		SoundManager.Play(SoundManager.SoundID.SE_NEXT);
	}
	public void OnClickButtonBack()
	{
		displayDetail = false;
		SoundManager.Play(SoundManager.SoundID.SE_NEXT);
	}
	//================================================================

	/// <summary>ゴールタイムの文字列</summary>
	private string toStringGoalTime(float time)
	{
		return toStringTime(time);
	}

	/// <summary>タイム文字列のフォーマットを統一</summary>
	/// <param name="time">秒表示のタイム</param>
	private string toStringTime(float time)
	{
		// Example: 83.5 gives fullmin 1 and sec 23.5; min holds whole seconds (23) and msec is
		// 500, giving 1'23''500.
		int fullmin = (int)(time * (1f / 60f));
		float sec = time - fullmin * 60f;
		int min = (int)sec;
		int msec = (int)((sec - min) * 1000f);
		return string.Format("{0:0}'{1:00}''{2:000}", fullmin, min, msec);
	}
	/// <summary>ヨーロッパ車、アメリカ車のみ特殊フォーマット</summary>
	private string toStringSecondTime(float time)
	{
		// A negative time prints a dash placeholder; 4.25 prints 04''250.
		if(time < (0.0f))
		{
			return "--''---";
		}
		else
		{
			int sec = (int)time;
			int msec = (int)((time - sec) * 1000f);
			return string.Format("{0:00}''{1:000}", sec, msec);
		}

	}
	/// <summary>タイム上昇時、下落時の符号付き文字列</summary>
	/// <param name="diff">秒表示の差</param>
	private string toStringTimeDiff(float diff)
	{
		if(diff < (0.0f))
		{
			return "-" + toStringTime(Mathf.Abs(diff));
		}
		else
		{
			return "+" + toStringTime(diff);
		}
	}
	/// <summary>
	/// スピードをフォーマット変換
	/// </summary>
	/// <param name="speed">Speed.</param>
	private string toStringSpeed(float speed)
	{
		string unit;
		if(isYardMile)
		{
			speed = RaceUIScript.KilometerToMile(speed);
			unit = "mph";
		}
		else
		{
			unit = "km/h";
		}
		// The "0." format rounds to a whole number with no decimal point, so 123.6 becomes
		// 124km/h.
		return speed.ToString("0.") + unit;
	}
	//-------------------------------------------------------
	// ドリフト結果文字列生成
	private string toStringDriftDiff(int num)
	{
		// num is in hundredths of a unit: 1234 becomes +12.34m, -57 becomes -0.57m, and 0 gets a
		// plus sign.
		StringBuilder sb = new StringBuilder(16);
		//符合と値
		if(num < 0)
		{
			sb.Append("-");
			num = -num;
		}
		else	// num >= 0
		{
			sb.Append("+");
		}
		//単位変換
		int x = num / 100;
		int y = num - x * 100;
		sb.AppendFormat("{0:0}.{1:00}", x, y);
		//単位
		if(isYardMile)
		{
			sb.Append("yd");
		}
		else
		{
			sb.Append("m");
		}
		return sb.ToString();
	}
	private string toStringDriftEval(RaceUIScript.EvalDrift evalution)
	{
		string evalStr;
		// Grade names come from the statics that setupInitText sets; None and unlisted values show
		// dashes.
		switch (evalution) {
		case RaceUIScript.EvalDrift.Early: evalStr = NumEvalDriftInfo.textEarly; break;
		case RaceUIScript.EvalDrift.Excellent: evalStr = NumEvalDriftInfo.textExcellent; break;
		case RaceUIScript.EvalDrift.Good: evalStr = NumEvalDriftInfo.textGood; break;
		case RaceUIScript.EvalDrift.Ultimate: evalStr = NumEvalDriftInfo.textUltimate; break;
		case RaceUIScript.EvalDrift.Late: evalStr = NumEvalDriftInfo.textLate; break;
			default: evalStr = "-----"; break;
		}
		return evalStr;
	}
	/// <summary>テキストの初期化</summary>
	private void setupInitText()
	{
		// These statics are shared by every instance and by the corner items, so the last call
		// wins.
		var textList = GARRIREXRacing.service.textList;
		NumEvalDriftInfo.textUltimate = textList.GetText(textIdUltimate);
		NumEvalDriftInfo.textExcellent = textList.GetText(textIdExcellent);
		NumEvalDriftInfo.textGood = textList.GetText(textIdGood);
		NumEvalDriftInfo.textLate = textList.GetText(textIdLate);
		NumEvalDriftInfo.textEarly = textList.GetText(textIdEarly);
		UIRaceResultDriftCornerScript.textCorner = textList.GetText(textIdCorner);
		UIRaceResultDriftCornerScript.textIn = textList.GetText(textIdIn);
		UIRaceResultDriftCornerScript.textOut = textList.GetText(textIdOut);
		labelButtonDetail.text = textList.GetText(textIdButtonDetail);
		labelButtonNext.text = textList.GetText(textIdButtonNext);
		labelButtonBack.text = textList.GetText(textIdButtonBack);
		labelButtonShare.text = textList.GetText(textIdButtonShare);
	}

	//================================================================
	struct NumEvalDriftInfo
	{
		/// <summary>
		/// Per-grade counts for one result, filled by countDriftResult.
		/// </summary>
		public int Late, Early;
		public int Good;
		public int Excellent, Ultimate;

		//文字列、アップロードの際に使う。
		public static string textLate		= "LATE";
		/// <summary>
		/// Built-in grade names, replaced by localized text in setupInitText.
		/// </summary>
		public static string textEarly		= "EARLY";
		public static string textGood		= "GOOD";
		public static string textExcellent	= "EXCELLENT";
		public static string textUltimate	= "ULTIMATE";

		/// <summary>
		/// Each count is padded to two digits, for example LATE 03.
		/// </summary>
		public override string ToString() 
		{
			StringBuilder bld = new StringBuilder(128);
			bld.Append(textLate		).AppendFormat (" {0:00}   ", Late);
			bld.Append(textEarly	).AppendFormat(" {0:00}   ", Early);
			bld.Append(textGood		).AppendFormat (" {0:00}   ", Good);
			bld.Append(textExcellent).AppendFormat(" {0:00}   ", Excellent);
			bld.Append(textUltimate	).AppendFormat(" {0:00}", Ultimate);
			return bld.ToString();
		}
	};
	//================================================================
	public struct TextLabelTitleValue
	{
		/// <summary>
		/// As this is a struct, the labels are kept only if SetupGameObject runs on the stored
		/// instance and not on a copy.
		/// </summary>
		private UILabel labelTitle;
		private UILabel labelValue;
		public string Title {
			get {
				return labelTitle.text;
			}
			set {
				labelTitle.text = value;
			}
		}
		public string Value {
			get {
				return labelValue.text;
			}
			set {
				labelValue.text = value;
			}
		}
		public void SetupGameObject(GameObject obj)
		{
			labelTitle = obj.transform.FindChild("Title").GetComponent<UILabel>();
			labelValue = obj.transform.FindChild("Value").GetComponent<UILabel>();
		}
		/// <summary>
		/// Only the title label is wired here, so Value must not be used on an instance set up this
		/// way.
		/// </summary>
		public void SetupGameObjectTitle(GameObject obj)
		{
			labelTitle = obj.transform.FindChild("Title").GetComponent<UILabel>();
		}
	};

	//================================================================
	void Start()
	{
		// Starts on the basic page, with content and the shared block hidden until display is set.
		objPageBasic.SetActive(true);
		objPageDetail.SetActive(false);
		objPageBasicContent.SetActive(false);
		objBlockBoth.SetActive(false);
	}

	void Awake()
	{
		objPageBasicContent = objPageBasic.transform.FindChild("Content").gameObject;
	}
}
