// Stand-in for the Unity engine: GameObject (components, activation, tags, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true, m_prefab, m_dontDestroy;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = (Transform)AddRaw(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			Runtime.s_objects.Add(this);
			foreach (var t in components)
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return !m_destroyed && ActiveChain && !transform.root.gameObject.m_prefab; } }
		internal bool ActiveChain
		{
			get
			{
				for (var t = transform; t != null; t = t.m_parent)
					if (!t.m_go.m_active) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			m_active = value;
			Runtime.Refresh(this);
		}

		internal Component AddRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_go = this;
			m_components.Add(c);
			if (c is Camera cam) Camera.s_all.Add(cam);
			if (c is Collider col) Physics.s_colliders.Add(col);
			return c;
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(m_transform is RectTransform))
			{
				var rt = new RectTransform { m_go = this };
				rt.CopyFrom(m_transform);
				m_transform.m_destroyed = true;
				m_components[0] = rt;
				m_transform = rt;
				return rt;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = AddRaw(type);
			Runtime.RefreshComponent(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return Typed<T>(m_components, typeof(T)); }

		internal IEnumerable<GameObject> Subtree(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) yield break;
			yield return this;
			foreach (var child in transform.m_children.ToArray())
				foreach (var go in child.m_go.Subtree(includeInactive)) yield return go;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Typed<T>(Subtree(includeInactive).SelectMany(g => g.m_components), typeof(T)); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t != null; t = t.m_parent)
			{
				var c = t.m_go.ActiveChain ? t.m_go.GetComponent(type) : null;
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		static T[] Typed<T>(IEnumerable<Component> comps, Type type)
		{
			var found = comps.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
			var result = Array.CreateInstance(type, found.Length);
			Array.Copy(found, result, found.Length);
			return result as T[] ?? found.Cast<T>().ToArray();
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, false, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value != null, value, options); }
		void Send(string methodName, bool hasArg, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (var c in m_components.ToArray())
				if (!c.m_destroyed && Runtime.Call(c, methodName, hasArg, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
