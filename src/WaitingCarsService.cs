/*
 * Tracks an activation time per owned car ID and persists the table in player prefs. CarsData
 * keeps a dictionary from ID to time, plus a queue of IDs whose time is 0, and packs entries as
 * pairs of ints encoded in Base64. Start loads saved data and then runs a coroutine that saves
 * every second, but only after a change has set the dirty flag. Callers poll TryGetNotifyHaveID
 * for a ready ID, then call RemoveNotified to drop it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class WaitingCarsService : MonoBehaviour
{
	private const string PrefsKey = "V2FpdENhcgo=";

	private sealed partial class CarsData
	{
		private class SerializeData
		{
			/// <summary>
			/// Each entry is 8 bytes: id at offset 0 and time at offset 4, in BitConverter's
			/// machine byte order.
			/// </summary>
			public const int ByteSize = sizeof(int) * 2;

			public int id;
			public int time;

			public byte[] ToByteArray()
			{
				var	buffer	= new byte[ByteSize];
				
				var	idbuf		= BitConverter.GetBytes(id);
				var	timebuf	= BitConverter.GetBytes(time);

				idbuf.CopyTo(buffer,		0);
				timebuf.CopyTo(buffer,	sizeof(int));
				
				return buffer;
			}
			public bool	FromByteArray(byte[] data, int index)
			{
				// Fails instead of reading past the end when fewer than 8 bytes remain.
				if(data.Length - index < ByteSize)
					return false;
				
				id	= BitConverter.ToInt32(data, index);
				time	= BitConverter.ToInt32(data, index + sizeof(int));

				return true;
			}
		};

	
		IDictionary<int, int>	waitingCars	= new Dictionary<int, int>();
		Queue<int>	notifyQueue	= new Queue<int>();

		public bool	dirtyFlag	= false;

		/// <summary>
		/// Reading an unknown ID returns -1, so -1 means absent and 0 means ready to notify.
		/// Setting 0 queues the ID, and every set marks the data dirty.
		/// </summary>
		public int	this[int id]
		{
			get
			{
				int rv;
				bool has = waitingCars.TryGetValue(id, out rv);
				if(has)
					return rv;
				return -1;
			}
			set
			{
				waitingCars[id]	= value;
				if(value == 0)
					notifyQueue.Enqueue(id);
				
				dirtyFlag	= true;
			}
		}

		public void	Remove(int haveID)
		{
			bool	rv	= waitingCars.Remove(haveID);
			if(rv)
				dirtyFlag	= true;
		}

		public bool	TryGetNotifyID(out int haveID)
		{
			// Head IDs whose time is no longer 0 (changed, or removed and read back as -1) are
			// discarded. A valid head is only peeked, so repeated calls return the same ID until
			// RemoveNotified.
			while(notifyQueue.Count > 0)
			{
				var		id	= notifyQueue.Peek();
				if(this[id] == 0)
				{
					haveID	= id;
					return true;
				}
				notifyQueue.Dequeue();
			}

			haveID	= default(int);
			return false;
		}

		public void	RemoveNotified()
		{
			// Dequeue throws InvalidOperationException on an empty queue, and catching it turns
			// that case into a no-op.
			try
			{
				var	id	= notifyQueue.Dequeue();
				Remove(id);
			}
			catch(InvalidOperationException)
			{
			}
		}

		public void CleanUp(int[] haveIDarray)
		{
			// Every stored ID starts as false; IDs found in haveIDarray are flagged true, and the
			// rest are removed.
			var	dic	= new Dictionary<int, bool>(waitingCars.Count);
			foreach(var id in waitingCars.Keys)
				dic.Add(id, false);

			foreach(var id in haveIDarray)
			{
				if(dic.ContainsKey(id))
					dic[id]	= true;
			}
			
			foreach(var pair in dic)
			{
				if(pair.Value == false)
					Remove(pair.Key);
			}

			//notifyQueue updated
			var	origin	= notifyQueue.ToArray();

			// The queue is rebuilt so it holds only IDs that survived and still have time 0.
			notifyQueue.Clear();

			foreach(var id in origin)
				if(this[id] == 0)
					notifyQueue.Enqueue(id);
		}

		private byte[] ToByteArray(SerializeData[] data)
		{
			var	buf		= new byte[data.Length * SerializeData.ByteSize];

			for(int i = 0;i < data.Length;i ++)
			{
				var	car	= data[i].ToByteArray();
				car.CopyTo(buf, i * SerializeData.ByteSize);
			}

			return buf;
		}
		private SerializeData[] FromByteArray(byte[] buffer)
		{
			// Integer division drops trailing bytes, so 20 bytes give 2 entries; fewer than 8
			// bytes give null.
			var	num	= (int)buffer.Length / SerializeData.ByteSize;
			if(num > 0)
			{
				var	sources	= new SerializeData[num];
				for(int i = 0;i < num;i ++)
				{
					sources[i]	= new SerializeData();
					if(!sources[i].FromByteArray(buffer, i * SerializeData.ByteSize))
						return null;
				}
				return sources;
			}
			return null;
		}
		private void Deserialize(SerializeData[] data)
		{
			waitingCars.Clear();
			notifyQueue.Clear();
			foreach(var car in data)
			{
				waitingCars[car.id]	= car.time;
				if(car.time == 0)
					notifyQueue.Enqueue(car.id);
			}

			// The loaded state now matches storage, so nothing needs saving.
			dirtyFlag	= false;
		}

		public string SerializeBase64()
		{
			var	data	= Serialize();
			// An empty table yields null, which SaveData turns into deleting the stored key.
			if(data.Length > 0)
			{
				return Convert.ToBase64String(ToByteArray(data));
			}
			return null;
		}
		
		public bool DeserializeBase64(string str)
		{
			// Decodable text that yields no complete entry returns false and leaves the current
			// data untouched.
			var	buf	= Convert.FromBase64String(str);
			var	c	= FromByteArray(buf);
			if(c != null)
			{
				Deserialize(c);
				return true;
			}
			return false;
		}
		
		[System.Diagnostics.Conditional("DEBUG")]
		public void	Log()
		{
			var	sources	= Serialize();
			var	text	= new StringBuilder(256);
			
			foreach(var car in sources)
				text.AppendFormat("{{id:{0}, time:{1}}},", car.id, car.time);
		}
	}

	// Use this for initialization
	void	Start ()
	{
		LoadData();
		StartCoroutine( SaveCoroutine() );
	}

	/// <summary>
	/// コンポーネントのインスタンスがロードされた時に1度だけ呼ばれる
	/// </summary>
	void	Awake()
	{
		carsData	= new CarsData();
	}
	
	private CarsData	carsData	= null;
		
	public void UpdateActivateTime(int haveID, int activateTime)
	{
		// A time of 0 only moves an ID stored with a positive time down to 0, which queues it. An
		// absent ID (-1) or one already at 0 is left alone.
		if(activateTime == 0)
		{
			var	orig	= carsData[haveID];
			
			//居なければ追加で通知してるはずなので、
			//使い終わったものなので、何もしない
			if(orig > 0)
			{
				//使い終わったものなので、捨てる
				carsData[haveID]	= 0;
			}
		}
		else
			carsData[haveID]	= activateTime;

	}
	public void	Register(int haveID, int activateTime)
	{
		// Unlike UpdateActivateTime, this sets the value unconditionally, so 0 queues the ID even
		// if it was absent.
		carsData[haveID]	= activateTime;
	}

	public bool	TryGetNotifyHaveID(out int haveID)
	{
		return carsData.TryGetNotifyID(out haveID);
	}

	public void	RemoveNotified()
	{
		carsData.RemoveNotified();
	}

	public void	ForceRemove(int haveID)
	{
		carsData.Remove(haveID);
	}
	public void	ForceRemove(int[] haveIDs)
	{
		foreach(var haveID in haveIDs)
			ForceRemove(haveID);
	}

	public int	GetActivateTime(int haveID)
	{
		return carsData[haveID];
	}

	public void	CleanUp(int[] haveIDarray)
	{
		carsData.CleanUp(haveIDarray);
	}

	private void	LoadData()
	{
		if(BNGRacing.service.playerPrefs.HasKey(PrefsKey))
		{
			string	str	= BNGRacing.service.playerPrefs.GetString(PrefsKey);
			carsData.DeserializeBase64(str);
		}
	}
	public void	SaveData()
	{
		if(carsData.dirtyFlag)
		{
		    string str	= carsData.SerializeBase64();
		    if(str != null)
				BNGRacing.service.playerPrefs.SetString(PrefsKey, str);
		    else
		    {
			    if(BNGRacing.service.playerPrefs.HasKey(PrefsKey))
			    	BNGRacing.service.playerPrefs.DeleteKey(PrefsKey);
		    }
			
			// Cleared after either writing or deleting, so the next tick skips saving until
			// something changes.
			carsData.dirtyFlag	= false;
		}
	}

	IEnumerator SaveCoroutine()
	{
		while(true)
		{
			yield return new WaitForSeconds(1.0f);			
			SaveData();
		}
	}
	[System.Diagnostics.Conditional("DEBUG")]
	public void	DebugLog()
	{
	}

	public string	testSerialize()
	{
		return carsData.SerializeBase64();
	}
	public bool	testDeserialize(string json)
	{
		return carsData.DeserializeBase64(json);
		
	}
	
}
