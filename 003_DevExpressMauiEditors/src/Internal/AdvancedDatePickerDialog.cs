/*
 * Specializes the picker dialog to host a newly created DXCalendar as its picker.
 */
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors.Internal {
	public class AdvancedDatePickerDialog : AdvancedPickerDialog<DXCalendar> {
		public AdvancedDatePickerDialog() : base(new DXCalendar()) { }
	}
}
