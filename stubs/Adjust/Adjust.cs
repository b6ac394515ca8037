// Stand-in for the Adjust attribution SDK (com.adjust.sdk): prints each call it receives.
using UnityEngine;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }

	public class AdjustConfig
	{
		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		public string appToken;
		public AdjustEnvironment environment;
	}

	public class AdjustEvent
	{
		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

		public string eventToken;
	}

	public static class Adjust
	{
		/// <summary>
		/// Only logs in this stub, while the Adjust SDK starts tracking and sends sessions to
		/// Adjust's servers.
		/// </summary>
		public static void start(AdjustConfig config)
		{
			Debug.Log("[Adjust] start " + config.appToken + " " + config.environment);
		}

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.Log("[Adjust] trackEvent " + adjustEvent.eventToken);
		}
	}
}
