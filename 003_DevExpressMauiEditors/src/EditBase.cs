using System;
using System.Windows.Input;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// The box all editors share: a label, the text of the edited value (DisplayText), the end and
	/// clear icons, and one bottom line (BottomText) that shows ErrorText while HasError is set and
	/// HelpText otherwise. The editor is one element; its value is read and written through its
	/// properties, and a change made there raises the same events as a user's input.
	/// </summary>
	public abstract class EditBase : View, IEditController {
		public static readonly BindableProperty LabelTextProperty;
		public static readonly BindableProperty LabelFontSizeProperty;
		public static readonly BindableProperty IsLabelFloatingProperty;
		public static readonly BindableProperty FocusedLabelColorProperty;
		public static readonly BindableProperty PlaceholderTextProperty;
		public static readonly BindableProperty HelpTextProperty;
		public static readonly BindableProperty HelpTextColorProperty;
		public static readonly BindableProperty ErrorTextProperty;
		public static readonly BindableProperty HasErrorProperty;
		public static readonly BindableProperty IsErrorIconVisibleProperty;
		public static readonly BindableProperty ReserveBottomTextLineProperty;
		public static readonly BindableProperty BottomTextFontSizeProperty;
		public static readonly BindableProperty EndIconProperty;
		public static readonly BindableProperty EndIconColorProperty;
		public static readonly BindableProperty IsEndIconVisibleProperty;
		public static readonly BindableProperty EndIconCommandProperty;
		public static readonly BindableProperty ClearIconVisibilityProperty;
		public static readonly BindableProperty ClearIconColorProperty;
		public static readonly BindableProperty IconVerticalAlignmentProperty;
		public static readonly BindableProperty ReturnTypeProperty;
		public static readonly BindableProperty IsReadOnlyProperty;
		public static readonly BindableProperty TextFontSizeProperty;
		public static readonly BindableProperty TextHorizontalAlignmentProperty;
		public static readonly BindableProperty TextVerticalAlignmentProperty;
		public static readonly BindableProperty DisabledTextColorProperty;
		public static readonly BindableProperty BoxPaddingProperty;
		public static readonly BindableProperty BorderColorProperty;
		public static readonly BindableProperty BorderThicknessProperty;
		public static readonly BindableProperty FocusedBorderColorProperty;
		public static readonly BindableProperty CornerRadiusProperty;
		static readonly BindablePropertyKey DisplayTextPropertyKey;
		public static readonly BindableProperty DisplayTextProperty;
		static readonly BindablePropertyKey BottomTextPropertyKey;
		public static readonly BindableProperty BottomTextProperty;

		static EditBase() {
			var registrar = new BPRegistrar<EditBase>();
			LabelTextProperty = registrar.Create<string>(nameof(LabelText));
			LabelFontSizeProperty = registrar.Create(nameof(LabelFontSize), 12d);
			IsLabelFloatingProperty = registrar.Create(nameof(IsLabelFloating), true);
			FocusedLabelColorProperty = registrar.Create<Color>(nameof(FocusedLabelColor));
			PlaceholderTextProperty = registrar.Create<string>(nameof(PlaceholderText));
			HelpTextProperty = registrar.Create<string>(nameof(HelpText), changed: (x, _, _) => x.UpdateBottomText());
			HelpTextColorProperty = registrar.Create<Color>(nameof(HelpTextColor));
			ErrorTextProperty = registrar.Create<string>(nameof(ErrorText), changed: (x, _, _) => x.UpdateBottomText());
			HasErrorProperty = registrar.Create(nameof(HasError), false, (x, _, _) => x.UpdateBottomText());
			IsErrorIconVisibleProperty = registrar.Create(nameof(IsErrorIconVisible), false);
			ReserveBottomTextLineProperty = registrar.Create(nameof(ReserveBottomTextLine), false);
			BottomTextFontSizeProperty = registrar.Create(nameof(BottomTextFontSize), 12d);
			EndIconProperty = registrar.Create<ImageSource>(nameof(EndIcon));
			EndIconColorProperty = registrar.Create<Color>(nameof(EndIconColor));
			IsEndIconVisibleProperty = registrar.Create(nameof(IsEndIconVisible), true);
			EndIconCommandProperty = registrar.Create<ICommand>(nameof(EndIconCommand));
			ClearIconVisibilityProperty = registrar.Create(nameof(ClearIconVisibility), IconVisibility.Auto);
			ClearIconColorProperty = registrar.Create<Color>(nameof(ClearIconColor));
			IconVerticalAlignmentProperty = registrar.Create(nameof(IconVerticalAlignment), LayoutAlignment.Center);
			ReturnTypeProperty = registrar.Create(nameof(ReturnType), ReturnType.Default);
			IsReadOnlyProperty = registrar.Create(nameof(IsReadOnly), false);
			TextFontSizeProperty = registrar.Create(nameof(TextFontSize), 16d);
			TextHorizontalAlignmentProperty = registrar.Create(nameof(TextHorizontalAlignment), TextAlignment.Start);
			TextVerticalAlignmentProperty = registrar.Create(nameof(TextVerticalAlignment), TextAlignment.Center);
			DisabledTextColorProperty = registrar.Create<Color>(nameof(DisabledTextColor));
			BoxPaddingProperty = registrar.Create(nameof(BoxPadding), new Thickness(12, 16));
			BorderColorProperty = registrar.Create<Color>(nameof(BorderColor));
			BorderThicknessProperty = registrar.Create(nameof(BorderThickness), 1d);
			FocusedBorderColorProperty = registrar.Create<Color>(nameof(FocusedBorderColor));
			CornerRadiusProperty = registrar.Create(nameof(CornerRadius), new CornerRadius(4));
			DisplayTextPropertyKey = registrar.CreateReadOnly<string>(nameof(DisplayText));
			DisplayTextProperty = DisplayTextPropertyKey.BindableProperty;
			BottomTextPropertyKey = registrar.CreateReadOnly<string>(nameof(BottomText));
			BottomTextProperty = BottomTextPropertyKey.BindableProperty;
		}

		public string LabelText {
			get { return (string)GetValue(LabelTextProperty); }
			set { SetValue(LabelTextProperty, value); }
		}
		public double LabelFontSize {
			get { return (double)GetValue(LabelFontSizeProperty); }
			set { SetValue(LabelFontSizeProperty, value); }
		}
		public bool IsLabelFloating {
			get { return (bool)GetValue(IsLabelFloatingProperty); }
			set { SetValue(IsLabelFloatingProperty, value); }
		}
		public Color FocusedLabelColor {
			get { return (Color)GetValue(FocusedLabelColorProperty); }
			set { SetValue(FocusedLabelColorProperty, value); }
		}
		public string PlaceholderText {
			get { return (string)GetValue(PlaceholderTextProperty); }
			set { SetValue(PlaceholderTextProperty, value); }
		}
		public string HelpText {
			get { return (string)GetValue(HelpTextProperty); }
			set { SetValue(HelpTextProperty, value); }
		}
		public Color HelpTextColor {
			get { return (Color)GetValue(HelpTextColorProperty); }
			set { SetValue(HelpTextColorProperty, value); }
		}
		public string ErrorText {
			get { return (string)GetValue(ErrorTextProperty); }
			set { SetValue(ErrorTextProperty, value); }
		}
		public bool HasError {
			get { return (bool)GetValue(HasErrorProperty); }
			set { SetValue(HasErrorProperty, value); }
		}
		public bool IsErrorIconVisible {
			get { return (bool)GetValue(IsErrorIconVisibleProperty); }
			set { SetValue(IsErrorIconVisibleProperty, value); }
		}
		/// <summary>
		/// Keeps the bottom line's space even while it has no text, so showing an error does not
		/// move the views below.
		/// </summary>
		public bool ReserveBottomTextLine {
			get { return (bool)GetValue(ReserveBottomTextLineProperty); }
			set { SetValue(ReserveBottomTextLineProperty, value); }
		}
		public double BottomTextFontSize {
			get { return (double)GetValue(BottomTextFontSizeProperty); }
			set { SetValue(BottomTextFontSizeProperty, value); }
		}
		public ImageSource EndIcon {
			get { return (ImageSource)GetValue(EndIconProperty); }
			set { SetValue(EndIconProperty, value); }
		}
		public Color EndIconColor {
			get { return (Color)GetValue(EndIconColorProperty); }
			set { SetValue(EndIconColorProperty, value); }
		}
		public bool IsEndIconVisible {
			get { return (bool)GetValue(IsEndIconVisibleProperty); }
			set { SetValue(IsEndIconVisibleProperty, value); }
		}
		public ICommand EndIconCommand {
			get { return (ICommand)GetValue(EndIconCommandProperty); }
			set { SetValue(EndIconCommandProperty, value); }
		}
		/// <summary>
		/// Auto shows the clear icon only while the editor holds a value to clear.
		/// </summary>
		public IconVisibility ClearIconVisibility {
			get { return (IconVisibility)GetValue(ClearIconVisibilityProperty); }
			set { SetValue(ClearIconVisibilityProperty, value); }
		}
		public Color ClearIconColor {
			get { return (Color)GetValue(ClearIconColorProperty); }
			set { SetValue(ClearIconColorProperty, value); }
		}
		public LayoutAlignment IconVerticalAlignment {
			get { return (LayoutAlignment)GetValue(IconVerticalAlignmentProperty); }
			set { SetValue(IconVerticalAlignmentProperty, value); }
		}
		public ReturnType ReturnType {
			get { return (ReturnType)GetValue(ReturnTypeProperty); }
			set { SetValue(ReturnTypeProperty, value); }
		}
		/// <summary>
		/// A read-only editor shows its value but offers no clear icon; its value still changes
		/// through the properties.
		/// </summary>
		public bool IsReadOnly {
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}
		public double TextFontSize {
			get { return (double)GetValue(TextFontSizeProperty); }
			set { SetValue(TextFontSizeProperty, value); }
		}
		public TextAlignment TextHorizontalAlignment {
			get { return (TextAlignment)GetValue(TextHorizontalAlignmentProperty); }
			set { SetValue(TextHorizontalAlignmentProperty, value); }
		}
		public TextAlignment TextVerticalAlignment {
			get { return (TextAlignment)GetValue(TextVerticalAlignmentProperty); }
			set { SetValue(TextVerticalAlignmentProperty, value); }
		}
		public Color DisabledTextColor {
			get { return (Color)GetValue(DisabledTextColorProperty); }
			set { SetValue(DisabledTextColorProperty, value); }
		}
		public Thickness BoxPadding {
			get { return (Thickness)GetValue(BoxPaddingProperty); }
			set { SetValue(BoxPaddingProperty, value); }
		}
		public Color BorderColor {
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}
		public double BorderThickness {
			get { return (double)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}
		public Color FocusedBorderColor {
			get { return (Color)GetValue(FocusedBorderColorProperty); }
			set { SetValue(FocusedBorderColorProperty, value); }
		}
		public CornerRadius CornerRadius {
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}
		/// <summary>
		/// The text the box shows for the current value.
		/// </summary>
		public string DisplayText {
			get { return (string)GetValue(DisplayTextProperty); }
			protected set { SetValue(DisplayTextPropertyKey, value); }
		}
		/// <summary>
		/// The bottom line: ErrorText while HasError is set, else HelpText.
		/// </summary>
		public string BottomText {
			get { return (string)GetValue(BottomTextProperty); }
		}
		/// <summary>
		/// True while the clear icon is shown: never with Never or while read-only or disabled,
		/// always with Always, and with Auto only while there is a value to clear.
		/// </summary>
		internal bool IsClearIconVisible {
			get {
				if(ClearIconVisibility == IconVisibility.Never || IsReadOnly || !IsEnabled)
					return false;
				return ClearIconVisibility == IconVisibility.Always || HasValueToClear;
			}
		}

		/// <summary>
		/// The sender is the editor, so one handler can serve several editors and tell them apart.
		/// </summary>
		public event EventHandler EndIconClicked;
		public event EventHandler ClearIconClicked;
		/// <summary>
		/// Raised when the return key is pressed in the editor.
		/// </summary>
		public event EventHandler Completed;

		internal abstract bool HasValueToClear { get; }
		internal abstract void ClearEditValue();

		void UpdateBottomText() {
			SetValue(BottomTextPropertyKey, HasError ? ErrorText : HelpText);
		}

		/// <summary>
		/// A tap on the end icon raises EndIconClicked and then runs EndIconCommand when it can
		/// execute. A hidden icon or a disabled editor takes no tap.
		/// </summary>
		void IEditController.SendEndIconClicked() {
			if(!IsEnabled || !IsEndIconVisible)
				return;
			EndIconClicked?.Invoke(this, EventArgs.Empty);
			if(EndIconCommand?.CanExecute(null) == true)
				EndIconCommand.Execute(null);
		}
		/// <summary>
		/// A tap on the clear icon empties the editor, with the events of that change, and then
		/// raises ClearIconClicked. It does nothing while the icon is hidden.
		/// </summary>
		void IEditController.SendClearIconClicked() {
			if(!IsClearIconVisible)
				return;
			ClearEditValue();
			ClearIconClicked?.Invoke(this, EventArgs.Empty);
		}
		void IEditController.SendCompleted() {
			Completed?.Invoke(this, EventArgs.Empty);
		}
	}
}
