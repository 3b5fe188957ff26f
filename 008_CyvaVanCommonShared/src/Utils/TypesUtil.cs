/*
 * Type extension: true when tp equals other or derives from it. Implemented interfaces don't
 * count.
 */
using System;

namespace CyvaVan.Common.Shared.Utils
{
    public static class TypesUtil
    {
        public static bool IsSameOrDerived(this Type tp, Type other)
        {
            return tp.Equals(other) || tp.IsSubclassOf(other);
        }
    }
}
