/*
 * Reports whether a string is neither null nor empty, as an extension method.
 */
using System.Runtime.CompilerServices;

namespace Quarara
{
    public static class StringExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasValue(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
