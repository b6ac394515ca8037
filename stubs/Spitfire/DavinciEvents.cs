// Stand-in for the Spitfire analytics SDK (DavinciEvents): prints each custom event it receives.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spitfire
{
	public static class DavinciEvents
	{
		public static void LogCustomEvent(string eventName, IDictionary<string, object> parameters)
		{
			string p = parameters == null ? "" : string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value));
			Debug.Log("[Spitfire] LogCustomEvent " + eventName + " {" + p + "}");
		}
	}
}
