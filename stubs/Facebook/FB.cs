// Stand-in for the Facebook SDK for Unity (Facebook.Unity): prints each call and initialises at once.
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public static class FB
	{
		public static void Init(InitDelegate onInitComplete)
		{
			Debug.Log("[Facebook] Init");
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("[Facebook] ActivateApp");
		}
	}
}
