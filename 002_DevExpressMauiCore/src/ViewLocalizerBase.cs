using System;
using System.Collections.Generic;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// One string table per id type, shared by the whole process; a derived localizer fills it
    /// from its static constructor.
    /// </summary>
    public abstract class ViewLocalizerBase<TStringId> where TStringId : struct, Enum {
        static readonly Dictionary<TStringId, string> strings = new Dictionary<TStringId, string>();

        /// <summary>
        /// A later call for the same id replaces the earlier string.
        /// </summary>
        protected static void AddString(TStringId id, string value) {
            strings[id] = value;
        }
        protected static bool TryGetString(TStringId id, out string value) {
            return strings.TryGetValue(id, out value);
        }
    }
}
