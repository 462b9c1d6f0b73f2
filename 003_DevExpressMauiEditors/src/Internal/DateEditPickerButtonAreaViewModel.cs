using System.Windows.Input;

namespace DevExpress.Maui.Editors.Internal {
	/// <summary>
	/// The binding context of a DateEdit's PickerButtonAreaTemplate: the picker dialog's OK,
	/// Cancel and Clear commands and the editor the dialog belongs to.
	/// </summary>
	public class DateEditPickerButtonAreaViewModel {
		public DateEditPickerButtonAreaViewModel(ICommand okCommand, ICommand cancelCommand, ICommand clearCommand, DateEdit dateEdit) {
			OkCommand = okCommand;
			CancelCommand = cancelCommand;
			ClearCommand = clearCommand;
			DateEdit = dateEdit;
		}
		public ICommand OkCommand { get; }
		public ICommand CancelCommand { get; }
		public ICommand ClearCommand { get; }
		public DateEdit DateEdit { get; }
	}
}
