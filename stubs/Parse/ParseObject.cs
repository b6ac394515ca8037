// Stand-in for the Parse SDK's ParseObject: a server object with fields by name and registered subclasses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;

namespace Parse
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ParseClassNameAttribute : Attribute
	{
		public ParseClassNameAttribute(string className) { ClassName = className; }
		public string ClassName { get; private set; }
	}

	public class ParseObject
	{
		static readonly Dictionary<string, Type> s_subclasses = new Dictionary<string, Type>();
		readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

		public ParseObject()
		{
			ParseClassNameAttribute a = GetType().GetCustomAttribute<ParseClassNameAttribute>();
			ClassName = a != null ? a.ClassName : GetType().Name;
		}

		/// <summary>
		/// Accepts any class name, even one registered to a subclass, and always builds a plain
		/// ParseObject; the SDK's constructor throws an ArgumentException for such a name and
		/// points to ParseObject.Create.
		/// </summary>
		public ParseObject(string className) { ClassName = className; }

		[JsonIgnore] public string ClassName { get; private set; }

		public object this[string key]
		{
			get { return m_fields[key]; }
			set { m_fields[key] = value; }
		}

		public bool ContainsKey(string key) { return m_fields.ContainsKey(key); }

		public static void RegisterSubclass<T>() where T : ParseObject, new()
		{
			s_subclasses[new T().ClassName] = typeof(T);
		}

		internal static ParseObject Create(string className)
		{
			Type t;
			return s_subclasses.TryGetValue(className, out t) ? (ParseObject)Activator.CreateInstance(t) : new ParseObject(className);
		}

		internal static T ConvertValue<T>(object v)
		{
			return (T)ConvertTo(v, typeof(T));
		}

		static object ConvertTo(object v, Type t)
		{
			if (v == null || t.IsInstanceOfType(v)) return v;
			if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
				return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			if (v is IList && t.IsGenericType && t.GetGenericArguments().Length == 1)
			{
				Type e = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
				if (!t.IsAssignableFrom(list.GetType())) throw new InvalidCastException("Cannot convert a list to " + t);
				foreach (object o in (IList)v) list.Add(ConvertTo(o, e));
				return list;
			}
			throw new InvalidCastException("Cannot convert " + v.GetType() + " to " + t);
		}
	}
}
