using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;
using DevExpress.Maui.HtmlEditor.NativeControl;

namespace DevExpress.Maui.HtmlEditor {
    public static class Initializer {

        /// <summary>
        /// Currently does nothing; calling it has no effect beyond loading this class.
        /// </summary>
        public static void Init() {
        }

    }
}
