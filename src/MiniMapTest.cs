/*
 * Waits for the enemy car and then finds the player car. It then hangs a hidden child camera 100
 * units above the player, looking straight down. Each car gets a copy of its shadow mesh raised 5
 * units, blue for the player and red for the enemy. The copies are kept in panels and destroyed
 * with this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiniMapTest : MonoBehaviour {

	GameObject subCamObj;
	/// <summary>
	/// Index 0 holds the Player-tagged car and index 1 the Enemy-tagged car, which is found first.
	/// </summary>
	readonly GameObject[] cars = new GameObject[2];
  readonly GameObject[] panels = new GameObject[2];
  bool ready;

  public Material panelMaterial;

	IEnumerator Start () {
		GARRIREXRacing.instance.debugParameters.enableRaceDebugDraw = false;

		Transform subCamTra = transform.Find("subCamObj");
		subCamObj = subCamTra.gameObject;
		subCamObj.SetActive(false);

    // 敵の車が現れる前は指定の時間待つ
		while (null == (cars[1] = GameObject.FindGameObjectWithTag("Enemy"))) {
			yield return new WaitForSeconds(0.2f); // 200msec毎
		}
    // This runs only after the loop has assigned cars[1], so both entries are set before the panel
    // loop reads them.
    cars[0] = GameObject.FindGameObjectWithTag("Player");

    // 映像取得用のカメラをプレイヤーの車に追従させる
    subCamTra.SetParent(cars[0].transform);
    subCamTra.localPosition = new Vector3(0f, 100f, 0f);
    subCamTra.localRotation = Quaternion.Euler(90f, 0f, 0f);
		subCamObj.SetActive(true);

    {
			var stageModel = GameObject.FindGameObjectWithTag("Stage_Model");
		}
		for (int i = 0; i < 2; i++) {
			var car = cars[i];
      PRINT(" cars["+i+"]: "+car.name+" layer="+car.layer);
			Transform OffsetShadow = car.transform.Find("DriftPivot/OffsetShadow");
			Renderer ren = OffsetShadow.GetComponentInChildren<Renderer>();
			var shadowObj = ren.gameObject;
			var shadowTra = shadowObj.transform;
			///////////////////////////////////////////////////////////////
			// 本体を子にして薄く平らなものをかぶせるやり方
			GameObject panelObj = GameObject.Instantiate(shadowObj);
			Transform panelTra = panelObj.transform;
      panels[i] = panelObj;
      panelObj.name = "panel"+i;
			panelTra.SetParent(OffsetShadow);
			panelTra.localPosition = new Vector3(0, 5, 0);
			panelTra.localRotation = Quaternion.identity;
      // Each panel gets its own material copy, so tinting one leaves panelMaterial and the other
      // panel unchanged.
      var mat = new Material(panelMaterial);
      mat.color = (i==0)? Color.blue: Color.red;
      panels[i].GetComponent<Renderer>().material = mat;
		}
    PRINT(" ready");
    ready = true;
	}

  void Update(){
    if(!ready){return;}
  }

  void OnDestroy(){
    foreach(var pn in panels){
      if(pn != null){
        DestroyImmediate(pn);
      }
    }
  }

  void PRINT(string s)
  {
  }
}
