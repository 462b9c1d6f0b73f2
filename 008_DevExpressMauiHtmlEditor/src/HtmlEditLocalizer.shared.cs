/*
 * Holds the default English text for the HTML editor's dialogs: inserting an image, choosing a
 * font family, inserting a hyperlink, text formatting and inserting a table. Each text is
 * registered once under its HtmlEditStringId key, and GetString reads it back by key.
 */
using DevExpress.Maui.Core;

namespace DevExpress.Maui.HtmlEditor {
    public class HtmlEditLocalizer : ViewLocalizerBase<HtmlEditStringId> {
        /// <summary>
        /// The static constructor runs once, before the class is first used, so every default text
        /// is registered before any GetString call can read it.
        /// </summary>
        static HtmlEditLocalizer() {
            AddString(HtmlEditStringId.InsertImage_Title, "Insert Image");
            AddString(HtmlEditStringId.InsertImage_TakePhoto, "From camera");
            AddString(HtmlEditStringId.InsertImage_UploadFromLibrary, "From photos");

            AddString(HtmlEditStringId.SelectFontFamily, "Select font family"); 
            AddString(HtmlEditStringId.InsertHyperlink_Title, "Insert hyperlink");
            AddString(HtmlEditStringId.InsertHyperlink_LinkName, "Link name");
            AddString(HtmlEditStringId.InsertHyperlink_LinkAddress, "Link address");

            AddString(HtmlEditStringId.TextSettings_Title, "Formatting");
            AddString(HtmlEditStringId.TextSettings_FontSize, "Font size");
            AddString(HtmlEditStringId.TextSettings_FontColor, "Font color");
            AddString(HtmlEditStringId.TextSettings_BackgroundColor, "Background color");

            AddString(HtmlEditStringId.InsertTable_Title, "Insert table");
            AddString(HtmlEditStringId.InsertTable_ApplyButton, "Apply");
            AddString(HtmlEditStringId.InsertTable_Columns, "Columns");
            AddString(HtmlEditStringId.InsertTable_Rows, "Rows");
        }
        public static string GetString(HtmlEditStringId key) {
            string result;
            if(TryGetString(key, out result)) return result;
            // A key with no registered text gives an empty string, so callers never get null.
            return string.Empty;
        }
    }
}
