/*
 * Saves and restores the scripts on a GameObject hierarchy as JSON. Serialize walks the tree depth
 * first, root before children, making one pack per object. Each pack holds the full type name and
 * the script's own JSON text for every MonoBehaviour on that object. Deserialize matches packs to
 * objects by name, adds a component of each stored type and passes it its text. Every
 * MonoBehaviour on a serialized object must implement IMonoBehaviorJsonSerializable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MonoBehaviourJsonSerializer
{
	public class JsonPack
	{
		public class Pair
		{
			public string key;

			public string value;

			public Pair()
			{
			}

			public Pair(string key, string value)
			{
				this.key = key;
				this.value = value;
			}
		}

		public string objectName;

		/// <summary>
		/// A list of pairs keeps the component order and allows the same type to appear more than
		/// once.
		/// </summary>
		public List<Pair> scriptJsonDic = new List<Pair>();

		public JsonPack()
		{
		}

		public JsonPack(string objectName, List<Pair> scriptDic)
		{
			this.objectName = objectName;
			scriptJsonDic = scriptDic;
		}
	}

	public static string Serialize(GameObject rootObject, bool isDeleteComponent = false)
	{
		JsonPack[] value = SerializeJsonPack(rootObject, isDeleteComponent);
		return JsonHelper.Serialize(value);
	}

	private static JsonPack[] SerializeJsonPack(GameObject rootObject, bool isDeleteComponent)
	{
		List<JsonPack> list = new List<JsonPack>();
		list.Add(new JsonPack(rootObject.name, SerializeGameObjectScript(rootObject, isDeleteComponent)));
		for (int i = 0; i < rootObject.transform.childCount; i++)
		{
			Transform child = rootObject.transform.GetChild(i);
			list.AddRange(SerializeJsonPack(child.gameObject, isDeleteComponent));
		}
		return list.ToArray();
	}

	private static List<JsonPack.Pair> SerializeGameObjectScript(GameObject obj, bool isDeleteComponent)
	{
		List<JsonPack.Pair> list = new List<JsonPack.Pair>();
		MonoBehaviour[] components = obj.GetComponents<MonoBehaviour>();
		MonoBehaviour monoBehaviour = null;
		try
		{
			foreach (MonoBehaviour component in components)
			{
				monoBehaviour = component;
				// The cast fails for a MonoBehaviour without the interface. The catch then reports
				// that script's name, and it reports any error from Serialize the same way.
				IMonoBehaviorJsonSerializable monoBehaviorJsonSerializable = (IMonoBehaviorJsonSerializable)component;
				list.Add(new JsonPack.Pair(component.GetType().FullName, monoBehaviorJsonSerializable.Serialize()));
			}
			// Deletion runs only after every component has serialized, so a failure leaves all
			// components in place.
			if (isDeleteComponent)
			{
				foreach (MonoBehaviour component in components)
				{
					// Passing true lets Unity destroy components that belong to assets, such as
					// prefabs.
					UnityEngine.Object.DestroyImmediate(component, true);
				}
			}
		}
		catch (Exception)
		{
			throw new Exception("Found IJsonSerializable not implement MonoBehavior! ScriptName:" + monoBehaviour.GetType().FullName);
		}
		return list;
	}

	public static void Deserialize(GameObject rootObject, string json)
	{
		JsonPack[] jsonPackArray = JsonHelper.Deserialize<JsonPack[]>(json);
		Deserialize(rootObject, jsonPackArray);
	}

	private static void Deserialize(GameObject rootObject, JsonPack[] jsonPackArray)
	{
		foreach (JsonPack jsonPack in jsonPackArray)
		{
			// The first pack with a matching name is used and its name is then cleared. For
			// example, two children named Wheel take the first and second Wheel packs in turn,
			// matching the serialize order.
			if (rootObject.name == jsonPack.objectName)
			{
				foreach (JsonPack.Pair item in jsonPack.scriptJsonDic)
				{
					IMonoBehaviorJsonSerializable monoBehaviorJsonSerializable = (IMonoBehaviorJsonSerializable)rootObject.AddComponent(Type.GetType(item.key));
					monoBehaviorJsonSerializable.Deserialize(item.value);
				}
				jsonPack.objectName = null;
				break;
			}
		}
		// Children are visited even when no pack matched this object.
		for (int j = 0; j < rootObject.transform.childCount; j++)
		{
			Transform child = rootObject.transform.GetChild(j);
			Deserialize(child.gameObject, jsonPackArray);
		}
	}
}
