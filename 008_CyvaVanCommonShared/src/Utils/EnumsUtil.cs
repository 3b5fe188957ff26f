/*
 * Extension helpers for converting between enums and ints and for walking every value of an enum
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.Common.Shared.Utils
{
    public static class EnumsUtil
    {
        public static int GetIntCode(this IConvertible value)
        {
            // Convert.ChangeType throws OverflowException when the value lies outside the int
            // range.
            return (int)Convert.ChangeType(value, typeof(int));           
        }

        public static T ConverToEnum<T>(this int value) where T: struct, IConvertible
        {
            // Enum.ToObject accepts ints that match no named member.
            return (T)Enum.ToObject(typeof(T), value);
        }

        public static IEnumerable<T> GetAllValuesEnum<T>()
        {
            foreach (T val in Enum.GetValues(typeof(T)))
            {
                yield return val;
            }
        }

        public static void ForEachEnumValue<T>(Action<T> action)
        {
            foreach (var val in GetAllValuesEnum<T>())
            {
                action.Invoke(val);
            }
        }

        public static T GetMaxValue<T>(this T value)
            where T:IConvertible, IFormattable, IComparable
        {
            // The value argument only supplies T; the result is the largest defined member by its
            // IComparable order.
            return Enum
                .GetValues(typeof(T))
                .Cast<T>()
                .Max();
        }
    }
}
