/*
 * Compares two strings for natural sorting, walking each with its own index because digit runs of
 * different lengths advance them unevenly. Digit mismatches return exactly -1 or 1, while a
 * character mismatch returns the culture comparison's own result.
 */
using System;

namespace CyvaVan.Common.Comparers
{
    /// <summary>
    /// Natural ("logical") string order: runs of digits compare by their numeric value, the rest
    /// compares case-insensitively, so "Fan 2" sorts before "Fan 10".
    /// </summary>
    public static class StringLogicalComparer
    {
        public static int CompareStrings(string left, string right)
        {
            if (left == null || right == null)
            {
                // Null sorts before any string, and two nulls are equal.
                return left == null ? (right == null ? 0 : -1) : 1;
            }

            int i = 0, j = 0;
            while (i < left.Length && j < right.Length)
            {
                if (char.IsDigit(left[i]) && char.IsDigit(right[j]))
                {
                    int startLeft = i, startRight = j;
                    while (i < left.Length && char.IsDigit(left[i])) i++;
                    while (j < right.Length && char.IsDigit(right[j])) j++;
                    var numberLeft = left.Substring(startLeft, i - startLeft).TrimStart('0');
                    var numberRight = right.Substring(startRight, j - startRight).TrimStart('0');
                    // After leading zeros are stripped, the longer digit run is the larger number,
                    // so runs of any length compare without parsing. For example, "a07" and "a7"
                    // compare equal.
                    if (numberLeft.Length != numberRight.Length)
                    {
                        return numberLeft.Length < numberRight.Length ? -1 : 1;
                    }
                    var digits = string.CompareOrdinal(numberLeft, numberRight);
                    if (digits != 0)
                    {
                        return digits < 0 ? -1 : 1;
                    }
                    continue;
                }

                var chars = string.Compare(left[i].ToString(), right[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                if (chars != 0)
                {
                    return chars;
                }
                i++;
                j++;
            }

            // When one string runs out, the one with characters left is larger. For example, "Fan"
            // against "Fan 1" leaves 0 versus 2, giving a negative result.
            return (left.Length - i).CompareTo(right.Length - j);
        }
    }
}
