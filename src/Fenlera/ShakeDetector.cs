using UnityEngine;
using Fenlera;
using System;

namespace Fenlera
{
	/// <summary>
	/// A component that detects if the device shakes. Only supports mobile at the moment.
	/// </summary>
	public class ShakeDetector : Singleton<ShakeDetector>
	{
		private Action OnShake;

		[TooltipAttribute("Minumum level of device 'shake' required to trigger callback")]
		[SerializeField] private float accelerometerShakeThreshold = 3.2f;

		public void StartPollingForShake(Action shakeCallback, float? threshold = null)
        {
			OnShake = shakeCallback;

			if(threshold != null)
            {
				accelerometerShakeThreshold = (float)threshold;
            }

			PollShake();
		}

		private void PollShake()
		{
			InvokeRepeating(DetectShake, 2.0f, 0.1f);
		}

		private void DetectShake()
		{
#if UNITY_EDITOR
			
			if (Input.GetKey(KeyCode.S))
			{
				if (OnShake != null)
				{
					OnShake();
				}

				CancelInvoke(DetectShake);
				PollShake();
				return;
			}
#endif

			Vector3 acc = Input.acceleration;

			var accX = acc.x;
			var accY = acc.y;
			var accZ = acc.z;

			var magnitude = Mathf.Sqrt(accX * accX + accY * accY + accZ * accZ);

			if (magnitude >= accelerometerShakeThreshold)
			{
				if (OnShake != null)
				{
					OnShake();
				}

				CancelInvoke(DetectShake);
				PollShake();
			}
		}

	}
}
