// Stand-in for Unity's coroutines: a stack of iterators that the frame loop resumes when what they wait for has come.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
		public int priority;
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished;
		float resumeAt;
		bool atEndOfFrame;
		object waitingFor;
		int yieldedFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Runs(IEnumerator routine)
		{
			return stack.Contains(routine);
		}

		internal bool ReadyToResume(bool endOfFrame)
		{
			if(atEndOfFrame != endOfFrame || (!endOfFrame && Time.frameCount <= yieldedFrame))
				return false;
			if(waitingFor is Coroutine)
				return ((Coroutine)waitingFor).finished;
			if(waitingFor is AsyncOperation)
				return ((AsyncOperation)waitingFor).isDone;
			return Time.time >= resumeAt;
		}

		internal void Step()
		{
			waitingFor = null;
			atEndOfFrame = false;
			resumeAt = 0f;
			while(!finished)
			{
				if(owner.destroyed)
				{
					finished = true;
					return;
				}
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch(Exception e)
				{
					finished = true;
					Engine.Report(e);
					return;
				}
				if(!more)
				{
					stack.Pop();
					if(stack.Count == 0)
						finished = true;
					continue;
				}
				object current = top.Current;
				yieldedFrame = Time.frameCount;
				if(current is IEnumerator)
				{
					stack.Push((IEnumerator)current);
					continue;
				}
				if(current is WaitForSeconds)
					resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				else if(current is WaitForEndOfFrame)
					atEndOfFrame = true;
				else if(current is Coroutine || current is AsyncOperation)
					waitingFor = current;
				return;
			}
		}
	}
}
