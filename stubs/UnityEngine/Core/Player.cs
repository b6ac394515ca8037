// Stand-in for the Unity engine: the player (non-engine API): scene set-up registry, the frame loop driven by device commands, and the screen listing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Player
	{
		const int SegmentFrames = 6;
		static bool s_quitSent;

		// Raised by Reset so that other stand-ins can clear the state they keep.
		public static event Action Resetting;

		// Registration order is the build order unless Run is given one.
		public static void RegisterScene(string name, Action setup)
		{
			SceneManager.s_setups[name] = setup;
			if (!SceneManager.s_buildOrder.Contains(name)) SceneManager.s_buildOrder.Add(name);
		}

		// Marks a root object as an asset: no messages, not found, not shown, not hit, never unloaded.
		public static GameObject Prefab(GameObject root)
		{
			root.m_prefab = true;
			Runtime.Refresh(root);
			return root;
		}

		// The device's accelerometer reading (at rest (0, 0, -1)), as a shaken phone gives it.
		public static void Accelerate(Vector3 acceleration) { Input.acceleration = acceleration; }

		public static int Run(string[] args, IList<string> sceneNamesInBuildOrder)
		{
			string data = null, scene = null;
			int seed = 0;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--data") data = args[++i];
				else if (args[i] == "--scene") scene = args[++i];
				else if (args[i] == "--seed") seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
			}
			SceneManager.s_buildOrder.Clear();
			SceneManager.s_buildOrder.AddRange(sceneNamesInBuildOrder);
			Boot(data ?? Directory.CreateTempSubdirectory("player-").FullName, scene, seed);
			string line;
			while (!Application.s_quit && (line = Console.ReadLine()) != null) Command(line);
			Quit();
			return 0;
		}

		public static void Boot(string dataDir, string scene, int seed = 0)
		{
			Directory.CreateDirectory(dataDir);
			Application.persistentDataPath = Path.GetFullPath(dataDir);
			// The random generator starts from a fixed seed (0 unless --seed is given), so runs
			// repeat; the engine seeds it differently on each start.
			Random.InitState(seed);
			scene = scene ?? SceneManager.s_buildOrder.First();
			if (!SceneManager.s_setups.ContainsKey(scene)) throw new ArgumentException("No scene registered as " + scene);
			Guard(() => SceneManager.LoadNow(scene));
			Frame();
		}

		// Runs one device command; false once the application has quit.
		public static bool Command(string line)
		{
			int hash = line.IndexOf('#');
			if (hash >= 0) line = line.Substring(0, hash);
			line = line.Trim();
			var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || Application.s_quit) return !Application.s_quit;
			var rest = line.Substring(parts[0].Length).Trim();
			try
			{
				switch (parts[0])
				{
					case "wait": Frames((int)Math.Round(Number(parts[1]) / Time.Step)); break;
					case "tap": Pointer(new[] { Point(parts, 1) }); break;
					case "drag":
						if (parts.Length < 5 || parts.Length % 2 == 0) throw new FormatException();
						Pointer(Enumerable.Range(0, (parts.Length - 1) / 2).Select(i => Point(parts, 1 + i * 2)).ToArray());
						break;
					case "press": Press(rest); break;
					case "key":
						var key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
						Input.Press(key);
						Frame();
						Input.Release(key);
						Frame();
						break;
					case "pause": Runtime.Broadcast("OnApplicationPause", true, OnOff(rest)); break;
					case "focus": Runtime.Broadcast("OnApplicationFocus", true, OnOff(rest)); break;
					case "screen": Console.Write(Screen()); break;
					case "quit": Quit(); break;
					default: Console.WriteLine("unknown command: " + line); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
			{
				Console.WriteLine("bad command: " + line);
			}
			return !Application.s_quit;
		}

		// Each active object with an enabled renderer, a text, a button or an enabled collider: path, screen point, text.
		public static string Screen()
		{
			var cam = Camera.main;
			var rows = new List<(string path, string text)>();
			foreach (var go in Runtime.LiveObjects())
			{
				var comps = go.m_components.Where(c => !c.m_destroyed && (!(c is Behaviour b) || b.enabled)).ToList();
				var text = comps.OfType<TextMesh>().Select(t => t.text).Concat(comps.OfType<UI.Text>().Select(t => t.text)).FirstOrDefault();
				var button = comps.OfType<UI.Button>().FirstOrDefault();
				if (text == null && button == null && !comps.OfType<Renderer>().Any(r => r.enabled) && !comps.OfType<Collider>().Any(c => c.enabled)) continue;
				var path = string.Join("/", Ancestry(go.transform).Select(t => t.name));
				var sb = new StringBuilder(path);
				// Under a canvas (screen-space overlay, the engine's default) world positions are screen pixels.
				bool ui = go.GetComponentInParent<Canvas>() != null;
				if (ui || cam != null)
				{
					var p = ui ? new Vector3(go.transform.position.x, go.transform.position.y, 0f) : cam.WorldToScreenPoint(go.transform.position);
					sb.Append(string.Format(CultureInfo.InvariantCulture, " ({0}, {1}, {2:0.##})", Math.Round(p.x), Math.Round(p.y), p.z));
				}
				if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
				if (button != null) sb.Append(button.interactable ? " [button]" : " [button, not interactable]");
				rows.Add((path, sb.ToString()));
			}
			var result = new StringBuilder();
			foreach (var row in rows.OrderBy(r => r.path, StringComparer.Ordinal)) result.Append(row.text).Append('\n');
			return result.ToString();
		}

		public static void Reset()
		{
			Runtime.Reset();
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			Application.s_quit = false;
			Application.persistentDataPath = "";
			s_quitSent = false;
			Resources.ResetCache();
			PlayerPrefs.ResetCache();
			Resetting?.Invoke();
		}

		static IEnumerable<Transform> Ancestry(Transform t) { return t.m_parent == null ? new[] { t } : Ancestry(t.m_parent).Append(t); }

		static void Quit()
		{
			if (!s_quitSent) { s_quitSent = true; Runtime.Broadcast("OnApplicationQuit"); }
			Application.s_quit = true;
		}

		static void Frame()
		{
			Guard(Runtime.Frame);
			Input.EndFrame();
			if (Application.s_quit) Quit();
		}

		static void Frames(int count) { for (int i = 0; i < count && !Application.s_quit; i++) Frame(); }

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void Pointer(Vector3[] points)
		{
			Input.mousePosition = points[0];
			Input.Press(KeyCode.Mouse0);
			Frame();
			for (int i = 1; i < points.Length; i++)
				for (int f = 1; f <= SegmentFrames; f++)
				{
					Input.mousePosition = Vector3.Lerp(points[i - 1], points[i], (float)f / SegmentFrames);
					Frame();
				}
			Input.Release(KeyCode.Mouse0);
			Frames(3);
		}

		static void Press(string name)
		{
			var buttons = Runtime.LiveObjects().Where(g => g.name == name).Select(g => g.GetComponent<UI.Button>()).Where(b => b != null).ToList();
			var button = buttons.FirstOrDefault(b => b.interactable && b.enabled) ?? buttons.FirstOrDefault();
			if (button == null) Console.WriteLine("press: no active button named " + name);
			else if (!button.interactable || !button.enabled) Console.WriteLine("press: " + name + " is not interactable");
			else Guard(button.onClick.Invoke);
			Frame();
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static Vector3 Point(string[] parts, int i) { return new Vector3(Number(parts[i]), Number(parts[i + 1]), 0f); }
		static bool OnOff(string s) { return s == "on" ? true : s == "off" ? false : throw new FormatException(); }
	}
}
