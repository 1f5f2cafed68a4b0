/*
 * Places lens-flare headlight effects on a car's marked transforms and dims them each frame
 * according to the first enabled camera. Setup_HeadLight keeps an inactive copy of the prefab and
 * removes flares made by an earlier call. It then passes the car's transforms, aero id, car type
 * and name patterns to a helper whose callbacks either instance the copy onto a transform and
 * record it, or hide it. LateUpdate reads the recorded transforms and writes brightness into their
 * child LensFlare components.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CarHeadLight : MonoBehaviour {

		//効果の有効化とライトの生成
		private List<GameObject> effectHeadLightLinks = new List<GameObject>();
		private List<GameObject> effectLensFlareLinks = new List<GameObject>();
		private GameObject effectHeadLightPrefabCopy;

		/// <summary>
		/// Flare brightness read from the prefab at setup; every child flare is set to this times
		/// the computed factor.
		/// </summary>
		private	float orgBrightness = 1.0f;
		private	float brightness = 1.0f;
		public float CutOffAngleIn  = 90.0f;	// 明るさ減衰開始角度
		public float CutOffAngleOut = 130.0f;	// 明るさ減衰終了角度
		public float CutOffShapnessIn  = 1.0f;	// 域減衰開始角度
		public float CutOffShapnessOut = 30.0f;	// 域減衰終了角度

		bool enableLensflare = true;

		public void Setup_HeadLight(int aero_id, GameObject prefab, int carType) {
				if(prefab != null) {
						//コピー
						LensFlare lf = prefab.GetComponent<LensFlare>();
						if(lf != null) {
								orgBrightness = lf.brightness;
						}
						// The copy stays inactive under this object, so instances made from it
						// start inactive until the callback turns them on; OnDestroy removes it.
						effectHeadLightPrefabCopy = GameObject.Instantiate(prefab);
						effectHeadLightPrefabCopy.name = prefab.name;
						effectHeadLightPrefabCopy.SetActive(false);
						effectHeadLightPrefabCopy.transform.parent = this.gameObject.transform;
				}

				//昔生成したやつを削除
				foreach(GameObject li in effectLensFlareLinks) {
						GameObject.DestroyImmediate(li);
				}
				// Only flares created here are destroyed; the marked transforms are merely
				// forgotten and get recorded again by the callback.
				effectLensFlareLinks.Clear();
				effectHeadLightLinks.Clear();

				Transform[] transform_list = GetComponentsInChildren<Transform>(true);

				//マッチしたら有効、してない場合とHIT NRAだけの場合は無効に・・・。
				CarEffectSetupSub.exec(transform_list, aero_id, carType, @"(_(\d*)Aero(\d+))\w{0,1}$", @"_Common\w{0,1}$", "CarEffect_HeadLight",
				(GameObject obj, object param) => {
						// Without a prefab copy the transform is still recorded and shown, so it
						// is dimmed but has no flare instance.
						if(effectHeadLightPrefabCopy != null) {
								GameObject a = InstanceEffectPrefab(effectHeadLightPrefabCopy, obj);
								if(a) {
										a.SetActive(true);
										effectLensFlareLinks.Add(a);
								}
						}
						effectHeadLightLinks.Add(obj);
						obj.SetActive(true);
				},
				null,
				(GameObject obj, object param) => {
						obj.SetActive(false);
				}, null);
				

		}

		void LateUpdate() {
				//シーンのカメラを照準を引きます。
				Camera cam = null;
				foreach(Camera c in Camera.allCameras) {
						if(c.enabled) {
								cam = c;
								break;
						}
				}
				if(cam == null) {
						return;
				}

				//カット範囲の設定(0.0～30.0)
				//値が低いほどハッキリ強く、値が高いほど中心位置が緩和される
				if(CutOffShapnessIn < 0.1f) {
						CutOffShapnessIn = 0.1f;
				}
				if(CutOffShapnessOut < 0.1f) {
						CutOffShapnessOut = 0.1f;
				}

				//減衰角度以下は減衰しない
				//0度から、(180度-(CutOffShapness/90度))まで、減衰がかからない
				float angleOut = Mathf.Max(CutOffAngleOut - 90.0f/CutOffShapnessOut, 0);

				//すべてのライト。
				foreach(GameObject li in effectHeadLightLinks) {
						//カメラへの距離で調整
						Vector3 toCamera = cam.transform.position - li.transform.position;
						float brt = 1.0f;

						//カメラへの角度で調整
						try {
								//ライトあて先の照準を作成
								Vector3 toCamTo = li.transform.InverseTransformPoint(cam.transform.position);

								//そのライトがいる照準を取得
								float nowAngle = Vector3.Angle(Vector3.forward, toCamTo);
								//angleOutから少しずつカット
								if(nowAngle > angleOut) {
										// With the defaults, angleOut is 130 - 90/30 = 127; at 128
										// degrees val = 1 * 30 = 30 and brt = cos 30° ≈ 0.87, and
										// from 130 degrees the clamp at 90 gives 0.
										float val = Mathf.Clamp((nowAngle - angleOut) * CutOffShapnessOut, 0.0f, 90.0f);
										brt = Mathf.Cos(val*Mathf.Deg2Rad);
								}

								//ライトがマシンの右と左でカット切り替え
								bool lightDirX = li.transform.localPosition.x < 0;
								bool camDirX = toCamTo.x < 0;
								// When the camera's local X side differs from the light's side,
								// brightness fades further: with the defaults angleIn = 90 - 20/1
								// = 70, so the factor is 1 up to 70 degrees, 0.5 at 80 and 0 from
								// 90.
								if(lightDirX ^ camDirX) {
										//ライトの集光部分を減衰
										float angleIn = Mathf.Max(CutOffAngleIn - 20.0f/CutOffShapnessIn, 0);
										float val = ((nowAngle - CutOffAngleIn) / (angleIn - CutOffAngleIn)); 
										float brt2 = Mathf.Clamp01(val);
										brt *= brt2;
								}
							
						} catch(DivideByZeroException) {
						}

						//ライトの距離を減衰
						float nearM = 15.0f;
						float farM = 50.0f * li.transform.localScale.x;
						float nearBrt = 0.4f;
						float farBrt = 1.0f;
						// Lerp clamps its factor, so with scale.x 1 the factor is 1.0 within 15
						// units and 0.4 beyond 50; nearer cameras see brighter flares.
						float dis = Mathf.Lerp(farBrt, nearBrt, (toCamera.magnitude - nearM) / (farM - nearM));

						brightness = Mathf.Clamp01(brt * dis);
						// Squaring sharpens the falloff, so 0.87 becomes about 0.75 before scale.y
						// is applied.
						brightness = brightness * brightness * li.transform.localScale.y;

						// Flares go dark when the game instance is missing or its debug parameters
						// turn headlight display off.
						if(GARRIREXRacing.instance == null || ((GARRIREXRacing.instance.debugParameters != null) && !GARRIREXRacing.instance.debugParameters.isDispHeadLight)) {
								brightness = 0;
						}

						//各灯に適用
						for(int i = 0; i < li.transform.childCount; ++i) {
								Transform lf = li.transform.GetChild(i);
								if(lf) {
										LensFlare lfc = lf.gameObject.GetComponent<LensFlare>();
										if(lfc) {
												lfc.brightness = enableLensflare ? orgBrightness * brightness : 0;
										}
								}
						}
				}
		}

		/// <summary>
		/// Matches the target's world pose and parents to it, then overrides local rotation with
		/// the prefab's rotation and copies the target's local scale; returns null if either
		/// argument is null.
		/// </summary>
		GameObject InstanceEffectPrefab(GameObject prefab, GameObject place) {
				if(place != null && prefab != null) {
						Transform pt = place.transform;
						GameObject instancePrefab = (GameObject)GameObject.Instantiate(prefab);
						instancePrefab.transform.position = pt.position;
						instancePrefab.transform.rotation = pt.rotation;
						instancePrefab.transform.parent = pt.transform;

						instancePrefab.transform.localRotation = prefab.transform.rotation;
						instancePrefab.transform.localScale = pt.transform.localScale;
						return instancePrefab;
				}
				return null;
		}

		public void SetLensflareEnable(bool enable) {
				enableLensflare = enable;
		}

		void OnDestroy() {
				if(effectHeadLightPrefabCopy != null) {
						Destroy(effectHeadLightPrefabCopy);
				}
		}

}
