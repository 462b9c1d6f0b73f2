/*
 * Adapts a .NET callback to the native icon click listener. The callback either decides whether
 * the click is handled or just runs and reports it as unhandled.
 */
using System;
using global::Android.Views;
using DevExpress.Android.Editors;

namespace DevExpress.Maui.Editors.Internal {
    class IconClickedListener : OnClickHandledListener {
        Action action;
        Func<bool> handled;
        public IconClickedListener(Action action) {
            this.action = action;
        }
        public IconClickedListener(Func<bool> handled) {
            this.handled = handled;
        }
        /// <summary>
        /// The handled callback wins and its result is returned. Otherwise the action runs, if set,
        /// and false is returned.
        /// </summary>
        public override bool OnHandledClick(View v) {
            if(handled != null)
                return handled.Invoke();
            action?.Invoke();
            return false;
        }
    }
}
