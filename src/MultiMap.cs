/*
 * Maps each key to a list of values, creating the list on the first Add for that key. The indexer
 * returns the live list, or null for an absent key. Remove drops a key together with all its
 * values.
 */
using System.Collections;
using System.Collections.Generic;

public sealed class MultiMap<TKey, TValue>
{
	private Dictionary<TKey, List<TValue>> d = new Dictionary<TKey, List<TValue>>();

	public List<TValue> this[TKey key]
	{
		get
		{
			return d.ContainsKey(key) ? d[key] : null;
		}
	}

	public void Add(TKey key, TValue value)
	{
		if (d.ContainsKey(key))
		{
			d[key].Add(value);
			return;
		}
		List<TValue> list = new List<TValue>();
		list.Add(value);
		d.Add(key, list);
	}

	public bool Remove(TKey key)
	{
		if (!d.ContainsKey(key))
		{
			return false;
		}
		return d.Remove(key);
	}

	public bool ContainsKey(TKey key)
	{
		return d.ContainsKey(key);
	}

	/// <summary>
	/// Having this method lets foreach walk the key and list pairs.
	/// </summary>
	public IEnumerator<KeyValuePair<TKey, List<TValue>>> GetEnumerator()
	{
		foreach (KeyValuePair<TKey, List<TValue>> pair in d)
		{
			yield return pair;
		}
	}

	public Dictionary<TKey, List<TValue>>.KeyCollection Keys
	{
		get
		{
			return d.Keys;
		}
	}

	public Dictionary<TKey, List<TValue>>.ValueCollection Values
	{
		get
		{
			return d.Values;
		}
	}

	public void Clear()
	{
		d.Clear();
	}

	public int Count
	{
		get
		{
			return d.Count;
		}
	}
}
