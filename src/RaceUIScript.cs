/*
 * Gives callers one component through which to drive the race-screen UI: each public method
 * forwards to one or a few serialized UI components, mostly after a null check so a missing
 * component is skipped rather than throwing. Buttons are reached through listButton indexed by the
 * Button enum, so that list's order must follow the enum. Panel switching goes through
 * panelManager. The nested types carry profile and result data into the components, and static
 * helpers build image URLs and convert distance units.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

public class RaceUIScript : MonoBehaviour
{
	/// <summary>
	/// Root searched, itself included, for an AtlasLoaderScript by AtlasReplacement; it is
	/// dereferenced without a null check.
	/// </summary>
	[SerializeField] GameObject atlasReplacement;

    /// <summary>
    /// Indexed by (int)Button, so entry 0 must be the Accel button and entry 5 the Share button;
    /// null entries are tolerated by the accessors, but a list shorter than the index throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    [SerializeField] List<UIRaceButtonScript> listButton;
    [SerializeField] UIStartPanelScript startPanel;
    [SerializeField] UIGoalPanelScript goalPanel;
    [SerializeField] UISpeedMeterScript speedMeter;
	[SerializeField] UITachoMeterScript tachoMeter;
    [SerializeField] UIFadeRaceScript fadeRace;
    [SerializeField] UISteeringWheelScript steeringWheel;
    [SerializeField] UIRaceTimeScript raceTime;
	[SerializeField] UINitroTankScript nitroTank;
	[SerializeField] UICheckPointScript checkPoint;
	[SerializeField] UINavigationScript navigation;
	[SerializeField] UIRocketStartScript rocketStart;
	[SerializeField] UIEnemyInfoScript enemyInfo;
	[SerializeField] UIRaceResultScript raceResult;
	[SerializeField] UIUserProfileScript userProfileL;
	[SerializeField] UIUserProfileScript userProfileR;
	[SerializeField] UILoadingPanelScript loadingPanel;
	[SerializeField] UITutorialMessageScript tutorialMessage;
	[SerializeField] UITutorialSimpleObjectScript tutorialArrowTopRight;
	[SerializeField] UITutorialSimpleObjectScript tutorialFinger;
	[SerializeField] GameObject tutorialAutopilotMessage;
	[SerializeField] UIHandleHoldMessageScript handleHoldMessage;
	[SerializeField] UIHandleReleaseMessageScript handleReleaseMessage;
	[SerializeField] UIHandleHoldScript handleHold;
	[SerializeField] UIPanelManagerScript panelManager;
	
	/// <summary>
	/// Shown and written only by the DEBUG_UI_LABEL methods at the end of this class.
	/// </summary>
	[SerializeField] UILabel debugLabel;

	[SerializeField] UILabel debugLabelLap;

	[SerializeField] UILabel debugLabelTime;


	/// <summary>
	/// Values double as listButton indices; adding or reordering members means reordering that
	/// list.
	/// </summary>
	public enum Button
	{
		Accel,
		Drift,
		Nitro,
		Return,
		Skip,
		Share,
	}

	public enum HandleMessage
	{
		Japanese,
		English,
	}


	public void InitText()
	{
		// Neither raceResult nor loadingPanel is null-checked here, so both must be assigned
		// before this is called.
		raceResult.initText();

		// リザルトロード画面のTIPS用テキストをセット
		loadingPanel.setupTipsText();
	}


	//-----------------

	public enum DistanceUnit
	{
		Meter,
		Mile
	}

	/// <summary>
	/// Write-only: setting Mile turns on the yard/mile flags of navigation, speedMeter and
	/// raceResult, and Meter turns all three off; none of the three is null-checked.
	/// </summary>
	public DistanceUnit distanceUnit
	{
		set
		{
			bool isMile = value == DistanceUnit.Mile; 
			
			navigation.isYard = isMile;
			speedMeter.isMile = isMile;
			raceResult.isYardMile = isMile;
		}
	}
	public static float MeterToYard(float m)
	{
		// Example: 100 m gives 100 * 1.093613 = 109.3613 yards.
		return m * 1.093613f; // 1m = 1.093613y
	}
	public static float KilometerToMile(float km)
	{
		// Example: 100 km gives 62.13712 miles.
		return km * 0.6213712f; // 1km = 0.6213712mile
	}

	//-----------------

	public void AtlasReplacement(bool enableCarLight)
	{
		// By default GetComponentInChildren only finds components on active objects; if nothing is
		// found the replacement is skipped.
		var loader = this.atlasReplacement.transform.GetComponentInChildren<AtlasLoaderScript>();
		if (loader) {
			loader.AtlasReplacement(enableCarLight);
		}
	}

    //-----------------

	public class UserProfile
	{
		//UserName
		public string userName;
		//DriverLevel
		public int driverLevel;
		//AvatarIcon 地球(ネットの向こう側)から持ってくるからシーンロード後に設定
		public Texture2D avatarIcon;
		//AchievementName
		public string achievementName;
		//CarName
		public string carName;
		public string makerName;
		//CarRarity
		public int carRarity;
		//CarRP
		public int carRP;
		//RankingClass
		public int ranking_class;
		/// <summary>
		/// Null for a user with no team; setUserProfile then turns the team section off.
		/// </summary>
		public TeamInfo teamInfo;
	}

	public class TeamInfo
	{
		//teamName
		public string teamName;
		//Member_Icon_url
		public Texture2D emblemMain;
		//Member_Empty_Icon_url
		public Texture2D emblemBg;
		public TeamRole teamRole;
		public TeamRank team_rank;
	}

	public enum TeamRank
	{
		E,
		D,
		C,
		B,
		A
	}
	public enum TeamRole
	{
		Member,
		Leader,
		SubLeader,
	}

	/// <summary>
	/// Builds the webView base, then "img/", path, "i_", the language's two-letter code and ".png";
	/// path "icon/12/" with code "en" ends in img/icon/12/i_en.png. No separator is added, so path
	/// must already end where the suffix should attach.
	/// </summary>
	public static string GetAvatarIconURLFullPath(string path)
	{
		// 256 is only the starting capacity; longer URLs still build because StringBuilder grows.
		StringBuilder sb = new StringBuilder( 256 );

		appendWebViewImagePath(sb);
		sb.Append(path);
		
		//言語別
		sb.Append("i_");
		sb.Append( GARRIREXRacing.instance.gameLanguage.GetISO639alpha2Code() );
		sb.Append(".png");
		
		return sb.ToString();
	}
	
	/// <summary>
	/// Same layout as the avatar URL but with no language suffix: path "team/7" ends in
	/// img/team/7.png.
	/// </summary>
	public static string GetEmblemIconURLFullPath(string path)
	{
		StringBuilder sb = new StringBuilder( 256 );

		appendWebViewImagePath(sb);
		sb.Append(path);

		sb.Append(".png");

		return sb.ToString();
	}

	/// <summary>
	/// Shared prefix for both URL builders, so the image folder is set in one place.
	/// </summary>
	private static void appendWebViewImagePath(StringBuilder sb)
	{
		sb.Append(GARRIREXRacingServerPath.webView);
		sb.Append("img/");
	}



	private void initLanguage(GameLanguage lang)
	{
	}



	private void Awake()
	{
		// GARRIREXRacing.instance is dereferenced here, so it must already exist when this
		// component wakes.
		initLanguage(GARRIREXRacing.instance.gameLanguage);
	}



	//----------------------------------------------------------------------

	public void SetUserProfileInfo(UserProfile player, UserProfile enemy, GARRIREXRacing.NextRaceParameter.PlayerSide playerSide)
	{
		//player
		if ( playerSide == GARRIREXRacing.NextRaceParameter.PlayerSide.Right ) {
			// Both profiles are dereferenced without null checks. PlayerSide.Right puts the player
			// on the left panel and the enemy on the right; any other side swaps them.
			setUserProfile(userProfileL, player);

			setUserProfile(userProfileR, enemy);
		} else {
			setUserProfile(userProfileL, enemy);
			
			setUserProfile(userProfileR, player);
		}

		//enemyInfo
		enemyInfo.SetAvatarTexture(enemy.avatarIcon);
		enemyInfo.userName = enemy.userName;

		enemyInfo.SetCarName( enemy.carName, enemy.makerName );

		enemyInfo.RP = enemy.carRP;

		// Without a team, teamName is explicitly set to null rather than left unchanged.
		if ( enemy.teamInfo != null ) {
			enemyInfo.teamName = enemy.teamInfo.teamName;
		} else {
			enemyInfo.teamName = null;
		}

		// リザルトパネルのゲストに対して設定

        this.setResultUserProfile(player, true);
        // true selects the player's result-panel profile and false the enemy's, as passed to
        // GetUserProfileScript.
        this.setResultUserProfile(enemy, false);
	}

	/// <summary>
	/// 設定内容を各UIコンポーネントに設定
	/// </summary>
	/// <param name="script">対象パネルのスクリプト</param>
	/// <param name="profile">設定したい対象ユーザのプロフィール情報</param>
	private void setUserProfile(UIUserProfileScript script, UserProfile profile)
	{
		// プロフイールの一般情報を設定
		script.SetUserProfile( profile.avatarIcon, profile.userName, profile.achievementName, profile.driverLevel, profile.ranking_class );
		// マシン情報を設定
		script.SetCarProfile( profile.carName, profile.carRarity, profile.carRP );

		// displayTeam is set on both branches, so a panel reused for a team-less user does not
		// keep true from an earlier profile.
		TeamInfo teamInfo = profile.teamInfo;
		if ( teamInfo != null ) {
			// チームの一般情報を設定
			script.SetTeamProfile( teamInfo.teamName, teamInfo.emblemMain, teamInfo.emblemBg, teamInfo.teamRole, teamInfo.team_rank );
			// チームに所属中を宣言
			script.displayTeam = true;
		} else {
			// チームに未所属を宣言
			script.displayTeam = false;
		}
	}

	/// <summary>
	/// リザルトパネルのプロフィールコンポーネント設定関数
	/// </summary>
	/// <param name="profile">設定したい対象ユーザのプロフィール情報</param>
	/// <param name="player_flag">対象者がプレイヤーならば可視化フラグを立てる</param>
	private void setResultUserProfile(UserProfile profile, bool player_flag)
	{
		// 対象ユーザのUIを取得
		UIUserProfileScript script = raceResult.GetUserProfileScript(player_flag);

		// GetUserProfileScript may return null, in which case the result panel is left untouched;
		// raceResult itself is not null-checked.
		if ( script != null ) {
			this.setUserProfile(script, profile);
			// 表示する
			script.display = true;
		}
	}

    /// <summary>
    /// ゲストのプロフィールの表示をするかどうか
    /// </summary>
    /// <param name="display"></param>
	public void displayUserProfile(bool display)
	{
		// Affects only the race-screen left/right panels, not the result-panel profiles that
		// setResultUserProfile shows.
		if ( this.userProfileL != null ) {
			this.userProfileL.display = display;
		}
		if ( this.userProfileR != null ) {
			this.userProfileR.display = display;
		}
    }

    /// <summary>
    /// エネミー情報を出すかどうか
    /// </summary>
    /// <param name="display"></param>
    public void displayEnemyInfo(bool display)
    {
        if (enemyInfo != null)
        {
            enemyInfo.display = display;
        }
    }

	public void displayButton(Button button, bool display)
	{
		// Casting the enum gives the list index, e.g. Button.Nitro is 2; only the entry is
		// null-checked, not the list bounds.
		UIRaceButtonScript targetButton = listButton[(int)button];
		
		if ( targetButton != null ) {
			targetButton.display = display;
		}
	}

	public void enableButton(Button button, bool enable)
	{
		UIRaceButtonScript targetButton = listButton[(int)button];

		if ( targetButton != null ) {
			targetButton.enableButton = enable;
		}
	}

	public bool isOnButton(Button button)
	{
		UIRaceButtonScript targetButton = listButton[(int)button];
	
		if ( targetButton != null ) {
			return targetButton.isOn;
		}

		// An empty slot reads as off rather than throwing.
		return false;
	}

	public bool isPressButton(Button button)
	{
		UIRaceButtonScript targetButton = listButton[(int)button];
		
		if ( targetButton != null ) {
			return targetButton.isPressed;
		}

		return false;
	}

	public bool isReleaseButton(Button button)
	{
		UIRaceButtonScript targetButton = listButton[(int)button];
		
		if ( targetButton != null ) {
			return targetButton.isReleased;
		}
		
		return false;
	}
	// if nitro clicked, it is "now nitro!" image. else, it is "nitro" image.
	public void setNowNitroButton(bool nitro)
	{
		// The as cast yields null when the Nitro slot holds a plain UIRaceButtonScript, so the
		// call is then silently skipped.
		UIRaceNitroButtonScript targetButton = listButton[(int)Button.Nitro] as UIRaceNitroButtonScript;
		
		if ( targetButton != null ) {
			targetButton.NowNitro = nitro;
		}
	}

	//-----------------

	public void initNitro(int num, float duration)
	{
		if ( nitroTank != null ) {
			nitroTank.InitNum = num;
			nitroTank.Duration = duration;
		}
	}

	public void enableUseNitro(int remainNum, float remainTime)
	{
		// The button image switches even when no nitro tank is assigned.
		setNowNitroButton(true);
		
		if ( nitroTank != null ) {
			nitroTank.Num = remainNum;
			nitroTank.enableUseNitro(remainTime);
		}
	}

	public void disableUseNitro(int remainNum)
	{
		setNowNitroButton(false);
		// The nitro button stays usable only while charges remain: remainNum 2 enables it, 0
		// disables it, and a negative count also leaves it enabled.
		enableButton(Button.Nitro, remainNum != 0);

		if ( nitroTank != null ) {
			nitroTank.Num = remainNum;
			nitroTank.disableUseNitro();
		}
	}

	public void setEnemyUseNitro(bool use)
	{
		if ( enemyInfo != null) {
			enemyInfo.useNitro = use;
		}
	}

	public void chargeNitro(int remainNum)
	{
		if ( nitroTank != null ) {
			// Writes InitNum, the same field initNitro sets, and leaves Num and Duration as they
			// are.
			nitroTank.InitNum = remainNum;
		}
	}
    //-----------------

    public void displayNavigation(bool display)
    {
        if ( navigation != null )
        {
			navigation.display = display;
        }
    }

    public void SetDriftDiff(float diff, EvalDrift eval)
    {
        if ( navigation != null )
        {
			// The monitor is started on every call, then given the distance and evaluation.
			navigation.startShowMonitor();
			navigation.setDriftDiff(diff);
			navigation.setDriftEvalution(eval);
        }
    }

    public void SetCheckPointTimeDiff(float sec)
    {
        if ( checkPoint != null )
        {
			checkPoint.timeDiff = sec;
        }
    }

    //-----------------

	public enum StartCountDown
	{
		Start3,
		Start2,
		Start1,
		StartGo
	}
    public void SetStartPanel(StartCountDown start)
    {
        if ( startPanel != null )
        {
            startPanel.displaySprite(start);
        }
    }

    public enum Goal
    {
        GoalWin,
        GoalLose
    }
    public void SetGoalPanel(Goal goal)
    {
        if ( goalPanel != null )
        {
            goalPanel.displaySprite(goal);
        }
    }

	public void StartGoalPanelTween()
	{
		if ( goalPanel != null )
		{
			goalPanel.StartTween();
		}
	}

	public bool isGoalPanelTween()
	{
		if ( goalPanel != null )
		{
			return goalPanel.isTween();
		}

		// Reports false when goalPanel is missing, so a caller polling for the tween's end does
		// not wait on it.
		return false;
	}

    //-----------------

	public void updateSpeedMeter(float speed)
	{
		if (speedMeter != null)
		{
			speedMeter.Speed = speed;
		}
	}

	public void displayTachoMeter(bool display)
	{
		if ( tachoMeter != null )
		{
			tachoMeter.display = display;
		}
	}

	public void updateTachoMeter(float rpm)
	{
		if ( tachoMeter != null )
		{
			tachoMeter.RPM = rpm;
		}
	}

	public void setupTachoMeterWarningLamp( float minRocketStart, float maxRocketStart )
	{
		if ( tachoMeter != null )
		{
			// The lower bound drives the green lamp and the upper bound the red lamp.
			tachoMeter.rpmLampGreen = minRocketStart;
			tachoMeter.rpmLampRed = maxRocketStart;
		}
	}

	public void updateCarPosition(float position)
	{
		if (navigation != null)
		{
			navigation.updatePositionBar(position);
		}
	}

    //-----------------

    public enum FadeLevel
    {
        Foreground,
        BackStartGoal
    }
    public void ScreenFadeIn(FadeLevel level, float duration)
    {
        if ( fadeRace != null )
        {
            fadeRace.StartFadeIn(level, duration);
        }
    }

    public void ScreenFadeOut(FadeLevel level, float duration)
    {
        if ( fadeRace != null )
        {
            fadeRace.StartFadeOut(level, duration);
        }
    }

    public bool isScreenFade(FadeLevel level)
    {
        if ( fadeRace != null )
        {
            return fadeRace.isFade(level);
        }
        
		// False when fadeRace is missing, so callers polling for the end of a fade see it as
		// finished.
		return false;
    }

	//-----------------
	
	public void displaySteeringWheel(bool display)
	{
		if ( steeringWheel != null )
		{
			steeringWheel.display = display;
		}
	}
	
	/// <summary>
	/// ハンドルの更新.
	/// </summary>
	/// <param name="rot">-1~1</param>
	public void updateSteeringWheel(float rot)
	{
		if ( steeringWheel != null )
		{
			steeringWheel.Rotation = rot;
		}
	}

	public void pressSteeringWheel(bool isPressed)
	{
		if ( steeringWheel != null )
		{
			steeringWheel.Press(isPressed);
		}
	}

	public void enableSteeringWheelCollider(bool isEnabled)
	{
		if ( steeringWheel != null )
		{
			steeringWheel.EnableButtonCollider(isEnabled);
		}
	}

	public void setRaceTime(float time)
	{
		if ( raceTime != null )
		{
			raceTime.time = time;
		}
	}

	public void displayRaceTime(bool display)
	{
		if ( raceTime != null ) 
		{
			raceTime.display = display;
		}
	}

	//-----------------

	public void displayTutorialMessage(bool display)
	{
		if ( tutorialMessage != null )
		{
			tutorialMessage.display = display;
		}
	}

	public void setTutorialMessage(int messageNo)
	{
		if ( tutorialMessage != null )
		{
			tutorialMessage.SetMessage(messageNo);
		}
	}

	public void displayTutorialArrowTopRight(bool display)
	{
		if ( tutorialArrowTopRight != null )
		{
			tutorialArrowTopRight.display = display;
		}
	}
	
	public void displayTutorialFinger(bool display)
	{
		if ( tutorialFinger != null )
		{
			tutorialFinger.display = display;
		}
	}

	public bool isDisplayTutorialFinger()
	{
		// Reads back the finger's current flag, defaulting to false when no finger is assigned.
		bool display = false;
		if ( tutorialFinger != null )
		{
			display = tutorialFinger.display;
		}
		return display;
	}

	public void displayTutorialAutopilotMessage(bool display)
	{
		if ( tutorialAutopilotMessage != null )
		{
			// This one is a bare GameObject, so it is shown by activating the object rather than
			// through a display property.
			tutorialAutopilotMessage.SetActive(display);
		}
	}

	public void displayHandleHoldMessage(bool display)
	{
		if ( handleHoldMessage != null )
		{
			handleHoldMessage.display = display;
		}
	}
	
	public void displayHandleReleaseMessage(bool display)
	{
		if ( handleReleaseMessage != null )
		{
			handleReleaseMessage.display = display;
		}
	}

	public void displayHandleHold(bool display)
	{
		if ( handleHold != null )
		{
			handleHold.display = display;
		}
	}

	public void successRocketStart()
	{
		// Only shows the effect; nothing here hides rocketStart again, hideRaceUI included.
		if ( rocketStart != null )
		{
			rocketStart.display = true;
		}
	}
	
	public void hideRaceUI()
	{
		// Hides only the listed elements: the other buttons, speed meter, check-point display,
		// profile panels, rocket-start effect, autopilot message and tutorial finger keep their
		// state.
		displayNavigation(false);
		displaySteeringWheel(false);
		displayRaceTime(false);
		displayTachoMeter(false);
		displayButton(Button.Nitro, false);
		displayEnemyInfo(false);
		displayTutorialMessage(false);
		displayTutorialArrowTopRight(false);
		displayHandleHoldMessage(false);
		displayHandleReleaseMessage(false);
		displayHandleHold(false);
	}

	//-----------------

	public void displayLoadingPanel(bool display)
	{
		if ( loadingPanel != null )
		{
			loadingPanel.display = display;
		}
	}

	public void setLoadingProgressBar(float val)
	{
		if ( loadingPanel != null )
		{
			loadingPanel.progressBarValue = val;
		}
	}

	public void displayLoadingSubProgressBar(bool display)
	{
		if ( loadingPanel != null )
		{
			loadingPanel.displaySubBar = display;
		}
	}

	public void setLoadingSubProgressBar(float val)
	{
		if ( loadingPanel != null )
		{
			loadingPanel.progressSubBarValue = val;
		}
	}

	//-----------------

	public class ResultInfo
	{
		public struct RaceCarResult
		{
			public float time;
			public float maxSpeed;
			public float timeTo100;
		}
		public RaceCarResult playerResult;
		public RaceCarResult enemyResult;
		/// <summary>
		/// One entry per corner, each holding an In and an Out drift result.
		/// </summary>
		public CornerResultItem[] cornerResult;
	}
	
	/// <summary>
	/// None is the last member, value 5; the same enum is passed to the navigation monitor by
	/// SetDriftDiff.
	/// </summary>
	public enum EvalDrift
	{
		Early,
		Excellent,
		Good,
		Ultimate,
		Late,
		None
	}
	
	public struct DriftResultItem
	{
		public EvalDrift evalution;
		public float diffDistance;
	}
	public struct CornerResultItem
	{
		public DriftResultItem In;
		public DriftResultItem Out;
	}


	public void setupRaceResult(ResultInfo info)
	{
		if ( raceResult != null ) {
			raceResult.SetResult(info);
			raceResult.display = true;
		}
	}
	
	public void showTutorial(bool show){
		if ( panelManager != null) {
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Tutorial, show);
		}
	}

	public void setPanelBeforeStart() {
		// Each panel helper sets Main, Start and Result explicitly, so the outcome does not depend
		// on which panel was active before; the Tutorial panel is controlled only by showTutorial.
		if ( panelManager != null) {
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Main, false);
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Start, true);
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Result, false);
		}
	}
	public void setPanelRaceMain() {
		if ( panelManager != null) {
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Main, true);
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Start, false);
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Result, false);
		}
	}

	public void setPanelResult() {
		if ( panelManager != null) {
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Main, false);
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Start, false);
			panelManager.SetActivePanel(UIPanelManagerScript.Panel.Result, true);
		}
	}


	//-----------------
	
	[Conditional("DEBUG_UI_LABEL")]
	public void displayDebugLabel(bool display)
	{
		// Like every DEBUG_UI_LABEL method here, this runs only from callers compiled with that
		// symbol defined; elsewhere both the call and the evaluation of its argument are removed.
		if (debugLabel != null)
		{
			debugLabel.gameObject.SetActive(display);
		}
	}
	[Conditional("DEBUG_UI_LABEL")]
	public void displayDebugLabelLap(bool display)
	{
		if (debugLabelLap != null)
		{
			debugLabelLap.gameObject.SetActive(display);
		}
	}
	[Conditional("DEBUG_UI_LABEL")]
	public void displayDebugLabelTime(bool display)
	{
		if (debugLabelTime != null)
		{
			debugLabelTime.gameObject.SetActive(display);
		}
	}

	[Conditional("DEBUG_UI_LABEL")]
	public void setDebugLabel( string str )
	{
		if (debugLabel != null)
		{
			debugLabel.text = str;
		}
	}
	[Conditional("DEBUG_UI_LABEL")]
	public void setDebugLabelLap( string str )
	{
		if (debugLabelLap != null)
		{
			debugLabelLap.text = str;
		}
	}
	[Conditional("DEBUG_UI_LABEL")]
	public void setDebugLabelTime( string str )
	{
		if (debugLabelTime != null)
		{
			debugLabelTime.text = str;
		}
	}
}
