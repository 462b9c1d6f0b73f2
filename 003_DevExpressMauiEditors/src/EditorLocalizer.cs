using DevExpress.Maui.Core;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// The default English captions of the editors, keyed by EditorStringId.
	/// </summary>
	public class EditorLocalizer : ViewLocalizerBase<EditorStringId> {
		static EditorLocalizer() {
			AddString(EditorStringId.DateEdit_Picker_OK, "OK");
			AddString(EditorStringId.DateEdit_Picker_CANCEL, "CANCEL");
			AddString(EditorStringId.DateEdit_Picker_CLEAR, "CLEAR");
		}
		/// <summary>
		/// A key with no caption gives an empty string.
		/// </summary>
		public static string GetString(EditorStringId key) {
			string result;
			if(TryGetString(key, out result))
				return result;
			return string.Empty;
		}
	}
}
