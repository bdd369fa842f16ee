using System;

namespace SimpleUI
{
    /// <summary>
    /// Enum extensions
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Next Enum
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <returns>T</returns>
        public static T Next<T>(this T src) where T : struct
        {
            // Order follows Enum.GetValues, sorted by underlying value. The last value wraps to
            // the first.
            var Arr = (T[])Enum.GetValues(src.GetType());
            // A value not in the enum gives index -1, so Next returns the first value.
            var j = Array.IndexOf<T>(Arr, src) + 1;
            return (Arr.Length == j) ? Arr[0] : Arr[j];
        }

        /// <summary>
        /// Previous Enum
        /// </summary>
        public static T Previous<T>(this T src) where T : struct
        {
            var Arr = (T[])Enum.GetValues(src.GetType());
            var j = Array.IndexOf<T>(Arr, src) - 1;
            // At the first value, or for an undefined value (j is -2), this wraps to the last
            // value.
            return (0 > j) ? Arr[Arr.Length - 1] : Arr[j];
        }
    }
}
