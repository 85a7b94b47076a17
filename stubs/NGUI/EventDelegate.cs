// Stand-in for NGUI's EventDelegate: callbacks kept in a list (onFinished, onChange) and run when the event happens.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot;
	readonly Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public void Execute()
	{
		if (mCallback != null)
			mCallback();
	}

	/// <summary>Runs each delegate in the list; one-shot ones are removed after running.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d == null)
				continue;
			d.Execute();
			if (d.oneShot)
				list.Remove(d);
		}
	}

	/// <summary>Adds the callback unless the list already holds it.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		EventDelegate d = list.Find(e => e != null && e.mCallback == callback);
		if (d == null)
		{
			d = new EventDelegate(callback);
			list.Add(d);
		}
		d.oneShot = oneShot;
		return d;
	}

	/// <summary>Makes the callback the list's only one.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		return Add(list, callback);
	}
}
