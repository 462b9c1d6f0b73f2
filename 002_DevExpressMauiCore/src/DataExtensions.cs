using System;
using System.Collections.Generic;
using DevExpress.Maui.Core.Internal;

namespace DevExpress.Data.Extensions {
    public static class EnumerableExtensions {
        /// <summary>
        /// The List.FindIndex rule for any sequence, such as an ObservableCollection: the position
        /// of the first match, or -1.
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
            return source.IndexOf(predicate);
        }
    }
}
