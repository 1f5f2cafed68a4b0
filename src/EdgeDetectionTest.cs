/*
 * Cycles through car templates under the "TargetList" object, showing one copy at a time: Start
 * collects and hides them, then every 300 frames Update replaces target with the next copy, runs
 * head and tail light blur edge detection on it, draws each edge as a yellow line and saves a
 * screenshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EdgeDetectionTest : MonoBehaviour
{

	// テスト対象の物体
	public GameObject target;

	private CarEffectLightBlur blurScript;

	public List<GameObject> lightBlurAnchors;

	public List<GameObject> carList = new List<GameObject>();

	public Material lineMaterial;

	/// <summary>
	/// Frames left before the next car is shown; the next car spawns when it reaches 0, and Update
	/// decrements it every frame while carList is non-empty.
	/// </summary>
	private int counter;

	private int list_id;

	// Use this for initialization
	void Start()
	{
		counter = 0;
		list_id = 0;
		SetupCar();
	}

	private void SetupCar()
	{
		var carListOb = GameObject.Find("TargetList");
		for (int i = 0; i < carListOb.transform.childCount; i++)
		{
			var ob = carListOb.transform.GetChild(i);
			carList.Add(ob.gameObject);
			// Templates are hidden so only the spawned copy is visible.
			ob.gameObject.SetActive(false);
		}
	}

	// テスト用の暫定処理
	private void CreateLightBlurSub(GameObject target)
	{
		blurScript = target.AddComponent<CarEffectLightBlur>();

		// チェーシステージ配下のみ対象とします。
		Transform stage_parents = null;
		// Includes inactive children and activates each; if several parts carry the chassis tag
		// the last one's Effects child is used, else stage_parents stays null.
		Transform[] trans = target.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in trans)
		{
			t.gameObject.SetActive(true);
			if (t.gameObject.tag == "CarParts_Chassis")
			{
				stage_parents = t.transform.Find("Effects");
			}
		}

		blurScript.EdgeDetection(target, stage_parents, CarEffectLightBlurManager.Type.HEAD, null);
		blurScript.EdgeDetection(target, stage_parents, CarEffectLightBlurManager.Type.TAIL, null);
		lightBlurAnchors = blurScript.lightBlurAnchors;
		foreach (GameObject l in blurScript.lightBlurAnchors)
		{
			var anchor = l.GetComponent<CarEffectLightBlurAnchor>();
			// lineObjを作る
			foreach (var v in anchor.edgeList)
			{
				GameObject line = new GameObject();
				line.name = "lineObj";
				// Keeps local space so v0 and v1, with useWorldSpace off, are read relative to the
				// anchor.
				line.transform.SetParent(l.transform, false);
				line.layer = LayerMask.NameToLayer("TransparentFX");
				var lineRenderer = line.AddComponent<LineRenderer>();
				lineRenderer.SetWidth(0.01f, 0.01f);
				lineRenderer.material = lineMaterial;
				lineRenderer.SetColors(Color.yellow, Color.yellow);
				lineRenderer.useWorldSpace = false;
				List<Vector3> positionList = new List<Vector3>();
				positionList.Add(v.v0);
				positionList.Add(v.v1);
				lineRenderer.SetPositions(positionList.ToArray());
			}
		}
	}

	private IEnumerator CaptureSub()
	{
		// Waits briefly so the newly spawned car is rendered before the capture.
		yield return new WaitForSeconds(0.1f);
		Application.CaptureScreenshot("ScreenShot/" + target.name + ".png");
	}

	// Update is called once per frame
	void Update()
	{
		if (0 != carList.Count)
		{
			if ((counter == 0) && list_id < carList.Count && carList[list_id] != null)
			{
				if(target != null)
				{
					GameObject.Destroy(target);
				}
				target = GameObject.Instantiate<GameObject>(carList[list_id]);
				target.SetActive(true);
				CreateLightBlurSub(target);
				counter = 300;
				list_id += 1;
				StartCoroutine(CaptureSub());
			}
			counter -= 1;
		}

		if (blurScript != null)
		{
			foreach (var l in blurScript.lightBlurAnchors)
			{
				if (!l.activeSelf)
				{
					l.SetActive(true);
				}
			}
		}
	}
}
