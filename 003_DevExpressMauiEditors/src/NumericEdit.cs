using System;
using System.Globalization;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Internal;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// A number editor over NumericEditManager: Value is kept inside [MinValue, MaxValue], and
	/// every change of Value, set or typed, raises ValueChanged once with the value that was
	/// kept. Null is a value too: a cleared editor holds null.
	/// </summary>
	public class NumericEdit : EditBase {
		public static readonly BindableProperty ValueProperty;
		public static readonly BindableProperty MinValueProperty;
		public static readonly BindableProperty MaxValueProperty;
		public static readonly BindableProperty DisplayFormatProperty;
		public static readonly BindableProperty MaxDecimalDigitCountProperty;
		public static readonly BindableProperty SelectValueOnFocusProperty;

		static NumericEdit() {
			var registrar = new BPRegistrar<NumericEdit>();
			ValueProperty = registrar.Create<decimal?>(nameof(Value), null, (x, _, _) => x.OnValueChanged(), mode: BindingMode.TwoWay);
			MinValueProperty = registrar.Create(nameof(MinValue), decimal.MinValue, (x, _, nv) => x.OnLimitChanged(() => x.Manager.MinValue = nv));
			MaxValueProperty = registrar.Create(nameof(MaxValue), decimal.MaxValue, (x, _, nv) => x.OnLimitChanged(() => x.Manager.MaxValue = nv));
			DisplayFormatProperty = registrar.Create<string>(nameof(DisplayFormat), null, (x, _, _) => x.UpdateDisplayText());
			MaxDecimalDigitCountProperty = registrar.Create(nameof(MaxDecimalDigitCount), -1);
			SelectValueOnFocusProperty = registrar.Create(nameof(SelectValueOnFocus), false);
		}

		public NumericEdit() {
			Manager = new NumericEditManager { AllowNullValue = true, AllowValidate = true };
			Manager.Value = Value;
			UpdateDisplayText();
		}

		internal NumericEditManager Manager { get; }

		public decimal? Value {
			get { return (decimal?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
		public decimal MinValue {
			get { return (decimal)GetValue(MinValueProperty); }
			set { SetValue(MinValueProperty, value); }
		}
		public decimal MaxValue {
			get { return (decimal)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}
		/// <summary>
		/// A .NET numeric format such as "n2", used for the shown text. Without it the text is
		/// the manager's plain form of the value.
		/// </summary>
		public string DisplayFormat {
			get { return (string)GetValue(DisplayFormatProperty); }
			set { SetValue(DisplayFormatProperty, value); }
		}
		/// <summary>
		/// A negative count sets no limit.
		/// </summary>
		public int MaxDecimalDigitCount {
			get { return (int)GetValue(MaxDecimalDigitCountProperty); }
			set { SetValue(MaxDecimalDigitCountProperty, value); }
		}
		public bool SelectValueOnFocus {
			get { return (bool)GetValue(SelectValueOnFocusProperty); }
			set { SetValue(SelectValueOnFocusProperty, value); }
		}

		public event EventHandler ValueChanged;

		internal override bool HasValueToClear { get { return Value != null; } }
		internal override void ClearEditValue() {
			Manager.ClearText();
			Value = Manager.Value;
		}

		/// <summary>
		/// The value goes through the manager, which clamps it. A clamped value is written back,
		/// and the nested change raises ValueChanged, so a value of 30 with MaxValue 24 raises it
		/// once, with 24.
		/// </summary>
		void OnValueChanged() {
			Manager.Value = Value;
			if(Value != Manager.Value) {
				Value = Manager.Value;
				return;
			}
			UpdateDisplayText();
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// A new limit re-clamps the value inside the manager; a value that moved is written back.
		/// </summary>
		void OnLimitChanged(Action setLimit) {
			setLimit();
			if(Value != Manager.Value)
				Value = Manager.Value;
		}
		void UpdateDisplayText() {
			if(Value == null)
				DisplayText = string.Empty;
			else
				DisplayText = string.IsNullOrEmpty(DisplayFormat) ? Manager.Text : Value.Value.ToString(DisplayFormat, CultureInfo.CurrentCulture);
		}
	}
}
