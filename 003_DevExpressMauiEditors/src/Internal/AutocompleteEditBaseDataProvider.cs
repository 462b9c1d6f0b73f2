namespace DevExpress.Maui.Editors.Internal {
	/// <summary>
	/// Gives the text an autocomplete editor shows: each derived provider picks the item, and
	/// GetDisplayMemberValue turns it into text.
	/// </summary>
	abstract class AutocompleteEditBaseDataProvider {
		protected AutocompleteEditBaseDataProvider(AutoCompleteEditBase edit) {
			Edit = edit;
		}
		public AutoCompleteEditBase Edit { get; }
		public string GetDisplayMemberValue(object item) {
			return Edit.GetDisplayText(item);
		}
		public abstract string RequestDisplayText();
	}
}
