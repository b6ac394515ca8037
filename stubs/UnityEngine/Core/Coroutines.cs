// Stand-in for the Unity engine: coroutines, yield instructions and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	/// <summary>
	/// Only isDone exists here, whereas Unity's class also has progress, priority,
	/// allowSceneActivation and a completed event.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone { get { return m_done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_method;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal int m_frame;
		internal float m_until;
		internal bool m_done;
	}

	internal static class Coroutines
	{
		internal enum Phase { Fixed, Update, EndOfFrame }
		internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }
		internal static readonly List<Coroutine> s_all = new List<Coroutine>();
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.m_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_root = routine, m_method = method };
			co.m_stack.Push(routine);
			s_all.Add(co);
			owner.m_coroutines++;
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var co in s_all.Where(c => ReferenceEquals(c.m_owner, owner) && match(c)).ToArray()) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			if (co.m_done) return;
			co.m_done = true;
			co.m_owner.m_coroutines--;
			s_all.Remove(co);
		}

		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				var e = co.m_stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
				if (co.m_done) return;
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { Finish(co); return; }
					continue;
				}
				var y = e.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_stack.Push(nested); continue; }
				co.m_wait = y;
				co.m_frame = Time.frameCount + 1;
				if (y is WaitForSeconds w) co.m_until = Time.time + w.m_Seconds;
				if (y is WaitForEndOfFrame) co.m_frame = Time.frameCount;
				return;
			}
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			if (co.m_done || Time.frameCount < co.m_frame) return false;
			switch (co.m_wait)
			{
				case WaitForFixedUpdate _: return phase == Phase.Fixed;
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
				case WaitForSeconds _: return phase == Phase.Update && Time.time >= co.m_until - 1e-4f;
				case Coroutine other: return phase == Phase.Update && other.m_done;
				case AsyncOperation op: return phase == Phase.Update && op.isDone;
				case CustomYieldInstruction cy: return phase == Phase.Update && !cy.keepWaiting;
				default: return phase == Phase.Update;
			}
		}

		internal static void Resume(Phase phase)
		{
			foreach (var co in s_all.ToArray())
			{
				bool ready;
				try { ready = Ready(co, phase); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); continue; }
				if (ready) Step(co);
			}
		}

		internal static void RunInvokes()
		{
			foreach (var inv in s_invokes.ToArray())
			{
				if (inv.due > Time.time + 1e-4f || !s_invokes.Contains(inv)) continue;
				if (inv.owner == null) { s_invokes.Remove(inv); continue; }
				if (inv.rate > 0) inv.due += inv.rate;
				else s_invokes.Remove(inv);
				var m = Runtime.Find(inv.owner.GetType(), inv.method, false);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else Runtime.Invoke(inv.owner, m, null);
			}
		}
	}
}
