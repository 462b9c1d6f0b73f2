namespace DevExpress.Maui.Editors {
	/// <summary>
	/// What a text editor does with text longer than MaxCharacterCount: None keeps it all,
	/// LimitInput cuts it to the limit.
	/// </summary>
	public enum OverflowMode { None, LimitInput }

	/// <summary>
	/// The kind of data a field holds, offered to the system's autofill.
	/// </summary>
	public enum AutofillContentType { None, Name, AddressCountry }

	/// <summary>
	/// Where a combo box shows its items: under the box, in a bottom sheet or in a dialog.
	/// </summary>
	public enum DropDownShowMode { DropDown, BottomSheet, Dialog }

	/// <summary>
	/// The calendar's view: the days of a month, the months of a year or the years of a decade.
	/// </summary>
	public enum DXCalendarViewType { Day, Month, Year }

	public enum EditorStringId {
		DateEdit_Picker_OK,
		DateEdit_Picker_CANCEL,
		DateEdit_Picker_CLEAR
	}
}
