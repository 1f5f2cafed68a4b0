/*
 * On Start, instantiates one copy of each listed prefab, and does nothing when the list is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class LinkPrefabScript : MonoBehaviour
{
	public List<GameObject> linkObjects;

	private void Start()
	{
		if (linkObjects != null)
		{
			foreach (GameObject linkObject in linkObjects)
			{
				Object.Instantiate(linkObject);
			}
		}
	}
}
