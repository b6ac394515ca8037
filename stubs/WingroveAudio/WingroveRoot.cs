// Stand-in for the WingroveAudio sound event system: posted audio events are printed.
using UnityEngine;

namespace WingroveAudio
{
	public class WingroveRoot : MonoBehaviour
	{
		static WingroveRoot s_instance;

		public static WingroveRoot Instance
		{
			get
			{
				if (s_instance == null) s_instance = FindObjectOfType<WingroveRoot>();
				if (s_instance == null)
				{
					GameObject go = new GameObject("WingroveRoot");
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<WingroveRoot>();
				}
				return s_instance;
			}
		}

		public void PostEvent(string eventName)
		{
			Debug.Log("[Audio] " + eventName);
		}
	}
}
