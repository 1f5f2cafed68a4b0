/*
 * Applies a stage lighting preset, with presets kept in a Parameter that is read and written as
 * JSON. The chosen preset is written to the global RenderSettings, and child material colors are
 * scaled through property blocks. The matching numbered child under "Preset" is activated and set
 * up by tag, while its siblings are hidden. Start applies preset 0 in play mode unless a preset is
 * already applied. SetupCubemapGroup separately destroys unused cubemap holder groups.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class StageRenderSetting : MonoBehaviour ,IMonoBehaviorJsonSerializable
{
	/// <summary>
	/// Keeps Start from overwriting a preset already applied by an earlier ApplyPresetParameter
	/// call.
	/// </summary>
	private bool isPresetApplied = false;

	[Serializable]
	public class Parameter{
		[Serializable]
		public class Preset{
			public Color ambientLight = Color.white;
			public float flareStrength = 0.0f;
			public bool fog = false;
			public Color fogColor = Color.white;
			public float fogDensity = 0.0f;
			public float fogEndDistance = 0.0f;
			public FogMode fogMode = FogMode.Linear;
			public float fogStartDistance = 0.0f;
			public float haloStrength = 0.0f;
			public Color CameraBgColor = Color.cyan;
			public float materialColorMagnification = 1.0f;
			public bool enableCarLight  = false;
		};
		public Preset[] presets = null;
	}
	public Parameter parameter = new Parameter();

	// Serialize implementation
	public string Serialize()
	{
		string json = JsonHelper.Serialize(this.parameter);
		return json;
	}
	public void Deserialize (string json)
	{
		this.parameter = JsonHelper.Deserialize< Parameter >(json);
	}

	/// <summary>
	/// -1 means no preset applied yet, so currentPresetParameter returns null.
	/// </summary>
	private int currentPresetNo = -1;
	public Parameter.Preset currentPresetParameter
	{
		get{
			if(currentPresetNo < 0 || parameter.presets == null) {
				return null;
			}
			return parameter.presets[currentPresetNo];
		}
	}

	public void ApplyPresetParameter(int presetNo = 0)
	{
		currentPresetNo = presetNo;
		isPresetApplied = false;
		// An out-of-range presetNo leaves RenderSettings and material colors untouched, but the
		// Preset child handling below still runs.
		if(parameter.presets != null && parameter.presets.Length > presetNo)
		{
			RenderSettings.ambientLight = parameter.presets[presetNo].ambientLight;
			RenderSettings.flareStrength = parameter.presets[presetNo].flareStrength;
			RenderSettings.fog = parameter.presets[presetNo].fog;
			RenderSettings.fogColor = parameter.presets[presetNo].fogColor;
			RenderSettings.fogDensity = parameter.presets[presetNo].fogDensity;
			RenderSettings.fogEndDistance = parameter.presets[presetNo].fogEndDistance;
			RenderSettings.fogMode = parameter.presets[presetNo].fogMode;
			RenderSettings.fogStartDistance = parameter.presets[presetNo].fogStartDistance;
			RenderSettings.haloStrength = parameter.presets[presetNo].haloStrength;
			
			Renderer[] rens = gameObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer rd in rens)
			{
				if(rd.gameObject.tag != "Stage_MaterialColorIgnore")
				{
					Material[] mats = rd.sharedMaterials;
					for(int mi = 0; mi < mats.Length; mi++) {
						Material mat = mats[mi];
						// A fresh block per material slot replaces any earlier one, and colors are
						// always scaled from the shared material's own value, so repeated calls do
						// not compound.
						MaterialPropertyBlock mpb = new MaterialPropertyBlock();
						if(mat.HasProperty("_Color")) {
							Color c = mat.color;
							// Alpha is kept so only brightness changes; a magnification of 0.5
							// turns (1, 0.8, 0.6, 1) into (0.5, 0.4, 0.3, 1).
							float a = c.a;
							c *= parameter.presets[presetNo].materialColorMagnification;
							c.a = a;
							mpb.SetColor("_Color", c);
						}
						if(mat.HasProperty("_TintColor")) {
							Color c = mat.GetColor("_TintColor");
							float a = c.a;
							c *= parameter.presets[presetNo].materialColorMagnification;
							c.a = a;
							mpb.SetColor("_TintColor", c);
						}
						rd.SetPropertyBlock(mpb, mi);
					}
				}
			}
		}
		
		// With no presets, one default entry is created so a later Serialize writes at least one
		// preset.
		if(parameter.presets == null || parameter.presets.Length == 0)
		{
			parameter.presets = new Parameter.Preset[1];
			parameter.presets[0] = new Parameter.Preset();
			parameter.presets[0].ambientLight = Color.white;
			parameter.presets[0].flareStrength = 0.0f;
			parameter.presets[0].fog = false;
			parameter.presets[0].fogColor = Color.white;
			parameter.presets[0].fogDensity = 0.0f;
			parameter.presets[0].fogEndDistance = 0.0f;
			parameter.presets[0].fogMode = FogMode.Linear;
			parameter.presets[0].fogStartDistance = 0.0f;
			parameter.presets[0].haloStrength = 0.0f;
		}
		
		GameObject presetParent = null;
		for(int i = 0; i < this.gameObject.transform.childCount; i++)
		{
			GameObject childObj = this.gameObject.transform.GetChild(i).gameObject;
			if(childObj.name == "Preset")
			{
				presetParent = childObj;
				break;
			}
		}
		
		if(presetParent != null)
		{
			for(int i = 0; i < presetParent.transform.childCount; i++)
			{
				GameObject childObj = presetParent.transform.GetChild(i).gameObject;
				try
				{
					// Preset children are named by number. A non-numeric name throws here and that
					// child is hidden. Only the first child with a matching number is activated,
					// so duplicates stay hidden.
					int groupNum = int.Parse(childObj.name);
					if(groupNum == presetNo && !isPresetApplied)
					{
						childObj.SetActive(true);
						SetupGameObject(childObj);
						isPresetApplied = true;
					}
					else
					{
						childObj.SetActive(false);
					}
				}
				catch (Exception)
				{
					childObj.SetActive(false);
				}
			}
		}
		
		// With no matching Preset child, the whole stage object is set up instead.
		if(!isPresetApplied)
		{
			SetupGameObject(this.gameObject);
		}
		
		isPresetApplied = true;
	}
	
	/// <summary>
	/// Activates obj, acts on its tag, then recurses into every child, so nested tagged objects are
	/// handled too.
	/// </summary>
	private void SetupGameObject(GameObject obj)
	{
		obj.SetActive(true);
		if(obj.tag == "Stage_Skybox")
		{
			obj.AddComponent<CustomSkyBox>();
		}
		else if(obj.tag == "Stage_Light")
		{
			Transform[] objs = obj.GetComponentsInChildren<Transform>();
			foreach(Transform o in objs)
			{
				if(o.name.StartsWith("LightTrigger") || o.name.StartsWith("GlobalLightTrigger"))
				{
					o.gameObject.layer = LayerMask.NameToLayer("LightTrigger");
					o.gameObject.AddComponent<LightTrigger>();
				}
			}
		}
		else if(obj.tag == "Stage_ReplaceMaterial")
		{
			Renderer ren = obj.GetComponent<Renderer>();
			if(ren != null)
			{
				// Every renderer under the stage, inactive ones included, whose material name
				// appears inside this object's material name takes that material. For example, a
				// source named "Road_Night" replaces "Road". The source object is then hidden,
				// though its children are still visited.
				Renderer[] rens = gameObject.GetComponentsInChildren<Renderer>(true);
				foreach(Renderer r in rens)
				{
					if(ren.sharedMaterial.name.IndexOf(r.sharedMaterial.name) >= 0)
					{
						r.sharedMaterial = ren.sharedMaterial;
					}
				}
			}
			obj.SetActive(false);
		}
		
		for(int i = 0; i < obj.transform.childCount; i++)
		{
			GameObject childObj = obj.transform.GetChild(i).gameObject;
			SetupGameObject(childObj);
		}
	}
	
	public void SetupCubemapGroup(int useCubemapHolderGroup)
	{
		// Matches direct children such as "CubemapHolderGroup_2" or "CubemapHolderGroup_ 2";
		// children with other names are left alone.
		Regex r = new Regex(@"^CubemapHolderGroup_(?<spc>\s*)(?<num>\d+)");
		
		foreach(Transform t in gameObject.transform)
		{
			Match m = r.Match(t.name);
			
			if(m.Success)
			{
				int groupNum = int.Parse(m.Groups["num"].Value);
				if(groupNum != useCubemapHolderGroup)
				{
					// Since \d+ never matches a sign, passing -1 destroys every matching group.
					Destroy(t.gameObject);
				}
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		if(!(Application.isEditor && ! Application.isPlaying))
		{
			if(! isPresetApplied)
			{
				ApplyPresetParameter(0);
			}
		}
	}
}
