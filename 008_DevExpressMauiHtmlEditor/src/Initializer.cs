/*
 * Init has an empty body, so calling it runs no code.
 */
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;

namespace DevExpress.Maui.HtmlEditor {
    public static class Initializer {

        public static void Init() {
        }

    }
}
