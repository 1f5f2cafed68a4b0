/*
 * Draws an immediate-mode menu on every GUI event. It has a centered row of buttons that load
 * selection scenes, a Race button below, and a row of debug toggles. The toggles appear only when
 * the game instance has debug parameters, and they write straight into those parameters.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuScript : MonoBehaviour
{
	private void Start()
	{
	}

	private void OnGUI()
	{
		// Every button shares this minimum size of 110 by 110.
		GUILayoutOption gUILayoutOption = GUILayout.MinHeight(110f);
		GUILayoutOption gUILayoutOption2 = GUILayout.MinWidth(110f);
		GUILayoutOption[] options = new GUILayoutOption[2]
		{
			gUILayoutOption,
			gUILayoutOption2
		};
		// The area covers the whole screen. Flexible space above and below the rows centers them
		// vertically, and flexible space inside each row centers its buttons.
		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Car Select", options))
		{
			SceneManager.LoadScene("CarSelect");
		}
		if (GUILayout.Button("Enemy Car Select", options))
		{
			SceneManager.LoadScene("EnemyCarSelect");
		}
		if (GUILayout.Button("Stage Select", options))
		{
			SceneManager.LoadScene("StageSelect");
		}
		if (GUILayout.Button("Control Select", options))
		{
			SceneManager.LoadScene("BehaviorSelect");
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Race", options))
		{
			SceneManager.LoadScene("Race");
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		// When debugParameters is null, this row is drawn empty.
		if (GARRIREXRacing.instance.debugParameters != null)
		{
			// Each toggle is drawn from its field and written back to it on the same call, so one
			// click flips the field.
			GARRIREXRacing.instance.debugParameters.isUseProductionCamera = GUILayout.Toggle(GARRIREXRacing.instance.debugParameters.isUseProductionCamera, "演出カメラON/OFF");
			GARRIREXRacing.instance.debugParameters.isDispTireSmoke = GUILayout.Toggle(GARRIREXRacing.instance.debugParameters.isDispTireSmoke, "煙ON/OFF");
			GARRIREXRacing.instance.debugParameters.isDispDebugLine = GUILayout.Toggle(GARRIREXRacing.instance.debugParameters.isDispDebugLine, "LINE表示ON/OFF");
			// Modes 0, 1 and 2 appear as two exclusive toggles. In mode 0 both are off, and
			// ticking one sets mode 1 or 2. In mode 1 or 2, unticking the lit toggle returns to 0,
			// while the other is drawn off and ignored. So going from 1 to 2 passes through 0. Any
			// other value draws neither toggle.
			switch (GARRIREXRacing.instance.debugParameters.playerMode)
			{
			case 0:
				if (GUILayout.Toggle(false, "PlayerAI"))
				{
					GARRIREXRacing.instance.debugParameters.playerMode = 1;
				}
				if (GUILayout.Toggle(false, "PlayerAI(Ghost)"))
				{
					GARRIREXRacing.instance.debugParameters.playerMode = 2;
				}
				break;
			case 1:
				if (!GUILayout.Toggle(true, "PlayerAI"))
				{
					GARRIREXRacing.instance.debugParameters.playerMode = 0;
				}
				GUILayout.Toggle(false, "PlayerAI(Ghost)");
				break;
			case 2:
				GUILayout.Toggle(false, "PlayerAI");
				if (!GUILayout.Toggle(true, "PlayerAI(Ghost)"))
				{
					GARRIREXRacing.instance.debugParameters.playerMode = 0;
				}
				break;
			}
			GARRIREXRacing.instance.debugParameters.disableAINitro = GUILayout.Toggle(GARRIREXRacing.instance.debugParameters.disableAINitro, "AIニトロ無し");
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}
}
