/*
 * Declares a bindable check box view. Each property is backed by a BindableProperty created in the
 * static constructor, and the CLR properties only read and write those stores. IsChecked's change
 * callback is the only place CheckedChanged is raised, so a binding or style that sets IsChecked
 * fires the event just as code does.
 */
using System;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// A check box with a label. IsChecked is true, false or null (indeterminate); each change,
	/// tapped or set, raises CheckedChanged once.
	/// </summary>
	public class CheckEdit : View {
		public static readonly BindableProperty IsCheckedProperty;
		public static readonly BindableProperty LabelProperty;
		public static readonly BindableProperty LabelColorProperty;
		public static readonly BindableProperty LabelFontSizeProperty;
		public static readonly BindableProperty CheckBoxColorProperty;
		public static readonly BindableProperty CheckedCheckBoxColorProperty;

		static CheckEdit() {
			var registrar = new BPRegistrar<CheckEdit>();
			// IsChecked starts at false, not null. TwoWay lets the control push a new state back
			// into a bound source. The callback ignores the old and new values it receives.
			IsCheckedProperty = registrar.Create<bool?>(nameof(IsChecked), false, (x, _, _) => x.CheckedChanged?.Invoke(x, EventArgs.Empty), mode: BindingMode.TwoWay);
			LabelProperty = registrar.Create<string>(nameof(Label));
			LabelColorProperty = registrar.Create<Color>(nameof(LabelColor));
			// The 14d literal makes this a double property, which matches the cast in
			// LabelFontSize. An int default would make that unboxing throw.
			LabelFontSizeProperty = registrar.Create(nameof(LabelFontSize), 14d);
			CheckBoxColorProperty = registrar.Create<Color>(nameof(CheckBoxColor));
			CheckedCheckBoxColorProperty = registrar.Create<Color>(nameof(CheckedCheckBoxColor));
		}

		public bool? IsChecked {
			get { return (bool?)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}
		public string Label {
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}
		public Color LabelColor {
			get { return (Color)GetValue(LabelColorProperty); }
			set { SetValue(LabelColorProperty, value); }
		}
		public double LabelFontSize {
			get { return (double)GetValue(LabelFontSizeProperty); }
			set { SetValue(LabelFontSizeProperty, value); }
		}
		/// <summary>
		/// The box color while unchecked.
		/// </summary>
		public Color CheckBoxColor {
			get { return (Color)GetValue(CheckBoxColorProperty); }
			set { SetValue(CheckBoxColorProperty, value); }
		}
		/// <summary>
		/// The box color used while checked, the counterpart of CheckBoxColor.
		/// </summary>
		public Color CheckedCheckBoxColor {
			get { return (Color)GetValue(CheckedCheckBoxColorProperty); }
			set { SetValue(CheckedCheckBoxColorProperty, value); }
		}

		/// <summary>
		/// Sends only EventArgs.Empty, so handlers read IsChecked for the new state, which may be
		/// null.
		/// </summary>
		public event EventHandler CheckedChanged;
	}
}
