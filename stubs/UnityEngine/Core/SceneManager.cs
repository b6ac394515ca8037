// Stand-in for the Unity engine: scene loading, each scene built by the set-up code registered with the player.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> s_setups = new Dictionary<string, Action>();
		internal static readonly List<string> s_buildOrder = new List<string>();
		static Scene s_active;
		static (string name, AsyncOperation op)? s_pending;

		public static Scene GetActiveScene() { return s_active; }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(sceneName); }
		public static void LoadScene(string sceneName) { Queue(sceneName); }

		static AsyncOperation Queue(string name)
		{
			if (name == null || !s_setups.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation();
			s_pending = (name, op);
			return op;
		}

		internal static void LoadPending()
		{
			if (s_pending == null) return;
			var (name, op) = s_pending.Value;
			s_pending = null;
			LoadNow(name);
			op.m_done = true;
		}

		internal static void LoadNow(string name)
		{
			foreach (var go in Runtime.s_objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_prefab && !go.m_dontDestroy) Runtime.DestroyNow(go);
			s_active = new Scene { name = name };
			try { s_setups[name](); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Reset() { s_setups.Clear(); s_buildOrder.Clear(); s_active = default(Scene); s_pending = null; }
	}
}
