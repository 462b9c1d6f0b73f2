/*
 * Keeps a native Android check editor in sync with the cross-platform CheckEdit element.
 * ConnectHandler installs the action listener, subscribes to icon changes and pushes every
 * property through AssignProperties. After that, UpdateValue routes each changed property name to
 * a single Assign method. Most Assign methods return early once the native control is disposed,
 * and those that change size-affecting settings then tell the element its platform size changed.
 * Custom checkbox images are loaded asynchronously and applied back on the element's dispatcher,
 * with a cancellation token source ensuring only the latest request takes effect.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using AndroidTypeface = Android.Graphics.Typeface;
using System.Threading;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Controls.Android.Internal;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors.Internal {
	public class CheckEditHandler : DXViewHandler<CheckEdit, DevExpress.Android.Editors.CheckEdit> {
		/// <summary>
		/// The same locker instance is handed to CheckEditListenerImplementation, so value pushes
		/// from the element and value reports from the native listener share it.
		/// </summary>
		Locker locker = new Locker();
		/// <summary>
		/// Native label typeface and size captured before the first custom font is applied, so a
		/// later return to the default font can restore them; a size of 0 means nothing has been
		/// captured yet.
		/// </summary>
		AndroidTypeface defaultLabelTypeface;
		float defaultLabelTextSize;
		CheckEditActualAppearance ActualAppearance => Element.ActualAppearance;

		/// <summary>
		/// Runs all assignments between BeginInit and EndInit on the native control so they are
		/// applied as one batch.
		/// </summary>
		protected void AssignProperties() {
			CheckEdit element = Element;
			DevExpress.Android.Editors.CheckEdit control = Control;
			control.BeginInit();
			AssignValue();
			AssignLabelText();
			AssignIsIntermediateValueUserInputted();
			AssignCheckBoxPositionSettings();
			AssignLabelPositionSettings();
			AssignCheckBoxIndent();
			// The asynchronous drawable load is started only when at least one checkbox image has
			// been set; otherwise the native default drawable is left in place.
			if(element.IsSet(CheckEdit.CheckedCheckBoxImageProperty) || element.IsSet(CheckEdit.UncheckedCheckBoxImageProperty) || element.IsSet(CheckEdit.IndeterminateCheckBoxImageProperty)) {
				AssignCheckBoxDrawable();
			}
			AssignCheckBoxColor();
			AssignCheckedCheckBoxColor();
			AssignDisabledCheckBoxColor();
			AssignDisabledCheckedCheckBoxColor();
			AssignLabelColor();
			AssignDisabledLabelColor();
			AssignLabelFontSettings();
			// Text decorations and padding are pushed only when explicitly set, leaving the native
			// control's own values otherwise.
			if(Element.IsSet(CheckEdit.LabelTextDecorationsProperty)) {
				AssignLabelTextDecorations();
			}
			if(Element.IsSet(CheckEdit.PaddingProperty)) {
				AssignPadding();
			}
			control.EndInit();
		}
		
		/// <summary>
		/// Goes through the shared locker so the push can be skipped when the locker is already
		/// held by the listener path.
		/// </summary>
		void AssignValue() => locker.DoLockedActionIfNotLocked(() => {
			if(Control.IsDisposed())
				return;
			Control.SetValue(Element.IsChecked.ToCheckEditValue(), false);
		});
		void AssignLabelText() {
			if(Control.IsDisposed())
				return;
			Control.Label = Element.Label;
			// The label change can alter the control's measured size, so layout is notified.
			global::DevExpress.Maui.Core.Internal.MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void AssignIsIntermediateValueUserInputted() {
			if(Control.IsDisposed())
				return;
			Control.IntermediateValueUserInputted = Element.AllowIndeterminateInput;
		}
		void AssignCheckBoxPositionSettings() {
			if(Control.IsDisposed())
				return;
			CheckEdit element = Element;
			var checkBoxPosition = element.CheckBoxPosition;
			Control.CheckboxPosition = checkBoxPosition.ToNative();
			Control.CheckboxGravity = ValueConverters.GetCheckboxGravity(checkBoxPosition, element.CheckBoxAlignment);
			global::DevExpress.Maui.Core.Internal.MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void AssignLabelPositionSettings() {
			if(Control.IsDisposed())
				return;
			CheckEdit element = Element;
			Control.LabelGravity = ValueConverters.GetGravity(element.LabelHorizontalAlignment, element.LabelVerticalAlignment);
			global::DevExpress.Maui.Core.Internal.MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void AssignCheckBoxIndent() {
			if(Control.IsDisposed())
				return;
			// Indent is given in device-independent pixels and converted by the native control.
			Control.SetCheckboxIndent(global::Android.Util.ComplexUnitType.Dip, (float)Element.ActualAppearance.CheckBoxIntent);
			global::DevExpress.Maui.Core.Internal.MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		CancellationTokenSource cancellationTokenSource;
		/// <summary>
		/// Cancels any load still in flight before starting a new one, so a slower earlier load
		/// cannot overwrite a newer image set.
		/// </summary>
		void AssignCheckBoxDrawable() {
			CancelDrawableUpdate();
			cancellationTokenSource = new CancellationTokenSource();
			var token = cancellationTokenSource.Token;
			_ = Task.Factory.StartNew(async () => await UpdateCheckboxDrawableAsync(token)).ConfigureAwait(false);
		}
		void AssignCheckBoxColor() {
			if(Control.IsDisposed())
				return;
			Control.CheckBoxColor = (int)ActualAppearance.CheckBoxColor.ToAndroidIconColorDX();
		}
		void AssignCheckedCheckBoxColor() {
			if(Control.IsDisposed())
				return;
			Control.CheckedCheckBoxColor = (int)ActualAppearance.CheckedCheckBoxColor.ToAndroidIconColorDX();
		}
		void AssignDisabledCheckBoxColor() {
			if(Control.IsDisposed())
				return;
			Control.DisabledCheckBoxColor = (int)ActualAppearance.DisabledCheckBoxColor.ToAndroidIconColorDX();
		}
		void AssignDisabledCheckedCheckBoxColor() {
			if(Control.IsDisposed())
				return;
			Control.DisabledCheckedCheckBoxColor = (int)ActualAppearance.DisabledCheckedCheckBoxColor.ToAndroidIconColorDX();
		}
		void AssignLabelColor() {
			if(Control.IsDisposed())
				return;
			Control.LabelTextColor = (int)ActualAppearance.LabelColor.ToAndroidIconColorDX();
		}
		void AssignDisabledLabelColor() {
			if(Control.IsDisposed())
				return;
			Control.DisabledLabelTextColor = (int)ActualAppearance.DisabledLabelColor.ToAndroidIconColorDX();
		}
		void AssignLabelFontSettings() {
			if(Control.IsDisposed())
				return;
			CheckEdit element = Element;
			var font = FontBuilder.CreateFont(element.LabelFontAttributes, element.ActualAppearance.LabelFontFamily, element.ActualAppearance.LabelFontSize);
			// With a default font and no captured defaults, the native control already shows its
			// own font, so nothing is touched.
			if(font == Font.Default && defaultLabelTextSize == 0f) {
				return;
			}
			// Captures the native defaults exactly once, before the first custom font overwrites
			// them.
			if(defaultLabelTextSize == 0) {
				defaultLabelTypeface = Control.LabelTypeface;
				defaultLabelTextSize = Control.LabelTextSize;
			}
			if(font == Font.Default) {
				Control.LabelTypeface = defaultLabelTypeface;
				Control.LabelTextSize = defaultLabelTextSize;
			}
			else {
				Control.LabelTypeface = font.ConvertToTypeface(Element);
				// Custom sizes are applied in scaled pixels, so the user's text-size setting
				// affects them.
				Control.SetLabelTextSize(global::Android.Util.ComplexUnitType.Sp, font.GetSize());
			}
			global::DevExpress.Maui.Core.Internal.MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void AssignLabelTextDecorations() {
			if(Control.IsDisposed())
				return;
			var labelTextDecorations = Element.LabelTextDecorations;
			// Each decoration flag is set or cleared independently, so switching from Underline to
			// Strikethrough removes the underline.
			if((int)(labelTextDecorations & TextDecorations.Underline) == 0) {
				Control.LabelPaintFlags &= ~PaintFlags.UnderlineText;
			}
			else {
				Control.LabelPaintFlags |= PaintFlags.UnderlineText;
			}
			if((int)(labelTextDecorations & TextDecorations.Strikethrough) == 0) {
				Control.LabelPaintFlags &= ~PaintFlags.StrikeThruText;
			}
			else {
				Control.LabelPaintFlags |= PaintFlags.StrikeThruText;
			}
		}
		void AssignPadding() {
			if(Control.IsDisposed())
				return;
			Thickness padding = ActualAppearance.Padding;
			var metrics = Control.Context.Resources.DisplayMetrics;
			// Each padding edge is converted from device-independent units to physical pixels with
			// the display metrics, e.g. 8 at a density of 2.0 gives 16 pixels, truncated by the
			// int cast.
			Control.SetPadding((int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, (float)padding.Left, metrics),
				(int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, (float)padding.Top, metrics),
				(int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, (float)padding.Right, metrics),
				(int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, (float)padding.Bottom, metrics));
			global::DevExpress.Maui.Core.Internal.MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void OnIconPropertyChanged(object sender, CheckEditIconPropertyChangedEventArgs e) {
			AssignCheckBoxDrawable();
		}
		/// <summary>
		/// Cancels and releases the pending drawable load; safe to call repeatedly since the field
		/// is cleared afterwards.
		/// </summary>
		protected void CancelDrawableUpdate() {
			if(cancellationTokenSource == null)
				return;
			cancellationTokenSource.Cancel();
			cancellationTokenSource.Dispose();
			cancellationTokenSource = null;
		}
		/// <summary>
		/// Images that are not set fall back to the native default drawables, so replacing only the
		/// checked image keeps the stock unchecked and indeterminate icons. When all three images
		/// are null, null is assigned to the control.
		/// </summary>
		async Task UpdateCheckboxDrawableAsync(CancellationToken token) {
			CheckEdit element = Element;
			ImageSource checkedImage = element.CheckedCheckBoxImage;
			ImageSource uncheckedImage = element.UncheckedCheckBoxImage;
			ImageSource indeterminateImage = element.IndeterminateCheckBoxImage;
			Drawable checkboxDrawable = null;
			if(checkedImage != null || uncheckedImage != null || indeterminateImage != null) {
				var stateListDrawable = new StateListDrawable();
				Drawable indeterminateDrawable = indeterminateImage != null
					? await DevExpress.Maui.Core.Internal.ImageConverter.ToPlatformImageAsync(indeterminateImage)
					: DevExpress.Android.Editors.CheckEdit.GetDefaultIndeterminateCheckboxDrawable(Context);
				Drawable checkedDrawable = checkedImage != null
					? await DevExpress.Maui.Core.Internal.ImageConverter.ToPlatformImageAsync(checkedImage)
					: DevExpress.Android.Editors.CheckEdit.GetDefaultCheckedCheckboxDrawable(Context);
				Drawable uncheckedDrawable = uncheckedImage != null
					? await DevExpress.Maui.Core.Internal.ImageConverter.ToPlatformImageAsync(uncheckedImage)
					: DevExpress.Android.Editors.CheckEdit.GetDefaultUncheckedCheckboxDrawable(Context);
				// StateListDrawable picks the first entry whose state matches, so the
				// indeterminate and checked entries are added before the DefaultState entry.
				stateListDrawable.AddState(DevExpress.Android.Editors.Constants.IndeterminateState.ToArray(), indeterminateDrawable);
				stateListDrawable.AddState(DevExpress.Android.Editors.Constants.CheckedState.ToArray(), checkedDrawable);
				stateListDrawable.AddState(DevExpress.Android.Editors.Constants.DefaultState.ToArray(), uncheckedDrawable);
				checkboxDrawable = stateListDrawable;
			}
			// The token is checked again inside the dispatched callback, because cancellation or
			// disposal can happen between scheduling and running on the dispatcher.
			if(token.IsCancellationRequested)
				return;
			Element.Dispatcher.Dispatch(() => {
				if(token.IsCancellationRequested || Control.IsDisposed())
					return;
				Control.CheckboxDrawable = checkboxDrawable;
				global::DevExpress.Maui.Core.Internal.MauiReflection.VisualElement.PlatformSizeChanged(Element);
			});
		}
		protected override void Setup() {
			base.Setup();
			// Resetting the sentinel makes the next custom font capture the new native control's
			// defaults.
			defaultLabelTextSize = 0f;
			Control.SetClipToPadding(false);
			Control.SetClipChildren(false);
		}
		protected override DevExpress.Android.Editors.CheckEdit CreateNativeView() {
			return new DevExpress.Android.Editors.CheckEdit(Context);
		}
		protected override void ConnectHandler(DevExpress.Android.Editors.CheckEdit nativeView) {
			base.ConnectHandler(nativeView);
			// The listener receives the element and the shared locker so native value changes can
			// flow back to the element.
			Control.OnActionListener = new CheckEditListenerImplementation(Element, locker);
			Element.IconPropertyChanged += OnIconPropertyChanged;
			UpdateAll();
		}
		/// <summary>
		/// Cancels any pending drawable load and detaches the listener and event so nothing touches
		/// the element after disconnection.
		/// </summary>
		protected override void DisconnectHandler(DevExpress.Android.Editors.CheckEdit nativeView) {
			base.DisconnectHandler(nativeView);
			CancelDrawableUpdate();
			Control.OnActionListener = null;
			Element.IconPropertyChanged -= OnIconPropertyChanged;
		}
		/// <summary>
		/// Names not listed here fall through to the base handler.
		/// </summary>
		public override void UpdateValue(string property) {
			if(Control.IsDisposed())
				return;
			switch(property) {
				case "IsChecked": AssignValue(); break;
				case "Label": AssignLabelText(); break;
				case "AllowIndeterminateInput": AssignIsIntermediateValueUserInputted(); break;
				case "CheckBoxPosition":
				case "CheckBoxAlignment":
					AssignCheckBoxPositionSettings(); break;
				case "LabelHorizontalAlignment":
				case "LabelVerticalAlignment":
					AssignLabelPositionSettings(); break;
				case "CheckBoxIndent": AssignCheckBoxIndent(); break;
				case "UncheckedCheckBoxImage":
				case "CheckedCheckBoxImage":
				case "IndeterminateCheckBoxImage":
					AssignCheckBoxDrawable(); break;
				case "CheckBoxColor": AssignCheckBoxColor(); break;
				case "CheckedCheckBoxColor": AssignCheckedCheckBoxColor(); break;
				case "DisabledCheckBoxColor": AssignDisabledCheckBoxColor(); break;
				case "DisabledCheckedCheckBoxColor": AssignDisabledCheckedCheckBoxColor(); break;
				case "LabelColor": AssignLabelColor(); break;
				case "DisabledLabelColor": AssignDisabledLabelColor(); break;
				case "LabelFontSize":
				case "LabelFontAttributes":
				case "LabelFontFamily":
					AssignLabelFontSettings(); break;
				case "LabelTextDecorations": AssignLabelTextDecorations(); break;
				case "Padding": AssignPadding(); break;
				default: base.UpdateValue(property); break;
			}
		}
		protected override void UpdateAll() {
			if(Control.IsDisposed())
				return;
			AssignProperties();
		}
	}
}
