/*
 * Supplies display text for an AutoCompleteTokenEdit from the display member of its first selected
 * item, passing null when the selection is null or empty.
 */
using Microsoft.Maui;

namespace DevExpress.Maui.Editors.Internal {
	class AutoCompleteTokenEditDataProvider : AutocompleteEditBaseDataProvider {
		public AutoCompleteTokenEditDataProvider(AutoCompleteTokenEdit itemsEdit) : base(itemsEdit) { }
		AutoCompleteTokenEdit AutoCompleteTokenEdit { get { return (AutoCompleteTokenEdit)Edit; } }
		public override string RequestDisplayText() {
			object item = AutoCompleteTokenEdit.SelectedItems == null || AutoCompleteTokenEdit.SelectedItems.Count == 0 ? null : AutoCompleteTokenEdit.SelectedItems[0];
			return GetDisplayMemberValue(item);
		}
	}
}
