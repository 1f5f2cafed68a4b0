using UnityEngine;

/// <summary>
/// Intro state that makes the stage-view camera the main camera and fades the screen in, then moves
/// to the ready state when its animation ends, the camera or animation is missing, or the skip
/// button is pressed.
/// </summary>
public class RaceControllerStageViewScript : RaceControllerComponent
{
	protected GameObject stageViewCamera;

	public override void OnEnable()
	{
		// Takes the first camera named "StageViewCamera"; if none is found the field stays null
		// and Update advances at once.
		foreach(GameObject go in db.raceCameras)
		{
			if(go.name == "StageViewCamera")
			{
				stageViewCamera = go;
				db.mainCamera = stageViewCamera.GetComponent<Camera>();
				break;
			}
		}
		db.RaceUI.ScreenFadeIn(RaceUIScript.FadeLevel.BackStartGoal, 1f);
	}

	public override void Update()
	{
		if(stageViewCamera != null)
		{
			Animation anim = stageViewCamera.GetComponent<Animation>();
			if(anim == null)
			{
				ChangeNext<RaceControllerReadyScript>();
				return;
			}
			// Checks only the animation's default clip.
			if(anim.IsPlaying(anim.clip.name) == false)
			{
				ChangeNext<RaceControllerReadyScript>();
				return;
			}
		} else {
			ChangeNext<RaceControllerReadyScript>();
			return;
		}
	}

	public override void OnGUI()
	{
		GUILayoutOption[] guiLayoutOptions = new GUILayoutOption[2]{GUILayout.MinHeight(100),GUILayout.MinWidth(100)};

		GUILayout.BeginArea(new Rect(0,0,Screen.width,Screen.height));
		GUILayout.BeginVertical();
		{
			// The flexible spaces push the button to the bottom-right corner.
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				if(GUILayout.Button("Skip 1",guiLayoutOptions))
				{
					ChangeNext<RaceControllerReadyScript>();
				}
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
