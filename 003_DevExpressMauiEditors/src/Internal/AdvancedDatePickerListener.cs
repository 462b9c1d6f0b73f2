/*
 * Adapts a DateEdit's advanced picker dialog to the native IDateEditPickerListener interface, so
 * native code can open and close it. The constructor builds the dialog wrapper and a platform
 * handler for the wrapper's popup. Show and Dismiss forward to the wrapper, and disposal releases
 * the wrapper before disconnecting that handler.
 */
using System;
using Microsoft.Maui;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View;
using AndroidX.AppCompat.Widget;
using Android.Content;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Android.Text.Method;
using DevExpress.Maui.Core.Android;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Microsoft.Maui.Devices;
using Java.Lang;
using Android.Runtime;

namespace DevExpress.Maui.Editors.Internal {
    class AdvancedDatePickerListener : Java.Lang.Object, IDateEditPickerListener {
        readonly IPlatformViewHandler handler;
        internal AdvancedDateEditPickerDialogWrapper DialogWrapper { get; }

        public AdvancedDatePickerListener(global::Android.Content.Context context, DateEdit dateEdit) {
            DialogWrapper = new AdvancedDateEditPickerDialogWrapper(dateEdit);
            // The popup handler is kept so that Dispose can disconnect it after the wrapper is
            // disposed.
            handler = DialogWrapper.Popup.ToHandler();
        }

        public void Dismiss() {
            DialogWrapper.Dismiss();
        }

        public void Show() {
            DialogWrapper.Show();
        }

        protected override void Dispose(bool disposing) {
            // With disposing false this returns at once, so neither the wrapper nor the handler is
            // touched and base.Dispose is not reached.
            if(!disposing)
                return;

            DialogWrapper.Dispose();
            handler.DisconnectHandler();
            base.Dispose(disposing);
        }
    }
}
