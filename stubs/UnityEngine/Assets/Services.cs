// Stand-in for the Unity engine: WWW downloads, PlayerPrefs, SystemInfo, the Android Java bridge and Unity Analytics (calls are printed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	// Serves file:// and http://localhost addresses; anything else is refused, so nothing leaves the machine.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		volatile bool m_done;
		byte[] m_bytes = new byte[0];

		public string error { get; private set; }
		public byte[] bytes { get { return m_bytes; } }
		public override bool keepWaiting { get { return !m_done; } }

		public WWW(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				Finish(null, "Invalid URL: " + url);
			else if (uri.IsFile)
			{
				// Files are read here inside the constructor, so the download is already finished
				// when it returns, whereas Unity's WWW loads asynchronously.
				try { Finish(File.ReadAllBytes(uri.LocalPath), null); }
				catch (Exception e) { Finish(null, "Couldn't open file " + uri.LocalPath + ": " + e.Message); }
			}
			else if ((uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback)
				Task.Run(async () =>
				{
					try
					{
						HttpResponseMessage response = await s_client.GetAsync(uri);
						byte[] body = await response.Content.ReadAsByteArrayAsync();
						Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
					}
					catch (Exception e) { Finish(null, e.Message); }
				});
			else
				Finish(null, "Cannot connect to destination host " + uri.Host + " (only local addresses are served)");
		}

		public void Dispose()
		{
			m_bytes = new byte[0];
		}

		void Finish(byte[] data, string message)
		{
			m_bytes = data ?? new byte[0];
			error = message;
			m_done = true;
		}
	}

	// Kept as JSON in <persistentDataPath>/PlayerPrefs.json, written on each change.
	public static class PlayerPrefs
	{
		static JObject s_prefs;
		static string s_file;

		// Non-engine: forgets the loaded values so the next use reads the file of the current data folder.
		public static void ResetCache() { s_prefs = null; }

		static JObject Prefs
		{
			get
			{
				string file = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
				if (s_prefs == null || s_file != file)
				{
					s_file = file;
					s_prefs = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
				}
				return s_prefs;
			}
		}

		static JToken Get(string key, JTokenType type) { JToken v = Prefs[key]; return v != null && v.Type == type ? v : null; }
		static void Set(string key, JToken value) { Prefs[key] = value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) { JToken v = Get(key, JTokenType.Integer); return v != null ? (int)v : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, new JValue(value)); }

		public static void Save()
		{
			string text = Prefs.ToString(Formatting.Indented);
			Directory.CreateDirectory(Path.GetDirectoryName(s_file));
			File.WriteAllText(s_file, text);
		}
	}

	// The device: a mid-range Android phone.
	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed values here, whereas Unity reports the values of the running device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "9f3c2a7e41b85d06"; } }
		public static string graphicsDeviceName { get { return "Mali-G72"; } }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
			if (args != null && !(this is AndroidJavaClass))
				Print("new " + className, args);
		}

		protected static void Print(string call, object[] args)
		{
			Console.WriteLine("[AndroidJava] " + call + "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
		}

		/// <summary>
		/// Java calls are only printed here. A string result is empty, an object result is a new
		/// stub named after the call, and other types get their default, whereas Unity returns what
		/// the Java side returns.
		/// </summary>
		static T Result<T>(string source)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(source, null);
			return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
		}

		public void CallStatic(string methodName, params object[] args) { Print(m_className + "." + methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Print(m_className + "." + methodName, args); return Result<T>(m_className + "." + methodName + "()"); }
		public T GetStatic<T>(string fieldName) { Console.WriteLine("[AndroidJava] get " + m_className + "." + fieldName); return Result<T>(m_className + "." + fieldName); }
		public void Dispose() { }
		public override string ToString() { return m_className; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.Analytics
{
	/// <summary>
	/// Only Ok exists here and every call returns it, whereas Unity's enum has further results for
	/// failures.
	/// </summary>
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
			string data = eventData == null ? "" : " {" + string.Join(",", eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
			Console.WriteLine("[Analytics] " + customEventName + data);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserId(string userId)
		{
			Console.WriteLine("[Analytics] SetUserId " + userId);
			return AnalyticsResult.Ok;
		}
	}
}
