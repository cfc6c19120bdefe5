// Stand-in for Unity's yield instructions: Coroutine, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame,
// WaitForFixedUpdate, WaitUntil, WaitWhile, CustomYieldInstruction and AsyncOperation. The player loop resumes on them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal int yieldFrame;
		internal bool yieldedAtEndOfFrame;
		internal float resumeTime;
		internal bool done;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal float progressValue;
		bool allowActivation = true;

		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : progressValue; } }
		public int priority { get; set; }
		public bool allowSceneActivation
		{
			get { return allowActivation; }
			set { allowActivation = value; }
		}

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (done) value(this);
				else completedHandlers += value;
			}
			remove { completedHandlers -= value; }
		}

		Action<AsyncOperation> completedHandlers;

		internal void Finish()
		{
			if (done) return;
			done = true;
			progressValue = 1f;
			Action<AsyncOperation> handlers = completedHandlers;
			completedHandlers = null;
			if (handlers != null)
			{
				try { handlers(this); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
