/*
 * Gives each car its own light that takes on the lighting of volumes it enters, easing color and
 * rotation, and feeds spotlight parameters to shared materials. CreateCarLight must run first,
 * since Update and ChangeMyLight do nothing until myLight exists. The trigger methods choose a
 * source light, Update eases toward it and passes the result to the smoke color of a CarEffect,
 * and LateUpdate pushes the spot object's pose after CreateSpotLight has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CarLighting : MonoBehaviour {

		Light myLight;
		Light globalLight;

		Color oldColor;
		Color targetColor;
		Transform oldTrans;
		Transform targetTrans;

		public float lerpSpeed = 1.0f;
		float lerpRate = 0.0f;

		CarEffect carEffectScript;

		public void CreateCarLight() {

			
				String name;

				if(this.gameObject.tag == "Player") {
					replaceLayer(this.gameObject, LayerMask.NameToLayer("Car_Player"));
					name = "CarLight_Player";
				} else {
					replaceLayer(this.gameObject, LayerMask.NameToLayer("Car_Enemy"));
						name = "CarLight_Enemy";
				}

				GameObject carLightObj = new GameObject(name);
				myLight = carLightObj.AddComponent<Light>();
				// The light affects only the car's own layer, which was just set on the car and
				// its children according to its tag.
				myLight.cullingMask = 1 << (gameObject.layer);

				oldTrans = myLight.transform;
				targetTrans = myLight.transform;

				// A kinematic body ignores gravity and forces and moves only with its transform.
				Rigidbody rb = gameObject.AddComponent<Rigidbody>();
				rb.isKinematic = true;
				rb.useGravity = false;
				Collider c = gameObject.AddComponent<SphereCollider>();
				c.bounds.SetMinMax(new Vector3(-1.0f, -1.0f, -1.0f), new Vector3(1.0f, 1.0f, 1.0f));
		}

		void replaceLayer(GameObject obj,int layer)
		{
				obj.layer = layer;

				// This call includes obj itself but skips inactive children, which keep their
				// layer.
				Transform[] ts = obj.GetComponentsInChildren<Transform>();

				foreach(Transform t in ts)
				{
						t.gameObject.layer = layer;
				}
		}

		void Update() {
				//emulate lighting with lerp
				if(myLight == null) {
						return;
				}
				if(lerpRate < 1) {
						// Adds deltaTime each frame, so a transition started at 0 completes in one
						// second.
						lerpRate = Mathf.Clamp01(lerpRate + Time.deltaTime/1.0f);
						myLight.color = Color.Lerp(oldColor, targetColor, lerpRate);
						myLight.transform.rotation = Quaternion.Lerp(oldTrans.rotation, targetTrans.rotation, lerpRate);
						if(carEffectScript == null) {
								//get car effect script from children
								carEffectScript = gameObject.GetComponentInChildren<CarEffect>();
						}
						if(carEffectScript != null) {
								// Smoke gets the eased color times intensity; the CarEffect is
								// looked up once and then cached.
								carEffectScript.setSmokeColor(myLight.color * myLight.intensity);
						}
				}

		}

		List<Material> lightMaterials = new List<Material>();
		GameObject lightObject;
		int positionid;
		int directionid;
		int spotPowerid;
		int spotRangeid;
		float spotPower;
		float spotRange;

		void LateUpdate() {
				if(lightObject != null) {
						Vector3 pos = lightObject.transform.position;
						Vector3 dir = lightObject.transform.rotation * Vector3.forward;

						foreach(Material m in lightMaterials) {
								m.SetVector(positionid, pos);
								m.SetVector(directionid, dir);
								m.SetFloat(spotPowerid, spotPower);
								m.SetFloat(spotRangeid, spotRange);
						}
				}
		}

		public void OnLightTriggerEnter(Light light) {
				ChangeMyLight(light);
		}

		public void OnLightTriggerExit(Light light) {
				// Leaving a volume returns to the last global light, if one was ever set.
				if(globalLight) {
						ChangeMyLight(globalLight);
				}
		}

		public void OnGlobalLightTrigger(Light light) {
				// Sending the current global light again does not restart the transition.
				if(globalLight != light) {
					globalLight = light;
					ChangeMyLight(globalLight);
				} else {
					globalLight = light;
				}
		}

		void ChangeMyLight(Light light) {
				if(myLight == null) {
						return;
				}
				// Type, intensity and position switch at once; only color and rotation are eased
				// by Update after lerpRate resets to 0.
				myLight.type = light.type;
				myLight.intensity = light.intensity;

				oldColor = myLight.color;
				targetColor = light.color;

				oldTrans = myLight.transform;
				targetTrans = light.transform;

				myLight.transform.position = light.transform.position;

				lerpRate = 0;
		}

		public void CreateSpotLight(GameObject parent, bool enable) {
				lightObject = new GameObject();
				lightObject.transform.parent = parent.transform;
				lightObject.transform.position = new Vector3(0, 3, 0);
				lightObject.transform.rotation = Quaternion.identity;
				lightObject.transform.Rotate(20, 0, 0);

				// Scans every Renderer in the scene; a material shared by several renderers is
				// added once per renderer.
				Renderer[] rs = GameObject.FindObjectsOfType<Renderer>();
				foreach(Renderer r in rs) {
						if(r.sharedMaterial != null) {
								if(r.sharedMaterial.shader.name == "GARRIREXRacing/CarSpot") {
										lightMaterials.Add(r.sharedMaterial);
								}


							// Enemy cars write the slot 1 properties and all other cars slot 2, so
							// they drive different values in the same materials.
							if(this.gameObject.tag != "Enemy") {
									positionid = Shader.PropertyToID("_LightPosition2");
								directionid = Shader.PropertyToID("_LightDirection2");
									} else {
									positionid = Shader.PropertyToID("_LightPosition1");
									directionid = Shader.PropertyToID("_LightDirection1");
										}
						}
				}

				spotPower = 0.0f;
				spotPowerid = Shader.PropertyToID("_Power");
				spotRangeid = Shader.PropertyToID("_Range");
				// A disabled spot keeps power 0 and range 0; an enabled one uses power 2 and range
				// 20.
				if(enable) {
						spotPower = 2;
						spotRange = 20;
				}
		}

}
