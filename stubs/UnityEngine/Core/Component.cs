// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;
		internal bool m_awoken, m_started, m_onEnabled;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }
		/// <summary>
		/// Any string is compared here, whereas Unity throws when the tag is not defined.
		/// </summary>
		public bool CompareTag(string t) { return m_go.tag == t; }

		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled != value) { m_enabled = value; Runtime.RefreshComponent(this); } }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal int m_coroutines;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_root == routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_method == methodName); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		public void Invoke(string methodName, float time) { Coroutines.s_invokes.Add(new Coroutines.Invocation { owner = this, method = methodName, due = Time.time + time, rate = -1 }); }
		/// <summary>
		/// A repeat rate of zero or less gives a single call here, because RunInvokes only
		/// re-schedules positive rates, whereas Unity throws for such a rate.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Coroutines.s_invokes.Add(new Coroutines.Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate }); }
		public void CancelInvoke(string methodName) { Coroutines.s_invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}
}
