/*
 * Scrolls the main texture of one named child renderer at a per-second speed taken from its
 * JSON-serialized Parameter. Start clones the shared material so only this renderer scrolls.
 * Update advances the offset. OnDestroy puts the original material back and destroys the clone.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour ,IMonoBehaviorJsonSerializable
{
	[System.Serializable]
	public class Parameter {
		public float xmove;
		public float ymove;
		public string partsname;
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

	private float xoffset=0.0f,yoffset=0.0f;
	private bool valid = false;
	private Renderer ren = null;
	private Material smat = null,smat_org = null;
	
	// Use this for initialization
	void Start () {
		// With no part name or zero speed on both axes, valid stays false and Update does nothing.
		if(parameter.partsname == null || parameter.partsname.Length == 0 || (parameter.xmove == 0.0f && parameter.ymove == 0.0f))
			return;
		
		Transform[] tlist = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in tlist)
		{
			if(t.name == parameter.partsname)
			{
				GameObject tex = t.gameObject;
				ren = tex.GetComponent<Renderer>();
				if(ren != null)
				{
					smat_org = ren.sharedMaterial;
					valid = (smat_org != null) && smat_org.HasProperty("_MainTex");
					if(valid)
					{
					smat = new Material(smat_org);
					ren.sharedMaterial = smat;
					}
				}
				// Only the first child with the matching name is used.
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(valid)
		{
			float dt = Time.deltaTime;
			// Repeat wraps into [0, 1); 0.9 plus a 0.2 step gives 0.1, not 1.1.
			xoffset = Mathf.Repeat(xoffset + (parameter.xmove*dt), 1.0f);
			yoffset = Mathf.Repeat(yoffset + (parameter.ymove*dt), 1.0f);
			smat.SetTextureOffset ("_MainTex", new Vector2(xoffset, yoffset));
		}
	}
	void OnDestroy()
	{
		if(smat != null)
		{
			ren.sharedMaterial = smat_org;
			DestroyImmediate(smat);
		}
	}
}
