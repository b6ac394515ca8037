using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Fenlera
{
	public class NotificationScheduler : Singleton<NotificationScheduler>
	{
		private const string notificationEnabledKey = "notificationEnabled";

		private static int doNotDisturbStartHours = 22;
		private static int doNotDisturbStartMinutes = 0;
		private static int doNotDisturbEndHours = 7;
		private static int doNotDisturbEndMinutes = 0;

		[DllImport("__Internal")]
		private static extern void _CancelAllLocalNotifications();

		private void Awake()
		{
			Debug.Log("App started, remove scheduled notifications");

            CancelAllLocalNotifications();
            RegisterForNotifications();
        }

        private void OnApplicationFocus(bool focus)
		{
			if (focus)
			{
                Debug.Log ("App resumed, remove scheduled notifications and update device token");

                CancelAllLocalNotifications();
            }
            else
            {
                Debug.Log ("App paused, schedule notifications");
                ScheduleNotifications ();
            }
		}

		private void OnApplicationQuit()
		{
			Debug.Log ("App quit, schedule notifications");

            ScheduleNotifications();
		}

        // Used to schedule custom notifications
		public virtual void ScheduleNotifications()
        {
        }

		public void UpdateDeviceToken()
        {
        }

        public void ScheduleLocalNotification(DateTime fireDate, string notificationTitle, string notificationBody)
        {
			TimeSpan doNotDisturbStart = new TimeSpan(doNotDisturbStartHours, doNotDisturbStartMinutes, 0);
			TimeSpan doNotDisturbEnd = new TimeSpan(doNotDisturbEndHours, doNotDisturbEndMinutes, 0);

			// If the notification time is colliding with doNotDisturb time then adjust the notification time so that it is fired after doNotDisturb
			if (TimeUtils.IsTimeBetweenTwoTimes(fireDate, doNotDisturbStart, doNotDisturbEnd))
			{
				if (fireDate.TimeOfDay > doNotDisturbStart)
				{
					// Sets the time to the next doNotDisturbEnd Time
					fireDate = fireDate.AddDays(1).Date + doNotDisturbEnd;
				}
				else
				{
					// Sets the time to the current doNotDisturbEnd time
					fireDate = fireDate.Date + doNotDisturbEnd;
				}
			}

			Debug.Log("Schedule notification " + fireDate.ToShortDateString() + " " + fireDate.ToShortTimeString() + "\n" + notificationBody);
            var timeUntilFireDate = fireDate - DateTime.Now;

#if UNITY_ANDROID

			using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (var activityLocalNotificationHandlerClass = new AndroidJavaClass("se.meldenix.wordbrain.notification.LocalNotificationHandler"))
				{
					activityLocalNotificationHandlerClass.CallStatic("scheduleNotification", currentActivity, (int)timeUntilFireDate.TotalSeconds, notificationTitle, notificationBody);
				}
			}
#endif



        }

        public void RegisterForNotifications()
		{
            SetHasEnabledNotifications();
        }

        /**
        * Make sure the user has been asked
        * for the notifications permission.
        * Fallback if the user has Notifications off.
        *
        * @return True if the user have enabled notifications.
        */
        public bool GetHasEnabledNotifications()
        {
            int hasNotifications = PlayerPrefs.GetInt(notificationEnabledKey, 0);

			bool hasEnabled = hasNotifications == 1;
			return hasEnabled;
		}

        /**
        * Set that the user has been asked
        * for the notifications permission.
        */
        private void SetHasEnabledNotifications()
        {
			PlayerPrefs.SetInt(notificationEnabledKey, 1);
			PlayerPrefs.Save();
        }

        private void CancelAllLocalNotifications()
        {
            //only allow canceling of notifications if they have enabled notifications
            if (!GetHasEnabledNotifications())
            {
                return;
            }

            // Cancels all notifications set in the notification center
            #if UNITY_IOS
            _CancelAllLocalNotifications ();
            #elif UNITY_ANDROID
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
                using (var activityLocalNotificationHandlerClass = new AndroidJavaClass("se.meldenix.wordbrain.notification.LocalNotificationHandler")) {
                    activityLocalNotificationHandlerClass.CallStatic("cancelAllNotifications", currentActivity);
                }
            }

            #endif
        }
		        
    }
}
