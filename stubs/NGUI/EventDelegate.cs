// Stand-in for NGUI's EventDelegate: a callback kept in a list (a button's onClick, an input's onSubmit, a
// tween's onFinished, ...) and run by Execute; a callback whose behaviour was destroyed is skipped.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public bool isValid
	{
		get
		{
			if (mCallback == null) return false;
			UnityEngine.Object owner = mCallback.Target as UnityEngine.Object;
			return ReferenceEquals(owner, null) || owner != null;
		}
	}

	public bool Execute()
	{
		if (!isValid) return false;
		mCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return mCallback == null;
		if (obj is Callback) return mCallback != null && mCallback.Equals(obj);
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		if (ReferenceEquals(this, other)) return true;
		return mCallback != null && mCallback.Equals(other.mCallback);
	}

	public override int GetHashCode() { return mCallback == null ? 0 : mCallback.GetHashCode(); }

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		// Calls run over a copy, and none is ever removed from the list here, whereas NGUI's
		// Execute(list) also drops delegates marked oneShot after they run; this stub has no
		// oneShot at all.
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null) continue;
			del.Execute();
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(ev)) return;
		list.Add(ev);
	}
}
