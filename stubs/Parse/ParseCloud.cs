// Stand-in for the Parse SDK's cloud functions: answered from ParseCloud.json in the player's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse
{
	/// <summary>
	/// Holds only a message and a cause; the SDK's ParseException also carries an error code, which
	/// this one lacks.
	/// </summary>
	public class ParseException : Exception
	{
		public ParseException(string message, Exception cause = null) : base(message, cause) { }
	}

	public static class ParseCloud
	{
		// The catalogue is a JSON object: function name -> answer, in Parse's REST encoding
		// ({"__type":"Object","className":..} objects, {"__type":"Date","iso":..} dates).
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			string args = parameters == null ? "{}" : JsonConvert.SerializeObject(parameters);
			string path = Path.Combine(Application.persistentDataPath, "ParseCloud.json");
			try
			{
				if (!File.Exists(path))
					throw new ParseException("Cannot reach the server: no " + path);
				JObject catalogue;
				using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
					catalogue = JObject.Load(reader);
				JToken answer;
				if (!catalogue.TryGetValue(name, out answer))
					throw new ParseException("Invalid function: \"" + name + "\"");
				T result = ParseObject.ConvertValue<T>(Decode(answer));
				Debug.Log("[Parse] CallFunctionAsync " + name + " " + args + " -> " + (answer is JArray ? ((JArray)answer).Count + " items" : answer.ToString(Formatting.None)));
				// The task is already complete when it is returned, whereas the SDK's task
				// completes only after the server answers.
				return Task.FromResult(result);
			}
			catch (Exception e)
			{
				ParseException pe = e as ParseException ?? new ParseException(e.Message, e);
				Debug.Log("[Parse] CallFunctionAsync " + name + " " + args + " failed: " + pe.Message);
				return Task.FromException<T>(pe);
			}
		}

		static object Decode(JToken t)
		{
			switch (t.Type)
			{
				case JTokenType.Array:
					return t.Select(Decode).ToList();
				case JTokenType.Object:
					JObject o = (JObject)t;
					string type = (string)o["__type"];
					if (type == "Date") return DateTime.Parse((string)o["iso"], null, System.Globalization.DateTimeStyles.RoundtripKind);
					if (type == "Object")
					{
						ParseObject po = ParseObject.Create((string)o["className"]);
						foreach (JProperty p in o.Properties())
						{
							if (p.Name != "__type" && p.Name != "className") po[p.Name] = Decode(p.Value);
						}
						return po;
					}
					return o.Properties().ToDictionary(p => p.Name, p => Decode(p.Value));
				default:
					return ((JValue)t).Value;
			}
		}
	}
}
