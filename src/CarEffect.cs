/*
 * Attaches particle effects to a car's hierarchy and switches them on request. InitNitroEffect
 * instantiates the given prefabs at named dummy transforms: sparkle dummies, the rear suspension,
 * the chassis, and the nitro points that CarEffectSetupSub reports. It records the created objects
 * in lists, and the Enable and Effect methods later toggle or play only what those lists hold. All
 * drift smoke renderers share one copied material, and all wheelspin smoke renderers share
 * another. modifySmokeColor tints both from the smoke color and the scene ambient light, and
 * Update reapplies the tint when ambient changes and counts down the after-fire timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarEffect : MonoBehaviour {
	List<GameObject> effectNitroLinks = new List<GameObject> ();
	List<GameObject> effectMiniNitroLinks = new List<GameObject> ();
	List<GameObject> effectAfterFireLinks = new List<GameObject> ();
	GameObject [] effectSparkleLinks = new GameObject[2];
	List<GameObject> effectDriftSmokeLinks = new List<GameObject> ();
	List<GameObject> effectWheelspinSmokeLinks = new List<GameObject> ();
	float afterFireRemainingTime = 0f;
	private GameObject effectUltimateAura0Link;

	Material driftSmokeMaterial;
	Material wheelspinSmokeMaterial;
	Color driftSmokeColor;
	Color wheelspinSmokeColor;
	bool isPlayer;
	bool alwaysTireSmoke;
	bool alwaysSparkle;

	Color smokeColor = Color.black;
	Color ambient;


	#region CONSTANTS

	/// <summary>
	/// Matches names ending in an underscore, an optional digit run, "Aero" and an aero number,
	/// optionally followed by one word character, such as "_1Aero2L". patComm matches names ending
	/// in "_Common" plus at most one character.
	/// </summary>
	public const string patAero = @"(_(\d*)Aero(\d+))\w{0,1}$";
	public const string patComm = @"_Common\w{0,1}$";

	#endregion

	void Awake() {
		ambient = RenderSettings.ambientLight;
	}

	public void InitNitroEffect(int aero_id, int carType, GameObject nitroPrefab, GameObject miniNitroPrefab, GameObject afterFirePrefab, GameObject sparklePrefab, GameObject driftSmokePrefab, GameObject wheelspinSmokePrefab, GameObject ultimateAura0Prefab) {
		int carTypeTenLe = carType/10;

		int _aero_id = aero_id;

		CarColor carColor = gameObject.GetComponent<CarColor>();
		if (carColor != null  &&  carColor.getCarType() % 10 == 3) {
			_aero_id = aero_id + 1;
		}

		// Nitro and mini-nitro instances from an earlier call are destroyed first, so a repeated
		// call starts these two lists empty.
		foreach (GameObject nitroLink in effectNitroLinks) {
			DestroyImmediate(nitroLink);
		}
		effectNitroLinks.Clear ();

		foreach (GameObject nitroLink in effectMiniNitroLinks) {
			DestroyImmediate(nitroLink);
		}
		effectMiniNitroLinks.Clear ();

		Transform[] children = GetComponentsInChildren<Transform> ();
		bool foundSparkleDummy = false;

		if (sparklePrefab != null) {
			foreach (Transform child in children) {
				// Each dummy gets an inactive sparkle stored by the sign of the dummy's local x. A
				// negative x goes to slot 0, which is the left flag of EnableSparkle; any other
				// value goes to slot 1.
				if (child.name == "EffectSparkleL" ||
						child.name == "EffectSparkleR" ) {
					GameObject parentObj = child.gameObject;
					GameObject effectObj = InstanceEffectPrefab(sparklePrefab, parentObj);
					effectObj.SetActive(false);
					int idx = effectObj.transform.localPosition.x<0?0:1;
					effectSparkleLinks[idx] = effectObj;
					foundSparkleDummy = true;
				}
			}
		}

		// nitroningとかのパーティクルをつける
		CarEffectSetupSub.exec(children, aero_id, carType, patAero, patComm, "CarEffect_Nitro", delegate(GameObject obj, object param) {
																							// Each object passed to this callback gets nitro and
																							// mini-nitro instances as stopped one-shots, plus an
																							// after-fire instance that stays inactive until
																							// EnableAfterFire is called.
																							addAsOneShot(effectNitroLinks, nitroPrefab, obj, true);
																							addAsOneShot(effectMiniNitroLinks, miniNitroPrefab, obj, true);
																							effectAfterFireLinks.Add(InstanceEffectPrefab(afterFirePrefab, obj, true));
																						 }
																						 , null
																						 , null
																						 , null
		               );

		foreach (Transform child in children) {
			GameObject parentObj = child.gameObject;
			Vector3 pos = parentObj.transform.position;

			if (parentObj.name == "SusRearL" ||
					parentObj.name == "SusRearR" ) {
				// The smoke root is placed beside the suspension, lowered by three quarters of the
				// suspension's world height. A suspension at world y 0.4 gives an offset of -0.3.
				GameObject driftObj = InstanceEffectPrefabWithRootObj(driftSmokePrefab, parentObj, new Vector3(0f, -pos.y*0.75f, 0f));
				if (driftObj != null) {
					
					//重要：これで折りたたまれててもオブジェクトが見つかる
					Transform[] childrenOfDriftObj = driftObj.GetComponentsInChildren<Transform> (true);
					foreach (Transform childOfDriftObj in childrenOfDriftObj) {
						// addDriftSmoke keeps only objects that have a ParticleSystem, a renderer
						// and a material, hides them, and swaps in the shared drift material.
						addDriftSmoke(childOfDriftObj.gameObject);
					}
				}
				
				GameObject wheelspinObj = InstanceEffectPrefabWithRootObj(wheelspinSmokePrefab, parentObj, new Vector3(0f, -pos.y*0.75f, 0f));
				if (wheelspinObj != null) {
					
					//重要：これで折りたたまれててもオブジェクトが見つかる
					Transform[] childrenOfwheelspinObj = wheelspinObj.GetComponentsInChildren<Transform>(true);
					foreach (Transform childOfwheelspinObj in childrenOfwheelspinObj) {
						addwheelspinSmoke(childOfwheelspinObj.gameObject);
					}
				}

			} else if (parentObj.name == "Chassis") {
				// If several Chassis objects exist, only the last one visited keeps the aura link.
				effectUltimateAura0Link = InstanceEffectPrefab(ultimateAura0Prefab, parentObj);
			}
		}

		// Without sparkle dummies, two sparkles become children of the car at mirrored x
		// positions. The first one, at positive x, fills slot 1, and the flipped one fills slot 0.
		if (sparklePrefab != null  && !foundSparkleDummy) {
			Vector3 vec = new Vector3(0.6337358f, 0.6f, -1.624444f);
			for (int i = 0; i < 2; i++) {
				GameObject wheelObj = InstanceEffectPrefabWithRootObj(sparklePrefab, gameObject, vec, true);                                        
				wheelObj.SetActive(false);
				int idx = vec.x<0?0:1;
				effectSparkleLinks[idx] = wheelObj;
				vec.x = -vec.x;
			}
		}
	}

	/// <summary>
	/// Instantiates the prefab beside childObj, then collects every ParticleSystem in the instance,
	/// including inactive ones. Each is stopped with play-on-awake off, so it emits only when
	/// EffectNitro or EffectMiniNitro calls Play. A null prefab or target adds nothing.
	/// </summary>
	private void addAsOneShot(List<GameObject> links, GameObject prefab, GameObject childObj, bool followDirection=false ) {
		if (prefab == null  ||  childObj == null) {
			return;
		}

		GameObject effectObj = InstanceEffectPrefab(prefab, childObj, followDirection);
		childObj.SetActive(true);
		effectObj.SetActive(true);

		Transform[] children = effectObj.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children) {
			GameObject obj = child.gameObject;

			ParticleSystem ps = obj.GetComponent<ParticleSystem>();
			if (ps == null) {
				continue;
			}

			ps.playOnAwake = false;
			ps.Stop ();
			obj.SetActive (true);

			links.Add (obj);
		}
	}

	/// <summary>
	/// All drift smoke renderers point at one material copied from the first accepted material, so
	/// a single color write in modifySmokeColor reaches all of them. driftSmokeColor keeps the base
	/// color of the last accepted material that has _Color.
	/// </summary>
	private void addDriftSmoke(GameObject obj) {
		if (obj == null) {
			return;
		}

		ParticleSystem ps = obj.GetComponent<ParticleSystem>();
		Material mat = null;
		if (ps == null  ||  ps.GetComponent<Renderer>() == null  ||  (mat = ps.GetComponent<Renderer>().sharedMaterial) == null) {
			return;
		}

		obj.SetActive (false);
		effectDriftSmokeLinks.Add (obj);

		if (driftSmokeMaterial == null) {
			driftSmokeMaterial = new Material (mat);
		}
		if (mat.HasProperty ("_Color")) {
			driftSmokeColor = mat.color;
		}
		ps.GetComponent<Renderer> ().sharedMaterial = driftSmokeMaterial;
	}
	
	/// <summary>
	/// Works like addDriftSmoke, but for the wheelspin list, material and base color.
	/// </summary>
	private void addwheelspinSmoke(GameObject obj) {
		if (obj == null) {
			return;
		}
		
		ParticleSystem ps = obj.GetComponent<ParticleSystem>();
		Material mat = null;
		if (ps == null  ||  ps.GetComponent<Renderer>() == null  ||  (mat = ps.GetComponent<Renderer>().sharedMaterial) == null) {
			return;
		}
		
		obj.SetActive (false);
		effectWheelspinSmokeLinks.Add (obj);
		
		if (wheelspinSmokeMaterial == null) {
			wheelspinSmokeMaterial = new Material (mat);
		}
		if (mat.HasProperty ("_Color")) {
			wheelspinSmokeColor = mat.color;
		}
		ps.GetComponent<Renderer> ().sharedMaterial = wheelspinSmokeMaterial;
	}

	/// <summary>
	/// A positive time shows every after-fire object, and Update hides them when the time runs out;
	/// zero or a negative time hides them at once.
	/// </summary>
	public void EnableAfterFire(float time) {
		afterFireRemainingTime = time;
		bool sw = false;
		if (afterFireRemainingTime > 0f) {
			sw = true;
		}
		foreach (var obj in effectAfterFireLinks) {
			if (obj != null) {
				obj.SetActive(sw);
			}
		}
	}

	public void EnableSparkle(bool enableL, bool enableR) {
		// While the debug alwaysSparkle flag is on, callers are ignored and Update keeps both
		// sides lit.
		if (!alwaysSparkle) {
			EnableSparkle_(enableL, enableR);
		}
	}

	private void EnableSparkle_(bool enableL, bool enableR) {
		for (int i=0; i<2; i++) {
			GameObject obj = effectSparkleLinks[i];
			if (obj != null) {
				bool sw = (i==0?enableL:enableR);
				obj.SetActive(sw);
			}
		}
	}

	/// <summary>
	/// Every listed object was added by addAsOneShot only if it had a ParticleSystem.
	/// </summary>
	public void EffectNitro() {
		foreach (GameObject obj in effectNitroLinks) {
			ParticleSystem ps = obj.GetComponent<ParticleSystem>();
			ps.Play();
		}
	}

	public void EffectMiniNitro() {
		foreach (GameObject obj in effectMiniNitroLinks) {
			ParticleSystem ps = obj.GetComponent<ParticleSystem>();
			ps.Play();
		}
	}

	bool _enableDriftSmoke = false;
	/// <summary>
	/// Acts only when the state changes, and does nothing at all when debug parameters exist with
	/// isDispTireSmoke off. The objects stay active and only emission is toggled, so particles
	/// already emitted finish their lifetime instead of vanishing.
	/// </summary>
	public void EnableDriftSmoke(bool enable) {
		
		if (GARRIREXRacing.instance.debugParameters != null  &&  !GARRIREXRacing.instance.debugParameters.isDispTireSmoke) {
			return;
		}
		
		if (_enableDriftSmoke != enable) {
			_enableDriftSmoke = enable;
			foreach (GameObject obj in effectDriftSmokeLinks) {
				obj.SetActive(true);
				ParticleSystem ps = obj.GetComponent<ParticleSystem>();
				ParticleSystem.EmissionModule emod = ps.emission;
				emod.enabled = enable;			
			}
		}
	}
	bool _enableWheelspinSmoke = false;
	public void EnableWheelspinSmoke(bool enable) {
		
		if (_enableWheelspinSmoke != enable) {
			_enableWheelspinSmoke = enable;
			foreach (GameObject obj in effectWheelspinSmokeLinks) {
				obj.SetActive(true);
				ParticleSystem ps = obj.GetComponent<ParticleSystem>();
				ParticleSystem.EmissionModule emod = ps.emission;
				emod.enabled = enable;			
			}
		}
	}

	public void EnableUltimateAura(bool enable) {
		if (effectUltimateAura0Link != null) {
			effectUltimateAura0Link.SetActive(enable);
		}
	}

	/// <summary>
	/// The debug flags apply only to the object tagged Player. With alwaysTireSmoke, drift smoke
	/// starts here, and OnDestroy turns it off.
	/// </summary>
	void Start () {
		isPlayer = (tag == "Player");
		if (isPlayer  &&  GARRIREXRacing.instance.debugParameters != null) {
			alwaysTireSmoke = GARRIREXRacing.instance.debugParameters.alwaysTireSmoke;
			alwaysSparkle = GARRIREXRacing.instance.debugParameters.alwaysSparkle;
		}
		if (alwaysTireSmoke) {
			EnableDriftSmoke (true);
		}
	}

	void Update () {
		if (afterFireRemainingTime > 0f) {
			afterFireRemainingTime -= Time.deltaTime;			
			if (afterFireRemainingTime <= 0f) {
				foreach (var obj in effectAfterFireLinks) {
					if (obj != null) {
						obj.SetActive(false);
					}
				}
			}
		}
		// Smoke is retinted whenever the ambient light changes, because modifySmokeColor adds
		// ambient into the tint.
		if (ambient != RenderSettings.ambientLight) {
			ambient = RenderSettings.ambientLight;
			modifySmokeColor();
		}
		
		if (alwaysSparkle) {
			EnableSparkle_ (true, true);
		}
	}

	/// <summary>
	/// Places the instance as a sibling of place, at place's local position. With followDirection
	/// it copies place's world rotation and then turns it 180 degrees about its own Y axis. The
	/// instance is returned inactive, and null is returned if either argument is null.
	/// </summary>
	GameObject InstanceEffectPrefab(GameObject prefab, GameObject place, bool followDirection=false ) {
		if (place != null  &&  prefab != null) {
			Transform placeTf = place.transform;
			GameObject effectObj = (GameObject)Instantiate(prefab);
			effectObj.transform.parent = placeTf.parent;
			effectObj.transform.localPosition = placeTf.localPosition;
			if (followDirection) {
				effectObj.transform.rotation = placeTf.rotation;
				effectObj.transform.Rotate(0f, 180f, 0f);
			}
			effectObj.SetActive(false);
			
			return effectObj; 
		} else {
			return null;
		}
	}

	/// <summary>
	/// Wraps the instance in a new object named after the prefab plus "_root". With beChild the
	/// root is a child of place, offset by relPosi; otherwise it is a sibling of place at place's
	/// local position plus relPosi. The returned instance is active.
	/// </summary>
	GameObject InstanceEffectPrefabWithRootObj(GameObject prefab, GameObject place, Vector3 relPosi, bool beChild=false) {
		if (place != null  &&  prefab != null) {
			Transform placeTf = place.transform;
			GameObject rootObj = new GameObject(prefab.name+"_root");
			if (beChild) {
				rootObj.transform.parent = placeTf;
				UtilValsarel.resetTransform(rootObj);
				rootObj.transform.localPosition = relPosi;				
			} else {
				rootObj.transform.parent = placeTf.parent;
				UtilValsarel.resetTransform(rootObj);
				rootObj.transform.localPosition = placeTf.localPosition + relPosi;
			}
			
			GameObject effectObj = (GameObject)Instantiate(prefab);
			effectObj.transform.parent = rootObj.transform;
			effectObj.transform.localPosition = Vector3.zero;
			effectObj.SetActive(true);
			
			return effectObj;
		} else {
			return null;
		}
	}
	
	public void setSmokeColor(Color col_) {
		smokeColor = col_;
		modifySmokeColor();
	}

	/// <summary>
	/// Does nothing until both smoke materials exist. The tint is the base color times (smokeColor
	/// + ambient), with alpha forced to 1. With the default black smoke color, ambient (0.2, 0.2,
	/// 0.2) and a white base, the smoke becomes (0.2, 0.2, 0.2, 1).
	/// </summary>
	void modifySmokeColor() {
		if (driftSmokeMaterial == null  ||  wheelspinSmokeMaterial == null) {
			return;
		}
		
		Color smokeColorAplied = smokeColor + RenderSettings.ambientLight;
		Color col_d = driftSmokeColor * smokeColorAplied;
		col_d.a = 1f;
		driftSmokeMaterial.color = col_d;
		
		Color col_w = wheelspinSmokeColor * smokeColorAplied;
		col_w.a = 1f;
		wheelspinSmokeMaterial.color = col_w;
	}

	void OnDestroy() {
		if (alwaysTireSmoke) {
			EnableDriftSmoke (false);
		}

		// The shared smoke materials were created with new Material, so they are destroyed here
		// together with this component.
		if (driftSmokeMaterial != null) {
			DestroyImmediate(driftSmokeMaterial);
		}
		if (wheelspinSmokeMaterial != null) {
			DestroyImmediate(wheelspinSmokeMaterial);
		}
	}
}
