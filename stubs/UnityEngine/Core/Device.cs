// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug and Gizmos, as the player sets and prints them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;
		static double s_time;
		public static float time { get { return (float)s_time; } }
		/// <summary>
		/// This is always one 1/30 s step here, unlike Unity's measured frame time, so 30 calls to
		/// Advance make exactly one second of time.
		/// </summary>
		public static float deltaTime { get { return Step; } }
		public static float fixedDeltaTime { get; set; } = Step;
		public static int frameCount { get; private set; }
		internal static void Advance() { s_time += deltaTime; frameCount++; }
		internal static void Reset() { s_time = 0; frameCount = 0; fixedDeltaTime = Step; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		public static Vector3 acceleration { get; internal set; } = new Vector3(0f, 0f, -1f);
		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		internal static void Press(KeyCode key) { s_held.Add(key); s_down.Add(key); }
		internal static void Release(KeyCode key) { s_held.Remove(key); s_up.Add(key); }
		internal static void EndFrame() { s_down.Clear(); s_up.Clear(); }
		internal static void Reset() { s_held.Clear(); EndFrame(); mousePosition = Vector3.zero; acceleration = new Vector3(0f, 0f, -1f); }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is a fixed portrait one here, whereas Unity reports the real screen.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public enum RuntimePlatform
	{
		OSXWebPlayer = 3, WindowsWebPlayer = 5, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17
	}

	public static class Application
	{
		internal static bool s_quit;
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath { get; internal set; } = "";
		/// <summary>
		/// The version is fixed here, whereas Unity returns the version set for the build.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { get; set; } = -1;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
		public static void LogException(Exception exception)
		{
			// Only the first frame of the exception's stack trace is printed, while Unity logs the
			// whole trace.
			var m = new System.Diagnostics.StackTrace(exception).GetFrames().FirstOrDefault()?.GetMethod();
			Console.WriteLine(exception.GetType().Name + ": " + exception.Message + (m == null ? "" : " (at " + m.DeclaringType?.Name + "." + m.Name + ")"));
		}
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
