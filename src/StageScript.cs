/*
 * On Start, finds the stage model named in its JSON-serialized Parameter and tells that model's
 * StageRenderSetting which cubemap holder group to keep.
 */
using UnityEngine;

public class StageScript : MonoBehaviour ,IMonoBehaviorJsonSerializable
{
	[System.Serializable]
	public class Parameter {
		public string modelName = null;
		public int useCubemapHolderGroupNo = -1;
	};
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

	// Use this for initialization
	void Start () {
		// A missing name, object or component skips setup. The default group -1 would remove every
		// numbered group.
		if(parameter.modelName != null)
		{	
			GameObject model = GameObject.Find(parameter.modelName);
			if(model != null)
			{
				StageRenderSetting stageRenderSetting = model.GetComponent<StageRenderSetting>();
				if(stageRenderSetting != null)
				{
					stageRenderSetting.SetupCubemapGroup(parameter.useCubemapHolderGroupNo);
				}
			}
		}
	}
}
