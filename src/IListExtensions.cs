using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Quarara
{
    /// <summary>
    /// IList 기반 확장 메서드 모음
    /// </summary>
    public static class IListExtensions
    {
        /// <summary>
        /// IList의 원소 갯수를 반환, list가 null인 경우 0을 반환
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int SafeCount<T>(this IList<T> list)
        {
            // A null list and an empty list both give 0, so no exception is thrown.
            return list?.Count ?? 0;
        }
    }
}
