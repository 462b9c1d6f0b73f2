/*
 * Keeps a time editor element and the Android native time editor in step. Element TimeChanged
 * pushes hour and minute into the control, or clears it when the time is null. Native TimeChanged
 * refreshes the display text and writes hour and minute back to the element. Picker visibility
 * also runs both ways: IsPickerShown opens or closes the native dialog, and the native
 * DialogStateChange writes the state back. Setup builds the icon click listener and hands the
 * control the activity's support fragment manager.
 */
using System;
using DevExpress.Android.Editors;
using DevExpress.Maui.Controls.Android.Internal;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using AForms = Microsoft.Maui.Controls;
using AGraphics = Android.Graphics;
using AView = global::Android.Views.View;
namespace DevExpress.Maui.Editors.Internal {
	public class TimeEditHandler : EditBaseHandler<TimeEdit, DevExpress.Android.Editors.TimeEdit> {
		/// <summary>
		/// Narrows Controller to the time-editor interface, implemented by the element itself.
		/// </summary>
		internal override ITimeEditController Controller => Element;
		/// <summary>
		/// One formatter instance is reused; UpdateFormat only updates its format string and
		/// element.
		/// </summary>
		TimeFormatter timeFormatter = new TimeFormatter();
		DevExpress.Android.Editors.OnClickHandledListener timeIconClickedListener;
		protected override DevExpress.Android.Editors.TimeEdit CreateNativeView() =>
			new DevExpress.Android.Editors.TimeEdit(Context);
		protected override void Setup() {
			base.Setup();
			// Created once here and attached by UpdateTimeIconClickListener only when the element
			// has a time-icon click handler.
			timeIconClickedListener = new IconClickedListener(() => Controller.SendTimeIconClicked());
			// The cast throws if the activity is not a FragmentActivity, and the null-conditional
			// gives null if GetActivity returns null.
			Control.FragmentManager = ((AndroidX.Fragment.App.FragmentActivity)ContextUtils.GetActivity(Context))?.SupportFragmentManager;
		}
		protected override void ConnectHandler(DevExpress.Android.Editors.TimeEdit nativeView) {
			base.ConnectHandler(nativeView);
			Element.TimeChanged += OnElementTimeChanged;
			Control.TimeChanged += OnNativeTimeChanged;
			Control.DialogStateChange += OnDialogStateChanged;
		}
		protected override void DisconnectHandler(DevExpress.Android.Editors.TimeEdit nativeView) {
			base.DisconnectHandler(nativeView);
			Element.TimeChanged -= OnElementTimeChanged;
			Control.TimeChanged -= OnNativeTimeChanged;
			Control.DialogStateChange -= OnDialogStateChanged;
		}
		public override void UpdateValue(string property) {
			if (Control.IsDisposed())
				return;
			switch (property) {
				case nameof(TimeEdit.TimeIcon):
					UpdateTimeIcon();
					break;
				case nameof(TimeEdit.TimeFormatMode):
					UpdateTimeFormatMode();
					SetDisplayTextFromNative();
					break;
				case nameof(TimeEdit.IsTimeIconVisible):
					UpdateTimeIconVisibility();
					break;
				case nameof(TimeEdit.TimeIconColor):
					UpdateTimeIconColor();
					break;
				case nameof(TimeEdit.Format):
					UpdateFormat();
					break;
				case nameof(TimeEdit.IsPickerShown):
					UpdateDialogState();
					break;
				default:
					base.UpdateValue(property);
					break;
			}
		}
		/// <summary>
		/// Time-icon changes are handled here; every other icon type goes to the base handler.
		/// </summary>
		internal override void OnIconPropertyChanged(object sender, IconPropertyChangedArgs e) {
			if (e.IconType == IconType.Time) {
				UpdateTimeIcon();
				return;
			}
			base.OnIconPropertyChanged(sender, e);
		}
		protected override void UpdateAll() {
			if (Control.IsDisposed())
				return;
			base.UpdateAll();
			SetTimeToNative();
			UpdateTimeFormatMode();
			// With a custom TimeIcon, the native icon is hidden first. UpdateTimeIcon then applies
			// the icon, and its callback sets visibility from IsTimeIconVisible.
			if (Element.TimeIcon != null)
				Control.TimeIconVisible = false;
			else UpdateTimeIconVisibility();
			UpdateTimeIcon();
			UpdateTimeIconClickListener();
			UpdateFormat();
			// The dialog is opened or closed on a full update only if IsPickerShown was explicitly
			// set.
			if (Element.IsSet(TimeEdit.IsPickerShownProperty))
				UpdateDialogState();
		}
		protected override void UpdateIconsColors() {
			if (Control.IsDisposed())
				return;
			base.UpdateIconsColors();
			UpdateTimeIconColor();
		}
		protected override void UpdateDisabledIconsColor() {
			if (Control.IsDisposed())
				return;
			base.UpdateDisabledIconsColor();
			Control.DisabledTimeIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
		}
		void OnDialogStateChanged(object sender, DialogStateChangedEventArgs e) {
			Controller.SetValueFromRenderer(TimeEdit.IsPickerShownProperty, e.IsDialogShown);
		}
		void OnNativeTimeChanged(object sender, DevExpress.Android.Editors.TimeEdit.TimeChangedEventArgs e) {
			SetTimeFromNative(e.Hour, e.Minute);
		}
		void OnElementTimeChanged(object sender, EventArgs e) {
			SetTimeToNative();
		}
		void SetTimeToNative() {
			if (Control.IsDisposed())
				return;
			// Only Hour and Minute are passed to the native control, and a null Time clears it.
			if (Element.Time.HasValue) {
				var time = Element.Time.Value;
				Control.SetTime(time.Hour, time.Minute);
				return;
			}
			Control.ClearTime();
		}
		void SetTimeFromNative(int hour, int minute) {
			// The display text is refreshed before the element receives the new hour and minute.
			SetDisplayTextFromNative();
			Element.SetTimeFromNative(hour, minute);
		}
		void UpdateTimeFormatMode() {
			if (Control.IsDisposed())
				return;
			// Values other than the three handled modes leave the native mode unchanged.
			switch (Element.TimeFormatMode) {
				case TimeFormatMode.Auto:
					Control.TimeFormatMode = DXTimeFormatMode.Auto;
					break;
				case TimeFormatMode.HourFormat12:
					Control.TimeFormatMode = DXTimeFormatMode.H12;
					break;
				case TimeFormatMode.HourFormat24:
					Control.TimeFormatMode = DXTimeFormatMode.H24;
					break;
			}
		}
		void UpdateTimeIcon() {
			if (Control.IsDisposed())
				return;
			UpdateIconCore(Element.TimeIcon, it => {
				Control.TimeIcon = it;
				UpdateTimeIconVisibility();
			});
		}
		void UpdateTimeIconClickListener() {
			if (Control.IsDisposed())
				return;
			// With no click handler, a null listener detaches any previous one.
			var handler = Controller.HasTimeIconClickedHandler ? timeIconClickedListener : null;
			Control.SetTimeIconClickedListener(handler);
		}
		void UpdateFormat() {
			if (Control.IsDisposed())
				return;
			// An empty Format keeps the previous FormatString, so clearing Format does not reset
			// the formatter.
			if (!string.IsNullOrEmpty(Element.Format)) {
				timeFormatter.FormatString = Element.Format;
			}
			timeFormatter.Element = Element;
			Control.Formatter = timeFormatter;
		}
		void UpdateTimeIconVisibility() {
			if (Control.IsDisposed())
				return;
			Control.TimeIconVisible = Element.IsTimeIconVisible;
		}
		void UpdateDialogState() {
			if (Control.IsDisposed())
				return;
			// Mirrors IsPickerShown onto the native dialog. Closing it from the native side comes
			// back through OnDialogStateChanged.
			if (Element.IsPickerShown)
				Control.ShowTimeDialog();
			else Control.HideTimeDialog();
		}
		void UpdateTimeIconColor() {
			if (Control.IsDisposed())
				return;
			Control.TimeIconColor = (int)Element.ActualAppearance.TimeIconColor.ToAndroidIconColorDX();
		}
	}
}
