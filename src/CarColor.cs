/*
 * Picks which hidden TexBlendObj_ child supplies a car's body and bonnet paint for a given car
 * type, aero and color. It passes that object's texture sizes and the car's part names to the
 * TextureBlendScript on the same object, then asks the script to generate the blended textures.
 * The public setters store the ids and go through ChangeColor_, which builds a target name, finds
 * the matching objects, reads their texture widths and rewrites the script's size and part lists
 * before calling GenerateTexBlendAll. A car with normalCar set copies that car's ids in Start, but
 * only if ChangeTexBlend has already run on it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarColor : MonoBehaviour {

	//車種
	public class CarType {
		/// <summary>
		/// In a type code the ones digit (value % 10) picks one of these paint layouts, and the
		/// tens digit (value / 10) picks which numbered TexBlendObj_ set is used.
		/// </summary>
		public const int NAN = -999;
		public const int BASIC = 0;
		public const int STRIPE = 1;
		public const int WING = 2;
		public const int RACING = 3;
	}

	private const int _NAN = -999;
	
	private enum CarTypeEnum {
		NAN = -999,
		BASIC = 0,
		STRIPE = 1,
		WING = 2,
		RACING = 3
	}
	
	/// <summary>
	/// The static constructor fills these. CarTypeNames holds the four enum names at indices 0 to
	/// 3, and CarTypeNames10 holds the same names followed by "type4" through "type9".
	/// </summary>
	public static readonly string[] CarTypeNames = new string[CarType.RACING + 1];
	public static readonly string[] CarTypeNames10 = new string[10];
	static CarColor() {
		for (int i = 0; i < 10; i++) {
			if (i <= CarType.RACING) {
				string name = ((CarTypeEnum)i).ToString();
				CarTypeNames[i] = name;
				CarTypeNames10[i] = name;
			} else {
				CarTypeNames10[i] = "type" + i;
			}
		}
	}

	public int getCarType() {
		return carType;
	}

	/// <summary>
	/// Both start at the sentinel, so ChangeColor_ returns early until a type and an aero have been
	/// set.
	/// </summary>
	int carType = _NAN;
	string blendObjTarget = string.Empty;
	int aeroId = _NAN;
	int colorId;
	TextureBlendScript texBlendScript;
	
	public GameObject normalCar;
	CarColor normalCarColor;

	/// <summary>
	/// ChangeTexBlend sets this, and another car's Start reads it to decide whether to copy this
	/// car's ids.
	/// </summary>
	bool ChangeTexBlendCalled;
	
	[System.Serializable]
	class TexBlendScriptParam {
		public int bodyTexSize = 512;
		public int bonnetTexSize = 512;
		public List<string> bodyPartsNames;
		public List<string> bonnetPartsNames;
	}
	TexBlendScriptParam texBlendScriptParam = new TexBlendScriptParam();

	public bool generated = false;
	
	/// <summary>
	/// Makes sure a TextureBlendScript exists before Start or any setter runs, because every color
	/// path calls into it.
	/// </summary>
	void Awake () {
		texBlendScript = gameObject.GetComponent<TextureBlendScript>();
		if (texBlendScript == null) {
			texBlendScript = gameObject.AddComponent<TextureBlendScript>();
		}
	}

	void Start () {
		//TexBlendObj_*_で始まるオブジェクトを無効化
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in children) {
			if (child.name.StartsWith("TexBlendObj_")) {
				child.gameObject.SetActive(false);
			}
		}
		
		//ノーマルカーのカラーリングをコピー
		if (normalCar != null) {
			// Only the ids are copied; ChangeColor_ then resolves the same target names against
			// this car's own children.
			normalCarColor = normalCar.GetComponent<CarColor>();
			if (normalCarColor.ChangeTexBlendCalled) {
				carType = normalCarColor.carType;
				aeroId = normalCarColor.aeroId;
				colorId = normalCarColor.colorId;
				ChangeColor_();
			}
		}
	}

	public void EnableSticker(bool stickerOn_) {
		// Regenerates only when the script's EnableSticker returns true and a generation has
		// already happened.
		if (texBlendScript.EnableSticker(stickerOn_)) {
			if (generated) {
				GenerateTexBlendAll(false);
			}
		}
	}
	
	//もしかしたらGCを起こすかもしれない
	public void ChangeTexBlend(int carType_, int aeroId_, int colorId_ = -1) {
		// A negative colorId_ keeps the current color, while type and aero are always overwritten.
		carType = carType_;
		aeroId = aeroId_;
		if (colorId_ >= 0) {
			colorId = colorId_;
		}
		ChangeColor_();
		ChangeTexBlendCalled = true;
	}

	/// <summary>
	/// A negative argument keeps the stored value, and carType is left unchanged.
	/// </summary>
	public void ChangeColor(int colorId_, int aeroId_) {
		if (colorId_ >= 0) {
			colorId = colorId_;
		}
		if (aeroId_ >= 0) {
			aeroId = aeroId_;
		}
		ChangeColor_();
	}

	//StartやFixedUpdateで呼ばれたくないのでprivate
	// カーパーツとしてTexBlendObj_*****から始まるオブジェクトを登録する
	// 登録された情報を探してriggerする
	void ChangeColor_() {
		// Returns early until carType is non-negative and a real aero id has been set.
		if (carType < 0 || aeroId == _NAN) {
			return;
		}
		// For example, carType 13 gives 13 % 10 = 3; with aeroId 0 and colorId 5 the target is
		// "RacingAero01Color05", because the aero number is written one-based. A ones digit above
		// 3 matches no case and keeps the previous target.
		switch (carType%10) {
			case CarType.BASIC: blendObjTarget = string.Format("BasicColor{0:D2}",colorId); break;
			case CarType.STRIPE: blendObjTarget = string.Format("StripeColor{0:D2}",colorId); break;
			case CarType.WING: blendObjTarget = string.Format("WingColor{0:D2}",colorId); break;
			case CarType.RACING: blendObjTarget = string.Format("RacingAero{0:D2}Color{1:D2}",aeroId+1,colorId); break;
		}

		GameObject bodyObj = SelectTexBlendObj (gameObject, "Body", blendObjTarget);
		GameObject bonnetObj = SelectTexBlendObj (gameObject, "Bonnet", blendObjTarget);
		
		// Body widths are floored at 1024 and bonnet widths at 512, and a null object simply
		// yields the floor.
		texBlendScriptParam.bodyTexSize = GetTextureSize (bodyObj, 1024);
		texBlendScriptParam.bonnetTexSize = GetTextureSize (bonnetObj, 512);
		// New lists are made on each call because GatherParts only appends.
		texBlendScriptParam.bodyPartsNames = new List<string> ();
		texBlendScriptParam.bonnetPartsNames = new List<string> ();
		
		//パーツ名
		GatherParts (gameObject, texBlendScriptParam.bodyPartsNames, "_TexBlendBodyParts");
		GatherParts (gameObject, texBlendScriptParam.bonnetPartsNames, "_TexBlendBonnetParts");
		
		// Keys carry the tens digit in front. For carType 13 with textures no wider than 1024, the
		// body size entry reads "1RacingAero01Color05_Body:1024".
		int carTypeTenPart = carType / 10;
		string blendObjTargetPrefix = carTypeTenPart + blendObjTarget;
		string bodyKeyPrefix = blendObjTargetPrefix + "_Body:";
		string bonnetKeyPrefix = blendObjTargetPrefix + "_Bonnet:";
		
		texBlendScript.TextureSizes = new List<string> ();
		texBlendScript.TextureSizes.Add (bodyKeyPrefix + texBlendScriptParam.bodyTexSize);
		texBlendScript.TextureSizes.Add (bonnetKeyPrefix + texBlendScriptParam.bonnetTexSize);
		
		texBlendScript.PartsNames = new List<string> ();
		foreach (string pName in texBlendScriptParam.bodyPartsNames) {
			if (pName != string.Empty) {
				texBlendScript.PartsNames.Add (bodyKeyPrefix + pName);
			}
		}
		foreach (string pName in texBlendScriptParam.bonnetPartsNames) {
			if (pName != string.Empty) {
				texBlendScript.PartsNames.Add (bonnetKeyPrefix + pName);
			}
		}
		
		GenerateTexBlendAll (false);
	}
	
	public bool GenerateTexBlendAll(bool body2bonnet) {
		bool result = false;
		if (Application.isPlaying) {
			// A mirrored garage car gets YFlipCar(false) before generation and YFlipCar(true)
			// after it, bracketing the call. Outside play mode nothing is generated, but generated
			// is still set and false is returned.
			if (texBlendScript.isGarageMirrorCar) {
				GarageManager.YFlipCar(gameObject, false);
			}
			result = texBlendScript.GenarateAll (body2bonnet);
			if (texBlendScript.isGarageMirrorCar) {
				GarageManager.YFlipCar(gameObject, true);
			}
		}
		generated = true;
		return result;
	}

	//typeNameが含まれているTexBlendObjを検索する
	GameObject SelectTexBlendObj(GameObject obj, string postfix, string typeName) {
		// Inactive children are searched too, since Start hides every TexBlendObj_. The digits
		// after TexBlendObj_ must equal carType / 10, and an empty digit group fails TryParse and
		// reads as 0. For carType 13, "TexBlendObj_1RacingAero01Color05_Body" matches. If several
		// children match the last one visited wins, and null is returned if none match.
		int carTypeTenPart = carType/10;
		System.Text.RegularExpressions.Regex ptn = new System.Text.RegularExpressions.Regex(@"TexBlendObj_(\d*)" + typeName + "_" + postfix);
		GameObject theObj = null;
		Transform[] children = obj.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children) {
			System.Text.RegularExpressions.Match m = ptn.Match(child.name.Trim());
			if (m.Success) {
				int _carTypeTenPart = -1;
				int.TryParse(m.Groups[1].Value, out _carTypeTenPart);
				if (_carTypeTenPart == carTypeTenPart) {
					theObj = child.gameObject;
				}	
			}
		}
		return theObj;
	}

	//post_fixで終わっているTransform名を集める
	void GatherParts(GameObject obj, List<string> outPartsNames, string postFix) {
		// Only active children are visited, unlike in SelectTexBlendObj.
		Transform[] children = obj.GetComponentsInChildren<Transform>();
		foreach(Transform child in children) {
			if (child.name.EndsWith (postFix)) {
				outPartsNames.Add (child.name);
			}
		}
	}

	// テクスチャのインポート設定の最大サイズをとる
	// obj: TexBlendObj_****_から始まるオブジェクト
	int GetTextureSize(GameObject obj, int minSize) {
		// Returns the larger width of the _Basetex and _Sticker textures, floored at minSize. For
		// example, a 2048 base with no sticker and minSize 1024 gives 2048. A missing renderer,
		// material or _Basetex property gives minSize.
		if (obj != null) {			
			if (obj.GetComponent<Renderer>() != null) {
				Material mat = obj.GetComponent<Renderer>().sharedMaterial;
				if (mat != null) {
					string [] propNames = new string [] {"_Basetex", "_Sticker"}; 
					//_Basetexがなければそもそもファイルを作らないのでここで判定しておく
					if (!mat.HasProperty(propNames[0])) {
						return minSize;
					}
					Texture tex = mat.GetTexture(propNames[0]);
					Texture tex_st = mat.GetTexture(propNames[1]);
					
					int tex_size = (tex == null ? 0 : tex.width);
					int tex_st_size = (tex_st == null ? 0 : tex_st.width);
					
					return System.Math.Max(System.Math.Max(tex_size, tex_st_size), minSize);
				}
			}
		}
		return minSize;
	}

}
