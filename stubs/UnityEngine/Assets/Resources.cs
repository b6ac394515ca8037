// Stand-in for the Unity engine: Resources, ScriptableObject, TextAsset and AssetBundle, with assets read from plain files (JSON for serialized objects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		// Fields are filled before Awake and OnEnable run, as when the engine loads an asset.
		internal static ScriptableObject Create(Type type, Action<ScriptableObject> fill)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			if (fill != null)
				fill(so);
			foreach (string message in new[] { "Awake", "OnEnable" })
				for (Type t = type; t != typeof(ScriptableObject); t = t.BaseType)
				{
					MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (m != null)
					{
						m.Invoke(so, null);
						break;
					}
				}
			return so;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_bytes;

		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }
		public string text { get { return new StreamReader(new MemoryStream(m_bytes), System.Text.Encoding.UTF8, true).ReadToEnd(); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// Non-engine: puts an in-memory asset (e.g. a prefab built by set-up code) under a resource path.
		public static void Register(string path, Object asset) { s_registered[path] = asset; }

		// Non-engine: forgets registered and loaded assets (for a player reset).
		public static void ResetCache()
		{
			s_registered.Clear();
			s_loaded.Clear();
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (!s_registered.TryGetValue(path, out asset) && (!s_loaded.TryGetValue(path, out asset) || asset == null))
			{
				asset = null;
				string dir = Path.GetDirectoryName(Path.Combine(Root, path)), name = Path.GetFileName(path);
				// Takes the first file whose name matches, in ordinal order, and only then checks
				// its type, so a later file of the same name and the asked type is never returned;
				// the engine picks the asset of the matching type.
				string file = !Directory.Exists(dir) ? null : Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
					.FirstOrDefault(f => !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
				if (file != null)
				{
					name = Path.GetFileNameWithoutExtension(file);
					if (Path.GetExtension(file) == ".json")
						asset = AssetJson.Read(JObject.Parse(File.ReadAllText(file)), name, Load, a => s_loaded[path] = a);
					else
						s_loaded[path] = asset = new TextAsset(File.ReadAllBytes(file)) { name = name };
				}
			}
			return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		/// <summary>
		/// Releases nothing and returns an operation that is already done; the engine's call
		/// unloads assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }
	}

	// An asset bundle file is JSON: {"assets": {"<name>": <asset>, ...}}. Each asset is in the resource JSON
	// form ({"m_Script": "ClassName", fields...}, or {"m_Script": "TextAsset", "text": "..."}); an object
	// reference inside it names another asset of the bundle, or else a resource path.
	public class AssetBundle : Object
	{
		JObject m_assets;
		readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string path)
		{
			try
			{
				var assets = (JObject)JObject.Parse(File.ReadAllText(path))["assets"];
				return assets == null ? null : new AssetBundle { m_assets = assets, name = Path.GetFileNameWithoutExtension(path) };
			}
			catch (Exception e)
			{
				Debug.LogError("Unable to read AssetBundle at " + path + ": " + e.Message);
				return null;
			}
		}

		public bool Contains(string name) { return m_assets != null && m_assets[name] != null; }

		public string[] GetAllAssetNames() { return m_assets == null ? new string[0] : m_assets.Properties().Select(p => p.Name).ToArray(); }

		Object Load(string name, Type type)
		{
			Object asset = null;
			if (Contains(name) && (!m_loaded.TryGetValue(name, out asset) || asset == null))
				asset = AssetJson.Read((JObject)m_assets[name], name, (n, t) => Contains(n) ? Load(n, t) : Resources.Load(n, t), a => m_loaded[name] = a);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		public Object LoadAsset(string name) { return Load(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return Load(name, typeof(T)) as T; }

		public Object[] LoadAllAssets(Type type)
		{
			return GetAllAssetNames().Select(n => Load(n, type)).Where(a => a != null).ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in m_loaded.Values)
					if (asset != null)
						DestroyImmediate(asset);
			m_loaded.Clear();
			m_assets = null;
		}
	}

	// Builds an asset from JSON: "m_Script" names the class; other keys are its serialized fields
	// (public and not [NonSerialized], or [SerializeField], base classes included). Absent fields get
	// the engine's defaults: "" for strings, empty arrays and lists, new [Serializable] objects.
	internal static class AssetJson
	{
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		// created is told of the asset before its fields are read, so references may cycle back to it.
		internal static Object Read(JObject json, string name, Func<string, Type, Object> resolve, Action<Object> created)
		{
			string script = (string)json["m_Script"];
			if (script == "TextAsset")
			{
				var text = new TextAsset(json["bytes"] != null ? Convert.FromBase64String((string)json["bytes"]) : System.Text.Encoding.UTF8.GetBytes((string)json["text"] ?? "")) { name = name };
				created(text);
				return text;
			}
			Type type = FindType(script);
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
				throw new InvalidDataException("Asset " + name + ": no ScriptableObject class named '" + script + "'");
			return ScriptableObject.Create(type, so =>
			{
				so.name = name;
				created(so);
				Populate(so, json, resolve, 0);
			});
		}

		static Type FindType(string name)
		{
			Type type;
			if (name != null && !s_types.TryGetValue(name, out type))
				s_types[name] = type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
			return name == null ? null : s_types[name];
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		static void Populate(object target, JObject json, Func<string, Type, Object> resolve, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f))
						continue;
					JToken token = json[f.Name];
					if (token != null || f.GetValue(target) == null)
						f.SetValue(target, Value(token, f.FieldType, resolve, depth));
				}
		}

		static bool IsPlainSerializable(Type type)
		{
			return !type.IsPrimitive && !type.IsEnum && !type.IsAbstract && !type.IsInterface && !(type.Namespace ?? "").StartsWith("System")
				&& !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
		}

		static object Value(JToken token, Type type, Func<string, Type, Object> resolve, int depth)
		{
			bool none = token == null || token.Type == JTokenType.Null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (none || (string)token == "")
					return null;
				Object asset = resolve((string)token, type);
				if (asset == null)
					Debug.LogWarning("Asset reference not found: " + (string)token + " (" + type.Name + ")");
				return asset;
			}
			if (type == typeof(string))
				return none ? "" : (string)token;
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = none ? new JToken[0] : ((JArray)token).ToArray();
				IList list = type.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Length; i++)
				{
					object v = Value(items[i], element, resolve, depth + 1);
					if (type.IsArray)
						list[i] = v;
					else
						list.Add(v);
				}
				return list;
			}
			if (type.IsEnum)
				return none ? Activator.CreateInstance(type) : token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
			if (type.Namespace == "UnityEngine")
			{
				// Engine value types and curves: keys are their fields or properties (x/y/z, r/g/b/a, keys, time...).
				object v = type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
				if (!none)
					foreach (JProperty p in ((JObject)token).Properties())
					{
						FieldInfo f = type.GetField(p.Name);
						PropertyInfo pi = f == null ? type.GetProperty(p.Name) : null;
						if (f != null)
							f.SetValue(v, Value(p.Value, f.FieldType, resolve, depth + 1));
						else if (pi != null && pi.CanWrite)
							pi.SetValue(v, Value(p.Value, pi.PropertyType, resolve, depth + 1));
					}
				return v;
			}
			if (IsPlainSerializable(type))
			{
				if (none && depth > 7)
					return null;
				object v = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				Populate(v, none ? new JObject() : (JObject)token, resolve, depth + 1);
				return v;
			}
			if (none)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			return token.ToObject(type);
		}
	}
}
