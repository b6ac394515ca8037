/*
 * Static helpers for matching server errors and reading the time in milliseconds since 1970.
 */
namespace TorroVel
{
    public class Utils
    {
        public Utils() {}
        
        public static bool IsServerError(Error error, string errorMessage)
        {
            // Matches only a ServerError whose ServerMessage equals the text exactly; other errors
            // and null return false.
            return error != null && error is ServerError && ((ServerError)error).ServerMessage.Equals(errorMessage);
        }

        public static long GetLocalEpochTimestamp() {
            // Counts from local midnight of 1970, so the result differs from GetEpochTimestamp by
            // the local UTC offset.
            System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Local);
            return (long)(System.DateTime.Now - epochStart).TotalMilliseconds;
        }

        public static long GetEpochTimestamp()
        {
            System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return (long)(System.DateTime.UtcNow - epochStart).TotalMilliseconds;
        }
    }
}
