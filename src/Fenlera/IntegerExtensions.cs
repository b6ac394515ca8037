using UnityEngine;

namespace Fenlera
{
    public static class IntegerExtensions
    {
        /// <summary>
        /// Zero and negatives get no suffix: -1 gives "-1".
        /// </summary>
        public static string ToOrdinalString(this int num)
        {
            // Start with a basic positive number check
            if (num <= 0)
                return num.ToString();

            // Check if it's in the teens, they always end with th
            switch (num % 100)
            {
                // 11, 12 and 13, and also 111 or 212, always take "th".
                case 11:
                case 12:
                case 13:
                    return num + "th";
            }

            // Check remainder
            switch (num % 10)
            {
                // 21 gives "21st", 102 gives "102nd", 23 gives "23rd".
                case 1:
                    return num + "st";
                case 2:
                    return num + "nd";
                case 3:
                    return num + "rd";
                default:
                    return num + "th";
            }
        }
    }
}
