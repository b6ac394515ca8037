// Stand-in for the Unity engine: Object.Instantiate (hierarchy clone, serialized fields copied, references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? pose)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				var copy = original.ShallowClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			var root = Tree(src, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			var t = root.transform;
			if (pose != null || parent == null)
			{
				var p = pose?.pos ?? src.transform.position;
				var r = pose?.rot ?? src.transform.rotation;
				t.SetParentRaw(parent, false);
				t.position = p;
				t.rotation = r;
			}
			else t.SetParentRaw(parent, false);
			Runtime.Refresh(root);
			return (Object)map[original];
		}

		static GameObject Tree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			go.m_active = src.m_active;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			foreach (var c in src.m_components.Where(c => !c.m_destroyed))
			{
				var copy = c is Transform ? go.transform : go.AddRaw(c.GetType());
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (var child in src.transform.m_children)
			{
				var ct = Tree(child.m_go, map, pairs).transform;
				ct.m_parent = go.transform;
				go.transform.m_children.Add(ct);
			}
			return go;
		}

		// A readonly list of an engine type (its own, made by its constructor) gets the contents; other readonly fields are its own state.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (var f in Fields(from.GetType()))
			{
				if (!f.IsInitOnly) f.SetValue(to, Copy(f.GetValue(from), map));
				else if (f.GetValue(from) is IList src && f.GetValue(to) is IList dst && !(src is Array))
				{
					dst.Clear();
					foreach (var item in src) dst.Add(Copy(item, map));
				}
			}
		}

		// Engine types copy all their fields but [NonSerialized] ones; the game's types only what the engine serializes.
		static FieldInfo[] Fields(Type type)
		{
			if (s_fields.TryGetValue(type, out var fields)) return fields;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && (t.Assembly == s_engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Serializable(f.FieldType)))
						list.Add(f);
			return s_fields[type] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.Assembly == s_engine) return true;
			return !t.IsInterface && !t.IsAbstract && PlainSerializable(t);
		}
		static bool PlainSerializable(Type t) { return t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false); }

		static object Copy(object v, Dictionary<object, object> map)
		{
			// A null field of a [Serializable] class type stays null here, whereas Unity's
			// serializer fills such a field with a new instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (v is Delegate d)
				return Delegate.Combine(d.GetInvocationList().Select(x => x.Target != null && map.TryGetValue(x.Target, out var target) ? Delegate.CreateDelegate(x.GetType(), target, x.Method) : x).ToArray());
			var type = v.GetType();
			if (type.IsValueType || v is string) return v;
			// An object reached twice yields one shared copy here, so fields that shared it still
			// share its copy, whereas Unity copies plain [Serializable] objects by value and gives
			// each field its own.
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var arr = Array.CreateInstance(type.GetElementType(), a.Length);
				map[v] = arr;
				for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
				return arr;
			}
			if (v is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				map[v] = copy;
				foreach (var item in list) copy.Add(Copy(item, map));
				return copy;
			}
			if (v is IDictionary dict && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				var copy = (IDictionary)Activator.CreateInstance(type);
				map[v] = copy;
				foreach (DictionaryEntry e in dict) copy[Copy(e.Key, map)] = Copy(e.Value, map);
				return copy;
			}
			if (!PlainSerializable(type)) return v;
			var obj = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			map[v] = obj;
			CopyFields(v, obj, map);
			return obj;
		}
	}
}
