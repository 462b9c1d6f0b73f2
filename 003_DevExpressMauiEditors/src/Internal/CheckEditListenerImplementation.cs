/*
 * Receives value-change callbacks from the Android check editor and writes the converted nullable
 * bool into the element's IsChecked property, gated by a Locker supplied by whoever creates this
 * listener.
 */
namespace DevExpress.Maui.Editors.Internal {
	using System;
	using DevExpress.Android.Editors;
	using DevExpress.Maui.Core.Android.Internal;
	using DevExpress.Maui.Core.Internal;
	using DevExpress.Maui.Editors;
	using Microsoft.Maui.Controls;
	using DevExpress.Maui.Controls.Internal.Keyboard;
	using DevExpress.Maui.Core.Internal.KeyboardSupport;
	class CheckEditListenerImplementation : Java.Lang.Object, DevExpress.Android.Editors.CheckEdit.IListener {
		readonly Element element;
		readonly Locker locker;
		public CheckEditListenerImplementation(Element element, Locker locker) {
			this.element = element;
			this.locker = locker;
		}
		public void OnValueChanged([global::Android.Runtime.GeneratedEnumAttribute] DXCheckEditValue newValue) {
			// The write happens only inside DoIfNotLocked on the shared locker, so the code
			// holding that locker controls when native changes reach IsChecked.
			locker.DoIfNotLocked(() => {
				MauiReflection.Element.SetValueFromRenderer(element, DevExpress.Maui.Editors.CheckEdit.IsCheckedProperty, ValueConverters.ToNullableBool(newValue));
			});
		}
	}
}
