using System;

namespace Fenlera
{
    public static class TimeUtils
    {
        /// <summary>
        /// Compares the time of day only. A start later than the end is a window across midnight,
        /// e.g. 22:00 to 07:00. The two ends themselves lie outside the window.
        /// </summary>
        public static bool IsTimeBetweenTwoTimes(DateTime time, TimeSpan start, TimeSpan end)
        {
            TimeSpan timeOfDay = time.TimeOfDay;
            if (start <= end)
            {
                return timeOfDay > start && timeOfDay < end;
            }
            return timeOfDay > start || timeOfDay < end;
        }
    }
}
