/*
 * Adds masks, display formatting, prefix/suffix affixes with their font and colors, autofill hints
 * and a delete-key notification to the base text-editor handler. UpdateAll runs the base pass and
 * then pushes each of these settings. UpdateValue handles single property changes and hands
 * anything else to the base handler. The native affix typeface and size are captured the first
 * time a custom affix font is applied, so a later return to the default font restores them.
 * DisconnectHandler forgets the captured size.
 */
using System;
using Android.Graphics;
using Android.Views;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using AForms = Microsoft.Maui.Controls;
using AView = global::Android.Views.View;

namespace DevExpress.Maui.Editors.Internal {
	public class TextEditHandler : TextEditBaseHandler<TextEdit, DevExpress.Android.Editors.TextEdit> {
		/// <summary>
		/// Zero means the native default affix typeface and size have not been captured yet.
		/// </summary>
		float defaultAffixFontTextSize;
		Typeface defaultAffixTextTypeface;
		protected override DevExpress.Android.Editors.TextEdit CreateNativeView() =>
			new DevExpress.Android.Editors.TextEdit(Context);
		protected override void ConnectHandler(DevExpress.Android.Editors.TextEdit nativeView) {
			base.ConnectHandler(nativeView);
			// Subscribed after the base connects and unsubscribed before the base disconnects, so
			// the internal editor is hooked only while the handler is connected.
			Control.InternalEditor.KeyPress += OnInternalEditorKeyPress;
		}
		protected override void DisconnectHandler(DevExpress.Android.Editors.TextEdit nativeView) {
			Control.InternalEditor.KeyPress -= OnInternalEditorKeyPress;
			base.DisconnectHandler(nativeView);
			// Reset so the next connection captures defaults from its own native control.
			defaultAffixFontTextSize = 0;
		}
		protected override void UpdateAll() {
			if (Control.IsDisposed())
				return;
			base.UpdateAll();
			UpdateDisplayFormat();
			UpdateMask();
			UpdateMaskPlaceholderChar();
			UpdatePrefix();
			UpdateSuffix();
			UpdateAffixIndent();
			UpdateAffixFont();
			UpdateAffixColor();
			UpdateDisabledAffixColor();
			// Autofill hints are applied only when explicitly set, leaving the native default
			// otherwise.
			if (Element.IsSet(TextEdit.AutofillContentTypeProperty)) {
				UpdateAutofillHints();
			}
		}
		void UpdateMask() {
			if (Control.IsDisposed())
				return;
			Control.Mask = Element.Mask;
		}
		void UpdateMaskPlaceholderChar() {
			if (Control.IsDisposed())
				return;
			Control.MaskPlaceholderChar = Element.MaskPlaceholderChar;
		}
		void UpdateDisplayFormat() {
			if (Control.IsDisposed())
				return;
			// A formatter is created only once and then reused across format changes.
			if (Control.DisplayTextFormatter == null)
				Control.DisplayTextFormatter = new DisplayTextProvider();
			Control.Format = Element.DisplayFormat;
		}
		void UpdateAffixFont() {
			if (Control.IsDisposed())
				return;
			var font = FontBuilder.CreateFont(Element.AffixFontAttributes, Element.AffixFontFamily, Element.ActualAppearance.AffixFontSize);
			// A default font with nothing captured yet means the native affix font was never
			// changed, so the control is left alone.
			if ((font == Microsoft.Maui.Font.Default) && (defaultAffixFontTextSize == 0))
				return;
			// On the first custom font, the native values are saved before they are overwritten.
			if (defaultAffixFontTextSize == 0) {
				defaultAffixTextTypeface = Control.AffixTypeface;
				defaultAffixFontTextSize = Control.AffixTextSize;
			}
			if ((font == Microsoft.Maui.Font.Default)) {
				Control.AffixTypeface = defaultAffixTextTypeface;
				// The saved size is restored in pixel units, while the custom size below is set in
				// scaled-pixel units.
				Control.SetAffixTextSize(global::Android.Util.ComplexUnitType.Px, defaultAffixFontTextSize);
			}
			else {
				Control.AffixTypeface = font.ConvertToTypeface(Element);
				Control.SetAffixTextSize(global::Android.Util.ComplexUnitType.Sp, font.GetSize());
			}
			Element.PlatformSizeChanged();
		}
		void UpdateAffixIndent() {
			if (Control.IsDisposed())
				return;
			Control.SetAffixIndent((float)Element.ActualAppearance.AffixIndent, global::Android.Util.ComplexUnitType.Dip);
			Element.PlatformSizeChanged();
		}
		void UpdatePrefix() {
			if (Control.IsDisposed())
				return;
			Control.Prefix = Element.Prefix;
			Element.PlatformSizeChanged();
		}
		void UpdateSuffix() {
			if (Control.IsDisposed())
				return;
			Control.Suffix = Element.Suffix;
			Element.PlatformSizeChanged();
		}
		void UpdateAffixColor() {
			if (Control.IsDisposed())
				return;
			Control.AffixColor = (int)Element.ActualAppearance.AffixColor.ToAndroidColor();
		}
		void UpdateDisabledAffixColor() {
			if (Control.IsDisposed())
				return;
			Control.DisabledAffixColor = (int)Element.ActualAppearance.DisabledAffixColor.ToAndroidColor();
		}
		void UpdateAutofillHints() {
			if (Control.IsDisposed())
				return;
			// SetAutofillHints requires the Android autofill framework, which exists only from API
			// level 26 (O).
			if (Control is null || global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.O) {
				return;
			}
			var androidHint = Element.AutofillContentType.ToAutofillHints();
			Control.SetAutofillHints(androidHint);
			// An empty hint excludes the view from autofill, and any other hint marks it as
			// important.
			Control.ImportantForAutofill = string.IsNullOrEmpty(androidHint) ? ImportantForAutofill.No : ImportantForAutofill.Yes;
		}
		void OnInternalEditorKeyPress(object sender, AView.KeyEventArgs e) {
			// Only the key-down of Delete raises the event, so one press raises it once rather
			// than also on key-up.
			if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Del)
				Element.RaiseDeletePressed();
			// IsHandled always false to allow deleting text from an internal text editor
			e.Handled = false;
		}
		public override void UpdateValue(string property) {
			if (Control.IsDisposed())
				return;
			switch (property) {
				// Format, mask and placeholder changes alter how the current value is shown, so
				// the display text is refreshed after each.
				case nameof(TextEdit.DisplayFormat):
					UpdateDisplayFormat();
					SetDisplayTextFromNative();
					break;
				case nameof(TextEdit.Mask):
					UpdateMask();
					SetDisplayTextFromNative();
					break;
				case nameof(TextEdit.MaskPlaceholderChar):
					UpdateMaskPlaceholderChar();
					SetDisplayTextFromNative();
					break;
				case nameof(TextEdit.Prefix):
					UpdatePrefix();
					break;
				case nameof(TextEdit.Suffix):
					UpdateSuffix();
					break;
				case nameof(TextEdit.AffixIndent):
					UpdateAffixIndent();
					break;
				// Any of the three affix font properties rebuilds the whole font.
				case nameof(TextEdit.AffixFontSize):
				case nameof(TextEdit.AffixFontAttributes):
				case nameof(TextEdit.AffixFontFamily):
					UpdateAffixFont();
					break;
				case nameof(TextEdit.AffixColor):
					UpdateAffixColor();
					break;
				case nameof(TextEdit.DisabledAffixColor):
					UpdateDisabledAffixColor();
					break;
				case nameof(TextEdit.AutofillContentType):
					UpdateAutofillHints();
					break;

				default:
					base.UpdateValue(property);
					break;
			}
		}
	}
}
