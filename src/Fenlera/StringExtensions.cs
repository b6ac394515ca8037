/*
 * Extension form of string.IsNullOrEmpty, usable on a null string reference.
 */
namespace Fenlera
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }
    }
}
