// Stand-in for the Unity engine: the object registry, lifecycle messages, destruction and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Runtime
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<(Object obj, float due)> s_pendingDestroys = new List<(Object, float)>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static GameObject s_mouseTarget;

		static readonly string[] s_frameMessages = { "Start", "FixedUpdate", "Update", "LateUpdate" };
		static readonly Dictionary<Type, MethodInfo[]> s_frameMethods = new Dictionary<Type, MethodInfo[]>();

		// Active objects, roots in creation order, each followed by its active descendants.
		internal static List<GameObject> LiveObjects()
		{
			var list = new List<GameObject>();
			foreach (var go in s_objects.ToArray())
				if (!go.m_destroyed && go.m_active && !go.m_prefab && go.transform.m_parent == null) AddActive(go, list);
			return list;
		}
		static void AddActive(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var t in go.transform.m_children)
				if (t.m_go.m_active) AddActive(t.m_go, list);
		}
		internal static List<Component> LiveComponents()
		{
			var list = new List<Component>();
			foreach (var go in LiveObjects())
				foreach (var c in go.m_components)
					if (!c.m_destroyed) list.Add(c);
			return list;
		}
		static MethodInfo FrameMethod(Component c, int index)
		{
			var type = c.GetType();
			if (!s_frameMethods.TryGetValue(type, out var ms)) s_frameMethods[type] = ms = s_frameMessages.Select(n => Find(type, n, false)).ToArray();
			return ms[index];
		}

		// An instance method of that name (any access, most derived first), with one parameter if hasArg, else none; falls back to the other arity.
		internal static MethodInfo Find(Type type, string name, bool hasArg)
		{
			var key = (type, name, hasArg);
			if (s_methods.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && m == null && t != typeof(Component); t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name).ToArray();
				m = ms.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 0 : 1));
			}
			return s_methods[key] = m;
		}

		internal static object Invoke(Component c, MethodInfo m, object arg)
		{
			if (m == null) return null;
			try
			{
				var ps = m.GetParameters();
				return m.Invoke(c, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static bool Call(Component c, string name, bool hasArg = false, object arg = null)
		{
			return Run(c, Find(c.GetType(), name, hasArg), arg);
		}

		// A message method that returns an IEnumerator runs as a coroutine.
		static bool Run(Component c, MethodInfo m, object arg = null)
		{
			if (m == null) return false;
			if (Invoke(c, m, arg) is IEnumerator e && c is MonoBehaviour mb) Coroutines.Start(mb, e, null);
			return true;
		}

		// Brings every component of the subtree in line with its object's state: Awake, OnEnable, OnDisable, coroutines stopped.
		internal static void Refresh(GameObject root)
		{
			foreach (var go in root.Subtree(true).ToArray())
				foreach (var c in go.m_components.ToArray())
					RefreshComponent(c);
		}

		internal static void RefreshComponent(Component c)
		{
			if (c.m_destroyed) return;
			bool active = c.m_go.activeInHierarchy;
			if (active && !c.m_awoken)
			{
				c.m_awoken = true;
				Call(c, "Awake");
				if (c.m_destroyed) return;
				active = c.m_go.activeInHierarchy;
			}
			bool enabled = active && c.m_awoken && (!(c is Behaviour b) || b.enabled);
			if (enabled != c.m_onEnabled)
			{
				c.m_onEnabled = enabled;
				Call(c, enabled ? "OnEnable" : "OnDisable");
			}
			if (!c.m_go.activeInHierarchy && c is MonoBehaviour mb && mb.m_coroutines > 0) Coroutines.Stop(mb, x => true);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				var all = go.Subtree(true).ToArray();
				go.m_active = false;
				foreach (var g in all)
					foreach (var c in g.m_components.ToArray()) RefreshComponent(c);
				foreach (var g in all)
					foreach (var c in g.m_components.ToArray()) Kill(c);
				go.transform.m_parent?.m_children.Remove(go.transform);
				foreach (var g in all) g.m_destroyed = true;
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c.m_onEnabled) { c.m_onEnabled = false; Call(c, "OnDisable"); }
				Kill(c);
				c.m_go.m_components.Remove(c);
			}
			else obj.m_destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour mb)
			{
				Coroutines.Stop(mb, x => true);
				Coroutines.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
			}
			if (c.m_awoken) Call(c, "OnDestroy");
			c.m_destroyed = true;
		}

		internal static void Broadcast(string name, bool hasArg = false, object arg = null)
		{
			// Sent to the components of active objects only, enabled or not.
			foreach (var c in LiveComponents())
				if (!c.m_destroyed && c.m_go.activeInHierarchy) Call(c, name, hasArg, arg);
		}

		static void Each(int index)
		{
			foreach (var c in LiveComponents().Where(c => FrameMethod(c, index) != null).ToList())
				if (!c.m_destroyed && c.m_started && c.m_go.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Run(c, FrameMethod(c, index));
		}

		static void RunStarts()
		{
			foreach (var c in LiveComponents())
				if (!c.m_started && c.m_onEnabled && !c.m_destroyed) { c.m_started = true; Run(c, FrameMethod(c, 0)); }
		}

		// As the engine's mouse events: each camera in depth order casts with its culling mask; a later camera's hit wins,
		// and one that clears the screen (skybox, solid colour) hides the hits of those drawn before it.
		internal static Collider PointerCollider()
		{
			Collider found = null;
			foreach (var cam in Camera.s_all.Where(c => !c.m_destroyed && c.enabled && c.m_go.activeInHierarchy && c.targetTexture == null).OrderBy(c => c.depth))
			{
				if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit, Mathf.Infinity, cam.cullingMask & Physics.DefaultRaycastLayers)) found = hit.collider;
				else if (cam.clearFlags == CameraClearFlags.Skybox || cam.clearFlags == CameraClearFlags.SolidColor) found = null;
			}
			return found;
		}

		static void SendAll(GameObject go, string name)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (var c in go.m_components.ToArray())
				if (!c.m_destroyed) Call(c, name);
		}

		static void MouseEvents()
		{
			if (Input.GetMouseButtonDown(0)) { s_mouseTarget = PointerCollider()?.gameObject; SendAll(s_mouseTarget, "OnMouseDown"); }
			else if (Input.GetMouseButton(0)) SendAll(s_mouseTarget, "OnMouseDrag");
			if (Input.GetMouseButtonUp(0) && s_mouseTarget != null)
			{
				var target = s_mouseTarget;
				s_mouseTarget = null;
				SendAll(target, "OnMouseUp");
				if (PointerCollider()?.gameObject == target) SendAll(target, "OnMouseUpAsButton");
			}
		}

		internal static void Frame()
		{
			SceneManager.LoadPending();
			RunStarts();
			// FixedUpdate runs exactly once per frame here, while Unity runs it as many times as
			// the fixed timestep fits into the elapsed time, possibly none.
			Each(1);
			Coroutines.Resume(Coroutines.Phase.Fixed);
			MouseEvents();
			Each(2);
			Coroutines.RunInvokes();
			Coroutines.Resume(Coroutines.Phase.Update);
			Each(3);
			Coroutines.Resume(Coroutines.Phase.EndOfFrame);
			foreach (var d in s_pendingDestroys.ToArray())
				if (d.due <= Time.time + 1e-4f) { s_pendingDestroys.Remove(d); DestroyNow(d.obj); }
			s_objects.RemoveAll(g => g.m_destroyed);
			Camera.s_all.RemoveAll(c => c.m_destroyed);
			Physics.s_colliders.RemoveAll(c => c.m_destroyed);
			Time.Advance();
		}

		internal static void Reset()
		{
			foreach (var go in s_objects)
			{
				foreach (var c in go.m_components) c.m_destroyed = true;
				go.m_destroyed = true;
			}
			s_objects.Clear();
			s_pendingDestroys.Clear();
			Camera.s_all.Clear();
			Physics.s_colliders.Clear();
			s_mouseTarget = null;
			Coroutines.s_all.Clear();
			Coroutines.s_invokes.Clear();
		}
	}
}
