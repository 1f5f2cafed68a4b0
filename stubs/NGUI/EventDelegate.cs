// Stand-in for NGUI (Tasharen) EventDelegate: a callback kept in a list (onFinished, onPress) and run by Execute.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].mCallback != null) list[i].mCallback();
		}
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		foreach (EventDelegate d in list)
		{
			if (d != null && d.mCallback == callback) return;
		}
		list.Add(new EventDelegate(callback));
	}
}
