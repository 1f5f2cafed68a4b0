/*
 * Points the UIAtlas on this object at a replacement atlas loaded from Resources. Start always
 * uses the first configured name, and AtlasReplacement picks the second name when car lights are
 * enabled.
 */
using UnityEngine;

public class AtlasLoaderScript : MonoBehaviour
{
	public string[] atlasName;
	
	void Start()
	{
		GameObject atlasResourceObject = Resources.Load(atlasName[0], typeof(GameObject)) as GameObject;
		if(atlasResourceObject != null)
		{
			UIAtlas atlas = atlasResourceObject.GetComponent<UIAtlas>();
			UIAtlas targetAtlas = GetComponent<UIAtlas>();
			targetAtlas.replacement = atlas;
		}
	}
	
	public void AtlasReplacement(bool enableCarLight=false)
	{
		// Called with true, atlasName must hold at least two entries or the lookup throws.
		int atlasNameNumber = 0;
		if(enableCarLight == true) {
			atlasNameNumber = 1;
		}
		
		GameObject atlasResourceObject = Resources.Load(atlasName[atlasNameNumber], typeof(GameObject)) as GameObject;
		if(atlasResourceObject != null)
		{
			UIAtlas atlas = atlasResourceObject.GetComponent<UIAtlas>();
			UIAtlas targetAtlas = GetComponent<UIAtlas>();
			targetAtlas.replacement = atlas;
		}
	}
}
