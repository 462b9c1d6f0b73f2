/*
 * Connects a cross-platform numeric editor element to its Android native editor and keeps the
 * element's text manager, the native text and the icon and affix presentation in step. UpdateAll
 * pushes every property once, subscribes to the native TextChanged, Up, Down and Clear events and
 * to the manager's TextChanged, and then copies the manager's text into the control.
 * DisconnectHandler removes those same subscriptions. Later property changes arrive through
 * UpdateValue, which routes each property name to one focused updater or to the base handler. Text
 * typed in the native view flows into the manager, and the manager's text is written back only
 * when it differs.
 */
using System;
using DevExpress.Android.Editors;
using DevExpress.Maui.Controls.Android.Internal;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Android.Graphics;
using Android.Util;
using DevExpress.Maui.Core.Internal;
using TEView = DevExpress.Maui.Editors.NumericEdit;
using TNative = DevExpress.Android.Editors.NumericEdit;

namespace DevExpress.Maui.Editors.Internal {
	public class NumericEditHandler : EditBaseHandler<TEView, TNative> {
		/// <summary>
		/// Native affix text size, captured the first time a non-default affix font is applied;
		/// zero means nothing has been captured yet.
		/// </summary>
		float defaultAffixFontTextSize;
		/// <summary>
		/// Native affix typeface, captured together with the size above and used to restore the
		/// native look when the affix font returns to default.
		/// </summary>
		Typeface defaultAffixTextTypeface;
		protected override bool RequiresInputModeChange => true;
		internal override INumericEditController Controller => Element;
		protected override TNative CreateNativeView() {
			return new TNative(Context);
		}
		protected override void ConnectHandler(TNative nativeView) {
			Control.DecimalSeparator = Element.Manager.DecimalSeparatorChar;
			base.ConnectHandler(nativeView);
		}
		protected override void DisconnectHandler(TNative nativeView) {
			// These removals mirror the subscriptions made in UpdateAll. The manager handler is
			// removed outside the null check because the manager belongs to the element, not to
			// the native control.
			base.DisconnectHandler(nativeView);
			if(Control != null) {
				Control.TextChanged -= TextChanged;
				Control.UpClicked -= UpClicked;
				Control.DownClicked -= DownClicked;
				Control.ClearClicked -= ClearClicked;
			}
			Element.Manager.TextChanged -= OnManagerTextChanged;
		}
		void OnManagerTextChanged(object sender, EventArgs e) {
			UpdateText();
		}
		protected override void HandlePlatformFocusChange(bool hasFocus) {
			if(Control.IsDisposed())
				return;
			base.HandlePlatformFocusChange(hasFocus);
			// Without select-all and with a display format set, the caret is moved to the end of
			// the text. For example, the text "12.50" puts the caret at index 5.
			if(hasFocus && !Element.SelectValueOnFocus && !string.IsNullOrEmpty(Element.DisplayFormat)) {
				Control.SetSelection(Control.Text.Length);
			}
		}
		/// <summary>
		/// Native edits go into the manager first. The manager's resulting text is then written
		/// back and the up/down icon states are refreshed.
		/// </summary>
		void TextChanged(object sender, TextChangedEventArgs e) {
			Element.Manager.Text = e.Text.ToString();
			UpdateText();
			UpdateUpDownIconsEnabled();
		}
		void UpdateText() {
			if(Control.IsDisposed())
				return;
			// Writing identical text is skipped, so the native TextChanged is not raised again and
			// does not re-enter TextChanged.
			if(Control.Text == Element.Manager.Text)
				return;
			Control.Text = Element.Manager.Text;
			// A new text can change the editor's measured width, so MAUI is told to remeasure.
			MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void UpdateUpDownIconsEnabled() {
			if(Control.IsDisposed())
				return;
			// Up is enabled unless the value sits at MaxValue with looping off, and only while the
			// element is enabled. For example, Value 10 and MaxValue 10 disable it without looping
			// and leave it enabled with looping.
			Control.UpImageEnabled = (Element.Value != Element.MaxValue || Element.AllowLooping) && Element.IsEnabled;
			Control.DownImageEnabled = (Element.Value != Element.MinValue || Element.AllowLooping) && Element.IsEnabled;
		}
		public override void UpdateValue(string property) {
			if(Control.IsDisposed())
				return;
			switch(property) {
				case nameof(TEView.AllowNullValue):
					Element.Manager.AllowNullValue = Element.AllowNullValue;
					break;
				case nameof(TEView.SelectValueOnFocus):
					Control.SetSelectAllOnFocus(Element.SelectValueOnFocus);
					break;
				// A format change makes sure the formatter exists and sets the format, then the
				// base handler refreshes the displayed text.
				case nameof(TEView.DisplayFormat):
					UpdateDisplayFormat();
					SetDisplayTextFromNative();
					break;
				case nameof(TEView.AllowLooping):
					Element.Manager.AllowLooping = Element.AllowLooping;
					UpdateUpDownIconsEnabled();
					break;
				case nameof(TEView.MaxDecimalDigitCount):
					Control.MaxDecimalDigitCount = Element.MaxDecimalDigitCount;
					break;
				// The value is set on the manager first, so the displayed text and the icon states
				// follow from the manager's value.
				case nameof(TEView.Value):
					Element.Manager.Value = Element.Value;
					SetDisplayTextFromNative();
					UpdateUpDownIconsEnabled();
					break;
				case nameof(TEView.MinValue):
					Element.Manager.MinValue = Element.MinValue;
					UpdateUpDownIconsEnabled();
					break;
				case nameof(TEView.MaxValue):
					Element.Manager.MaxValue = Element.MaxValue;
					UpdateUpDownIconsEnabled();
					break;
				case nameof(TEView.UpDownIconAlignment):
					UpdateUpDownIconAlignment();
					break;
				case nameof(TEView.UpIcon):
					UpdateUpIcon();
					break;
				case nameof(TEView.DownIcon):
					UpdateDownIcon();
					break;
				case nameof(TEView.IsUpDownIconVisible):
					UpdateUpIconVisibility();
					UpdateDownIconVisibility();
					break;
				case nameof(TEView.DownIconColor):
					UpdateDownIconColor();
					break;
				case nameof(TEView.UpIconColor):
					UpdateUpIconColor();
					break;
				case nameof(TEView.IsReadOnly):
					UpdateReadOnly();
					break;
				// The base handler applies enabled state, and the up/down icons also depend on it.
				case nameof(TEView.IsEnabled):
					base.UpdateValue(property);
					UpdateUpDownIconsEnabled();
					break;
				case nameof(TEView.Prefix):
					UpdatePrefix();
					break;
				case nameof(TEView.Suffix):
					UpdateSuffix();
					break;
				case nameof(TEView.AffixIndent):
					UpdateAffixIndent();
					break;
				// All three affix font properties feed the same font rebuild.
				case nameof(TEView.AffixFontSize):
				case nameof(TEView.AffixFontAttributes):
				case nameof(TEView.AffixFontFamily):
					UpdateAffixFont();
					break;
				case nameof(TEView.AffixColor):
					UpdateAffixColor();
					break;
				case nameof(TEView.DisabledAffixColor):
					UpdateDisabledAffixColor();
					break;
				default:
					base.UpdateValue(property);
					break;
			}
		}
		/// <summary>
		/// The increment and decrement icon resources are handled here, and any other icon type
		/// goes to the base handler.
		/// </summary>
		internal override void OnIconPropertyChanged(object sender, IconPropertyChangedArgs e) {
			switch(e.IconType) {
				case IconType.IncValue:
					UpdateUpIcon();
					break;
				case IconType.DecValue:
					UpdateDownIcon();
					break;
				default:
					base.OnIconPropertyChanged(sender, e);
					break;
			}
		}
		void UpdateReadOnly() {
			if(Control.IsDisposed())
				return;
			Control.ReadOnly = Element.IsReadOnly;
		}
		void UpdateUpIconVisibility() {
			if(Control.IsDisposed())
				return;
			Control.UpIconVisible = Element.IsUpDownIconVisible;
			MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void UpdateDownIconVisibility() {
			if(Control.IsDisposed())
				return;
			Control.DownIconVisible = Element.IsUpDownIconVisible;
			MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void UpdateUpIcon() {
			if(Control.IsDisposed())
				return;
			UpdateIconCore(Element.UpIcon, (d) => {
				Control.UpIcon = d;
				UpdateUpIconVisibility();
			});
		}
		void UpdateDownIcon() {
			if(Control.IsDisposed())
				return;
			UpdateIconCore(Element.DownIcon, (d) => {
				Control.DownIcon = d;
				UpdateDownIconVisibility();
			});
		}
		void UpdateUpDownIconAlignment() {
			if(Control.IsDisposed())
				return;
			Control.UpDownIconPosition = Element.UpDownIconAlignment.ToAndroid();
		}
		protected override void UpdateAll() {
			if(Control.IsDisposed())
				return;
			base.UpdateAll();
			UpdateDisplayFormat();
			UpdateUpDownIconAlignment();
			// A custom icon hides the native one at first. Visibility is restored by
			// UpdateUpIcon's callback once the custom drawable has been assigned.
			if(Element.UpIcon != null)
				Control.UpIconVisible = false;
			else UpdateUpIconVisibility();
			if(Element.DownIcon != null)
				Control.DownIconVisible = false;
			else UpdateDownIconVisibility();
			UpdateUpIcon();
			UpdateDownIcon();
			UpdateReadOnly();
			UpdateUpDownIconsEnabled();
			UpdatePrefix();
			UpdateSuffix();
			UpdateAffixIndent();
			UpdateAffixFont();
			UpdateAffixColor();
			UpdateDisabledAffixColor();
			Control.SetSelectAllOnFocus(Element.SelectValueOnFocus);
			// Native events are subscribed only after the initial visual state has been applied.
			Control.TextChanged += TextChanged;
			Control.UpClicked += UpClicked;
			Control.DownClicked += DownClicked;
			Control.ClearClicked += ClearClicked;
			// The manager is configured before subscribing to its TextChanged, and the control
			// text is then copied once explicitly.
			Element.Manager.AllowNullValue = Element.AllowNullValue;
			Element.Manager.AllowLooping = Element.AllowLooping;
			Element.Manager.Value = Element.Value;
			Element.Manager.MinValue = Element.MinValue;
			Element.Manager.MaxValue = Element.MaxValue;
			Control.MaxDecimalDigitCount = Element.MaxDecimalDigitCount;
			Element.Manager.TextChanged += OnManagerTextChanged;
			Control.Text = Element.Manager.Text;
		}
		protected override void UpdateIconsColors() {
			if(Control.IsDisposed())
				return;
			base.UpdateIconsColors();
			UpdateDownIconColor();
			UpdateUpIconColor();
		}
		protected override void UpdateDisabledIconsColor() {
			if(Control.IsDisposed())
				return;
			base.UpdateDisabledIconsColor();
			Control.DisabledDownIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
			Control.DisabledUpIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
		}
		/// <summary>
		/// The clear notification is sent through IEditController, hence the cast.
		/// </summary>
		void ClearClicked(object sender, EventArgs e) {
			((IEditController)Controller).SendClearIconClicked();
		}
		void DownClicked(object sender, EventArgs e) {
			Controller.SendDownIconClicked();
		}
		void UpClicked(object sender, EventArgs e) {
			Controller.SendUpIconClicked();
		}
		void UpdateAffixFont() {
			if(Control.IsDisposed())
				return;
			var newFont = FontBuilder.CreateFont(Element.AffixFontAttributes, Element.AffixFontFamily, Element.ActualAppearance.AffixFontSize);
			// A default font with nothing captured leaves the native affix font untouched.
			if(newFont == Microsoft.Maui.Font.Default && defaultAffixFontTextSize == 0f)
				return;
			// The first non-default font captures the native typeface and size, so they can be
			// restored later.
			if(defaultAffixFontTextSize == 0f) {
				defaultAffixTextTypeface = Control.AffixTypeface;
				defaultAffixFontTextSize = Control.AffixTextSize;
			}
			// Captured sizes are restored in pixel units, while font sizes from the element are
			// applied as scaled pixels.
			if(newFont == Microsoft.Maui.Font.Default) {
				Control.AffixTypeface = defaultAffixTextTypeface;
				Control.SetAffixTextSize(ComplexUnitType.Px, defaultAffixFontTextSize);
			}
			else {
				Control.AffixTypeface = newFont.ConvertToTypeface(Element);
				Control.SetAffixTextSize(ComplexUnitType.Sp, newFont.GetSize());
			}
			MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void UpdateAffixIndent() {
			if(Control.IsDisposed())
				return;
			// The indent from the appearance is applied in density-independent pixels and can
			// change the measured size.
			Control.SetAffixIndent((float)Element.ActualAppearance.AffixIndent, ComplexUnitType.Dip);
			MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void UpdatePrefix() {
			if(Control.IsDisposed())
				return;
			Control.Prefix = Element.Prefix;
			MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void UpdateSuffix() {
			if(Control.IsDisposed())
				return;
			Control.Suffix = Element.Suffix;
			MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void UpdateAffixColor() {
			if(Control.IsDisposed())
				return;
			Control.AffixColor = (int)Element.ActualAppearance.AffixColor.ToAndroidColor();
		}
		void UpdateDisabledAffixColor() {
			if(Control.IsDisposed())
				return;
			Control.DisabledAffixColor = (int)Element.ActualAppearance.DisabledAffixColor.ToAndroidColor();
		}
		void UpdateDownIconColor() {
			if(Control.IsDisposed())
				return;
			Control.DownIconColor = (int)Element.ActualAppearance.DownIconColor.ToAndroidIconColorDX();
		}
		void UpdateUpIconColor() {
			if(Control.IsDisposed())
				return;
			Control.UpIconColor = (int)Element.ActualAppearance.UpIconColor.ToAndroidIconColorDX();
		}
		void UpdateDisplayFormat() {
			if(Control.IsDisposed())
				return;
			var control = Control;
			// The formatter is created once, bound to the element's manager, and reused when the
			// format changes later.
			if(control.DisplayTextFormatter == null) {
				var provider = new DisplayTextNumericProvider(Element.Manager);
				control.DisplayTextFormatter = provider;
			}
			Control.Format = Element.DisplayFormat;
		}
	}
	/// <summary>
	/// Start places both icons at the start, End places both at the end, and Both puts down at the
	/// start and up at the end. Any other value throws.
	/// </summary>
	static class ToAndroidExtensions {
		public static DXNumericEditIconPosition ToAndroid(this UpDownIconAlignment alignment) => alignment switch {
			UpDownIconAlignment.Start => DXNumericEditIconPosition.DownStartUpStart,
			UpDownIconAlignment.End => DXNumericEditIconPosition.DownEndUpEnd,
			UpDownIconAlignment.Both => DXNumericEditIconPosition.DownStartUpEnd,
			_ => throw new NotImplementedException($"Unexpected UpDownIconAlignment: {alignment}"),
		};
	}
}
