/*
 * While the player's car is using nitro, eases the scene's ambient light toward 60% gray. After
 * nitro ends, it eases the light back to the ambient color saved when nitro was first used.
 */
using UnityEngine;

[RequireComponent(typeof(RaceDatabase))]
public class RaceControllerNitroOnDownStageLightScript : MonoBehaviour {

	private RaceDatabase db;
	bool nitroTrigger = false;
	// このシーンではambient以外を常時6割にしているためambientで上げ下げ

	bool nitroTrigerAmbientColorSaved;
	Color nitroTrigerAmbientColor;

	
	
	private void Start () {
		db = GetComponent<RaceDatabase>();
	}

	private void Update ()
	{
		// get player's car
		GameObject playerCarGO = db.playerCar;
		if(playerCarGO!=null){
			CarScript playerCarScript = playerCarGO.GetComponent<CarScript>();
			if(playerCarScript!=null){
				if(playerCarScript.isInUseNitro && nitroTrigger == false){
					if(nitroTrigerAmbientColorSaved == false){
						nitroTrigerAmbientColorSaved = true;
						nitroTrigerAmbientColor = RenderSettings.ambientLight;
					}
					nitroTrigger = true;
				}else if(playerCarScript.isInUseNitro == false){
					nitroTrigger = false;
				}
			}
		}
		
		if(nitroTrigger){
			Color color;
			
			color.r = 0.6f;
			color.g = 0.6f;
			color.b = 0.6f;
			color.a = 1.0f;
			// A factor of deltaTime times 5 closes about 8% of the gap per frame at 60 fps.
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, color, Time.deltaTime * 5.0f);
		}else{
			if(nitroTrigerAmbientColorSaved == true){
				Color color = nitroTrigerAmbientColor;
				RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, color, Time.deltaTime * 5.0f);
			}
		}
	}
}
