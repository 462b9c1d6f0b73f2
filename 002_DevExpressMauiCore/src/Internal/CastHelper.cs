using System;
using System.Collections.Generic;

namespace DevExpress.Maui.Core.Internal {
    public static class CastHelper {
        /// <summary>
        /// A missing key gives default(TValue) instead of throwing, so a navigation query without
        /// the key reads as null.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) {
            return dictionary.TryGetValue(key, out TValue value) ? value : default;
        }
    }

    public static class EnumerableExtensions {
        /// <summary>
        /// Position of the first item the predicate accepts, or -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
            int index = 0;
            foreach(T item in source) {
                if(predicate(item)) return index;
                index++;
            }
            return -1;
        }
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
            foreach(T item in source)
                action(item);
        }
    }
}
