using UnityEngine;
using System.Collections.Generic;

namespace Fenlera
{
	public static class DevicePerformanceHelper
	{
		private static readonly List<string> highPerformanceGPUList = new List<string>
		{
			//Graphics Cards and Iphone 4 and previous Ipads and Ipods
			"Adreno 22",
			"Adreno 3",
			"Adreno 4",

			"Mali 3",
			"Mali 4",
			"Mali-T",

			"PowerVR SGX 554",

			//Iphone 3GS
			"PowerVR SGX 544",

			//Ipod Touch 5
			"PowerVR SGX 545",

			//Iphone 5 and Iphone 4S
			"PowerVR G",

			//Nets 7 inch Tablet 2012
			"Adreno 5",



			//Old NVIDIA tablets like Tegra 3
			"Tegra 3",

			//Old NVIDIA tablets like Tegra 4
			"Tegra 4",

			//Galaxy Note 10.1, 8.0 Nexus 9, Shield Tablet
			"Tegra K1",

			//Android devices using Tegra X1 GPU
			"Tegra X"
		};

		/// <summary>
		/// Checks if device is high performance device and returns true or false depending on the device.
		/// </summary>
		/// <returns><c>true</c>, if high performance device was ised, <c>false</c> otherwise.</returns>
		public static bool IsHighPerformanceDevice()
		{
			bool isHighPerformance = false;

			// The reported name is lowercased and each entry is lowercased before comparing, so
			// the match ignores case.
			var gpu = SystemInfo.graphicsDeviceName.ToLower();

			Debug.Log("GPU: "+gpu);

			//See if the device's GPU matches or begins with any GPU in the high performance list.
			foreach (var highPerformanceGPU in highPerformanceGPUList)
			{
				// Entries are prefixes of the reported name, e.g. "Mali-T" matches "mali-t760".
				// Empty entries are skipped because every string starts with an empty string,
				// which would mark every device as high performance. The loop does not stop at the
				// first match.
				if (highPerformanceGPU.Length>0 && gpu.StartsWith(highPerformanceGPU.ToLower()))
				{
					isHighPerformance = true;
				}
			}

			return isHighPerformance;

		}

	}
}
