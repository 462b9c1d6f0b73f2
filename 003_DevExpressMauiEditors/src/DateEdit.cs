using System;
using System.Globalization;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// A date editor. Date is null while no date is picked; the box shows the date in
	/// DisplayFormat (the short date pattern by default).
	/// </summary>
	public class DateEdit : EditBase {
		public static readonly BindableProperty DateProperty;
		public static readonly BindableProperty DisplayFormatProperty;
		public static readonly BindableProperty PickerButtonAreaTemplateProperty;

		static DateEdit() {
			var registrar = new BPRegistrar<DateEdit>();
			DateProperty = registrar.Create<DateTime?>(nameof(Date), null, (x, _, _) => x.UpdateDisplayText(), mode: BindingMode.TwoWay);
			DisplayFormatProperty = registrar.Create(nameof(DisplayFormat), "d", (x, _, _) => x.UpdateDisplayText());
			PickerButtonAreaTemplateProperty = registrar.Create<DataTemplate>(nameof(PickerButtonAreaTemplate));
		}

		public DateTime? Date {
			get { return (DateTime?)GetValue(DateProperty); }
			set { SetValue(DateProperty, value); }
		}
		public string DisplayFormat {
			get { return (string)GetValue(DisplayFormatProperty); }
			set { SetValue(DisplayFormatProperty, value); }
		}
		/// <summary>
		/// Replaces the OK, Cancel and Clear buttons of the picker dialog.
		/// </summary>
		public DataTemplate PickerButtonAreaTemplate {
			get { return (DataTemplate)GetValue(PickerButtonAreaTemplateProperty); }
			set { SetValue(PickerButtonAreaTemplateProperty, value); }
		}

		internal override bool HasValueToClear { get { return Date != null; } }
		internal override void ClearEditValue() {
			Date = null;
		}

		void UpdateDisplayText() {
			DisplayText = Date?.ToString(DisplayFormat, CultureInfo.CurrentCulture) ?? string.Empty;
		}
	}
}
