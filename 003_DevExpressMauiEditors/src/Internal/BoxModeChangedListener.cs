/*
 * Receives native box-margin changes in pixels and writes them to the editor's BoxMargin in
 * device-independent units. Weak references keep the listener from holding the editor or context
 * alive. If either has been collected, the change is ignored.
 */
using System;
using DevExpress.Android.Editors.Layout;

namespace DevExpress.Maui.Editors.Internal {
    class BoxModeChangedListener : OnBoxMarginChangedListener {
        System.WeakReference<EditBase> weakEditor;
        System.WeakReference<global::Android.Content.Context> weakContext;
        public BoxModeChangedListener(System.WeakReference<EditBase> editor, System.WeakReference<global::Android.Content.Context> context) {
            weakEditor = editor;
            weakContext = context;
        }
        public override void OnChange(global::Android.Graphics.Rect margin) {
            if (!weakEditor.TryGetTarget(out var editor))
                return;
            if (!weakContext.TryGetTarget(out var context))
                return;
            float factor = context.Resources.DisplayMetrics.Density;
            // Each side is divided by screen density and 0.5 is added. Example: density 2.0 and
            // Left 31 px give 15.5 + 0.5 = 16.
            editor.BoxMargin = new Microsoft.Maui.Thickness((margin.Left / factor) + 0.5f, (margin.Top / factor) + 0.5f, (margin.Right / factor) + 0.5f, (margin.Bottom / factor) + 0.5f);
        }
    }
}
