/*
 * Connects a MAUI DateEdit element to an Android native date editor. Element changes go to the
 * native view, and native edits are written back through SetValueFromRenderer. UpdateAll applies
 * the full state, and UpdateValue handles one changed property by name. ConnectHandler subscribes
 * to the native date, min, max and dialog events, and DisconnectHandler unsubscribes them. The
 * native side counts months from zero and DateTime counts from one, so each crossing subtracts or
 * adds one.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidX.Fragment.App;
using DevExpress.Android.Editors;
using DevExpress.Maui.Controls.Android.Internal;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Microsoft.Maui.Controls;
using NativeDateEdit = DevExpress.Android.Editors.DateEdit;
namespace DevExpress.Maui.Editors.Internal {
	public class DateEditHandler : EditBaseHandler<DateEdit, NativeDateEdit> {
		/// <summary>
		/// One formatter instance is reused; UpdateFormat resets its format string and element
		/// before assigning it.
		/// </summary>
		DateFormatter dateFormatter = new DateFormatter();
		/// <summary>
		/// Null while the native picker is in use; otherwise created on first need, shared, and
		/// disposed by this handler when dropped.
		/// </summary>
		AdvancedDatePickerListener advancedPickerListener;
		OnClickHandledListener dateIconClickedListener;
		internal override IDateEditController Controller { get { return Element; } }
		protected override NativeDateEdit CreateNativeView() {
			return new NativeDateEdit(Context);
		}
		protected override void Setup() {
			base.Setup();
			// Built once here; UpdateDateIconClickListener decides whether the native control
			// actually gets it.
			this.dateIconClickedListener = new IconClickedListener(() => Controller.SendDateIconClicked());
			// A null activity leaves the manager null; an activity that is not a FragmentActivity
			// makes the cast throw.
			Control.FragmentManager = ((FragmentActivity)ContextUtils.GetActivity(Context))?.SupportFragmentManager;
		}
		protected override void ConnectHandler(NativeDateEdit nativeView) {
			base.ConnectHandler(nativeView);
			Control.DateChanged += OnNativeDateChanged;
			Control.MinDateChanged += OnNativeMinDateChanged;
			Control.MaxDateChanged += OnNativeMaxDateChanged;
			Control.DialogStateChange += OnDialogStateChanged;
		}
		protected override void DisconnectHandler(NativeDateEdit nativeView) {
			if(advancedPickerListener != null) {
				// The listener is detached from the control before it is disposed, so the control
				// no longer references it.
				Control.DatePickerListener = null;
				advancedPickerListener.Dispose();
				advancedPickerListener = null;
			}
			Control.DateChanged -= OnNativeDateChanged;
			Control.MinDateChanged -= OnNativeMinDateChanged;
			Control.MaxDateChanged -= OnNativeMaxDateChanged;
			Control.DialogStateChange -= OnDialogStateChanged;
			base.DisconnectHandler(nativeView);
		}
		public override void UpdateValue(string property) {
			if(Control.IsDisposed())
				return;
			switch(property) {
				case "Date": {
					UpdateDate();
					break;
				}
				case "MinDate": {
					UpdateMinDate();
					break;
				}
				case "MaxDate": {
					UpdateMaxDate();
					break;
				}
				case "DateIcon": {
					UpdateDateIcon();
					break;
				}
				case "IsDateIconVisible": {
					UpdateDateIconVisibility();
					break;
				}
				case "DateIconColor": {
					UpdateDateIconColor();
					break;
				}
				// A new format also resends the display text built from the native control.
				case "DisplayFormat": {
					UpdateFormat();
					SetDisplayTextFromNative();
					break;
				}
				case "IsPickerShown": {
					UpdateDialogState();
					break;
				}
				case "UseNativePicker": {
					UpdatePicker();
					break;
				}
				case "AutofillContentType":
					UpdateAutofillHints();
					break;
				default:
					base.UpdateValue(property);
					break;
			}
		}
		void OnDialogStateChanged(object sender, DialogStateChangedEventArgs e) {
			// Mirrors the native dialog opening or closing into IsPickerShown.
			MauiReflection.IElementController.SetValueFromRenderer(Controller, DateEdit.IsPickerShownProperty, e.IsDialogShown);
		}
		void OnNativeMaxDateChanged(object sender, NativeDateEdit.MaxDateChangedEventArgs e) {
			this.SetMaxDateFromNative(e.Year, e.Month, e.DayOfMonth);
		}
		void OnNativeMinDateChanged(object sender, NativeDateEdit.MinDateChangedEventArgs e) {
			this.SetMinDateFromNative(e.Year, e.Month, e.DayOfMonth);
		}
		void OnNativeDateChanged(object sender, NativeDateEdit.DateChangedEventArgs e) {
			this.SetDateFromNative(e.Year, e.Month, e.DayOfMonth);
		}
		internal override void OnIconPropertyChanged(object sender, IconPropertyChangedArgs e) {
			if(e.IconType == IconType.Date) {
				UpdateDateIcon();
				return;
			}
			base.OnIconPropertyChanged(sender, e);
		}
		protected override void UpdateAll() {
			if(Control.IsDisposed())
				return;
			base.UpdateAll();
			UpdateDatePropertiesInRightOrder();
			UpdatePicker();
			// With a custom icon the date icon starts hidden; the UpdateDateIcon callback restores
			// visibility once the icon is assigned.
			if(Element.DateIcon != null)
				Control.DateIconVisible = false;
			else
				UpdateDateIconVisibility();
			UpdateDateIcon();
			UpdateDateIconClickListener();
			UpdateFormat();
			// IsPickerShown is pushed only when explicitly set, so an unset default does not call
			// HideDateDialog during setup.
			if(Element.IsSet(DateEdit.IsPickerShownProperty))
				UpdateDialogState();
			if(Element.IsSet(DateEdit.AutofillContentTypeProperty))
				UpdateAutofillHints();
		}
		void UpdateDatePropertiesInRightOrder() {
			// The bounds are sent before the date, and an unset Date is not pushed at all.
			UpdateMinDate();
			UpdateMaxDate();
			if(Element.IsSet(DateEdit.DateProperty))
				UpdateDate();
		}
		protected override void UpdateIconsColors() {
			base.UpdateIconsColors();
			UpdateDateIconColor();
		}
		protected override void UpdateDisabledIconsColor() {
			if(Control.IsDisposed())
				return;
			base.UpdateDisabledIconsColor();
			// Uses the appearance's disabled icon color, converted to an Android color int.
			Control.DisabledDateIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
		}
		void UpdateDate() {
			if(Control.IsDisposed())
				return;
			if(Element.Date.HasValue) {
				DateTime date = Element.Date.Value;
				// For example, March (month 3) is passed to the control as 2.
				int month = date.Month - 1;
				Control.SetCurrentDate(date.Year, month, date.Day);
			}
			else
				Control.ClearCurrentDate();
		}
		void UpdateMinDate() {
			if(Control.IsDisposed())
				return;
			int zeroBasedMonth = Element.MinDate.Month - 1;
			Control.SetMinDate(Element.MinDate.Year, zeroBasedMonth, Element.MinDate.Day);
		}
		void UpdateMaxDate() {
			if(Control.IsDisposed())
				return;
			int zeroBasedMonth = Element.MaxDate.Month - 1;
			Control.SetMaxDate(Element.MaxDate.Year, zeroBasedMonth, Element.MaxDate.Day);
		}
		void UpdateDateIcon() {
			if(Control.IsDisposed())
				return;
			UpdateIconCore(Element.DateIcon, d => {
				Control.DateIcon = d;
				UpdateDateIconVisibility();
			});
		}
		void UpdateDateIconClickListener() {
			if(Control.IsDisposed())
				return;
			// Null detaches the listener when the element has no date icon click handler.
			var listener = Controller.HasDateIconClickedHandler ? dateIconClickedListener : null;
			Control.SetDateIconClickedListener(listener);
		}
		void UpdateFormat() {
			if(Control.IsDisposed())
				return;
			// A null or empty format removes the formatter; either way the displayed date is
			// refreshed afterwards.
			if(!string.IsNullOrEmpty(Element.DisplayFormat)) {
				dateFormatter.FormatString = Element.DisplayFormat;
				dateFormatter.Element = Element;
				Control.Formatter = dateFormatter;
			}
			else
				Control.Formatter = null;
			Control.RefreshDisplayDate();
		}
		void UpdateDateIconVisibility() {
			if(Control.IsDisposed())
				return;
			Control.DateIconVisible = Element.IsDateIconVisible;
		}
		void UpdateDialogState() {
			if(Control.IsDisposed())
				return;
			if(Element.IsPickerShown)
				Control.ShowDateDialog();
			else
				Control.HideDateDialog();
		}
		void SetDateFromNative(int year, int zeroBasedMonth, int day) {
			SetDisplayTextFromNative();
			// A negative year from the control means the date was cleared, so Date becomes null.
			if(year > -1) {
				var realMonth = zeroBasedMonth + 1;
				// Only the day moves; the time of day is kept. If Date holds the 10th at 14:30 and
				// the control reports the 12th, the difference is two days and the result is the
				// 12th at 14:30. With Date null the default value has no time part, so the result
				// is midnight of the chosen day.
				var currentTime = Element.Date.GetValueOrDefault();
				var difference = new DateTime(year, realMonth, day) - currentTime.Date;
				var result = currentTime + difference;
				// The result is clamped into MinDate..MaxDate, so a clamped value takes the
				// bound's own time of day.
				if(result > Element.MaxDate)
					result = Element.MaxDate;
				else if(result < Element.MinDate)
					result = Element.MinDate;
				MauiReflection.IElementController.SetValueFromRenderer(Controller, DateEdit.DateProperty, result);
			}
			else
				MauiReflection.IElementController.SetValueFromRenderer(Controller, DateEdit.DateProperty, null);
		}
		void SetMinDateFromNative(int year, int zeroBasedMonth, int day) {
			var currentDate = Element.MinDate;
			var realMonth = zeroBasedMonth + 1;
			// The year, month and day come from the control; the hour through millisecond and the
			// Kind are kept from the old MinDate.
			currentDate = new DateTime(year, realMonth, day, currentDate.Hour, currentDate.Minute, currentDate.Second, currentDate.Millisecond, currentDate.Kind);
			MauiReflection.IElementController.SetValueFromRenderer(Controller, DateEdit.MinDateProperty, currentDate);
			// A new minimum past the maximum also moves the maximum up to it, keeping MinDate <=
			// MaxDate.
			if(Element.MaxDate < currentDate)
				MauiReflection.IElementController.SetValueFromRenderer(Controller, DateEdit.MaxDateProperty, currentDate);
		}
		void SetMaxDateFromNative(int year, int zeroBasedMonth, int day) {
			var currentDate = Element.MaxDate;
			var realMonth = zeroBasedMonth + 1;
			currentDate = new DateTime(year, realMonth, day, currentDate.Hour, currentDate.Minute, currentDate.Second, currentDate.Millisecond, currentDate.Kind);
			MauiReflection.IElementController.SetValueFromRenderer(Controller, DateEdit.MaxDateProperty, currentDate);
			// Mirror of the minimum case: a maximum below the minimum pulls the minimum down to
			// it.
			if(Element.MinDate > currentDate)
				MauiReflection.IElementController.SetValueFromRenderer(Controller, DateEdit.MinDateProperty, currentDate);
		}
		void UpdateDateIconColor() {
			if(Control.IsDisposed())
				return;
			Control.DateIconColor = (int)Element.ActualAppearance.DateIconColor.ToAndroidIconColorDX();
		}
		void UpdateAutofillHints() {
			if(Control.IsDisposed())
				return;
			// Autofill hints need API level 26 or later; older devices skip this.
			if(Control == null || (int)Build.VERSION.SdkInt < 26)
				return;
			string hint = Element.AutofillContentType.ToAutofillHints();
			Control.SetAutofillHints(hint);
			// An empty hint marks the view as not important for autofill.
			Control.ImportantForAutofill = string.IsNullOrEmpty(hint)
				? ImportantForAutofill.No
				: ImportantForAutofill.Yes;
		}
		void UpdatePicker() {
			if(Control.IsDisposed())
				return;
			// The native picker needs no listener, so the advanced one is detached and disposed;
			// otherwise the existing one is reused or created once.
			if(Element.UseNativePicker) {
				Control.DatePickerListener = null;
				advancedPickerListener?.Dispose();
				advancedPickerListener = null;
			}
			else
				Control.DatePickerListener = advancedPickerListener ?? (advancedPickerListener = new AdvancedDatePickerListener(Context, Element));
		}
	}
}
