/*
 * Connects a password editor element to the Android native password editor, adding the show/hide
 * password icon, its visibility and color, and autofill hints on top of the shared text editor
 * handling. UpdateAll applies the initial state, while UpdateValue and OnIconPropertyChanged
 * re-apply single pieces when properties or icon resources change. Unknown properties go to the
 * base handler.
 */
using Android.Graphics.Drawables;
using DevExpress.Android.Editors;
using DevExpress.Maui.Controls.Android.Internal;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Android.OS;
using Android.Views;
using Microsoft.Maui.Controls.Internals;
using TEView = DevExpress.Maui.Editors.PasswordEdit;
using TNative = DevExpress.Android.Editors.PasswordEdit;

namespace DevExpress.Maui.Editors.Internal {
	public class PasswordEditHandler : TextEditBaseHandler<TEView, TNative> {
		protected override TNative CreateNativeView() {
			return new TNative(Context);
		}
		public override void UpdateValue(string property) {
			if(Control.IsDisposed())
				return;
			switch(property) {
				case nameof(TEView.ShowPasswordIcon):
				case nameof(TEView.HidePasswordIcon):
					UpdatePasswordIcon();
					break;
				case nameof(TEView.PasswordIconVisibility):
					UpdatePasswordIconVisibility();
					break;
				case nameof(TEView.PasswordIconColor):
					UpdatePasswordIconColor();
					break;
				case nameof(TEView.AutofillContentType):
					UpdateAutofillHints();
					break;
				default:
					base.UpdateValue(property);
					break;
			}
		}
		internal override void OnIconPropertyChanged(object sender, IconPropertyChangedArgs e) {
			switch(e.IconType) {
				case IconType.HidePassword:
				case IconType.ShowPassword:
					UpdatePasswordIcon();
					break;
				default:
					base.OnIconPropertyChanged(sender, e);
					break;
			}
		}
		protected override void UpdateAll() {
			if(Control.IsDisposed())
				return;
			base.UpdateAll();
			// A custom show icon hides the native icon until UpdatePasswordIcon's callback assigns
			// the drawable and restores the configured visibility.
			if(Element.ShowPasswordIcon != null)
				Control.PasswordIconVisibility = DXIconVisibility.Never;
			else UpdatePasswordIconVisibility();
			UpdatePasswordIcon();
			// Autofill hints are applied only when the property was set explicitly, leaving native
			// defaults otherwise.
			if(Element.IsSet(TEView.AutofillContentTypeProperty))
				UpdateAutofillHints();
		}
		protected override void UpdateIconsColors() {
			if(Control.IsDisposed())
				return;
			base.UpdateIconsColors();
			UpdatePasswordIconColor();
		}
		protected override void UpdateDisabledIconsColor() {
			if(Control.IsDisposed())
				return;
			base.UpdateDisabledIconsColor();
			Control.DisabledPasswordIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
		}
		void UpdatePasswordIcon() {
			if(Control.IsDisposed())
				return;
			// d1 is the show icon and d2 the hide icon. If both are null the icon is cleared, and
			// if only one exists it is used for both states. Otherwise a state list shows d2 in
			// the checked state and d1 by default.
			UpdateIconCore(Element.ShowPasswordIcon, Element.HidePasswordIcon, (d1, d2) => {
				if(d1 == null && d2 == null) {
					Control.PasswordVisibilityIcon = null;
					UpdatePasswordIconVisibility();
					return;
				}
				if(d1 == null) {
					Control.PasswordVisibilityIcon = d2;
					UpdatePasswordIconVisibility();
					return;
				}
				if(d2 == null) {
					Control.PasswordVisibilityIcon = d1;
					UpdatePasswordIconVisibility();
					return;
				}
				var stateListDrawable = new StateListDrawable();
				stateListDrawable.AddState(Constants.CheckedState, d2);
				stateListDrawable.AddState(Constants.DefaultState, d1);
				Control.PasswordVisibilityIcon = stateListDrawable;
				UpdatePasswordIconVisibility();
			});
		}
		void UpdatePasswordIconVisibility() {
			if(Control.IsDisposed())
				return;
			Control.PasswordIconVisibility = Element.PasswordIconVisibility.ToAndroid();
			MauiReflection.VisualElement.PlatformSizeChanged(Element);
		}
		void UpdatePasswordIconColor() {
			if(Control.IsDisposed())
				return;
			Control.PasswordIconColor = (int)Element.ActualAppearance.PasswordIconColor.ToAndroidIconColorDX();
		}
		void UpdateAutofillHints() {
			if(Control.IsDisposed())
				return;
			// The autofill APIs used below require Android API level 26 or later.
			if(Control == null || (int)Build.VERSION.SdkInt < 26)
				return;
			string autofillHints = Element.AutofillContentType.ToAutofillHints();
			Control.SetAutofillHints(new[] { autofillHints });
			// An empty hint string marks the field as unimportant for autofill, and any hint marks
			// it important.
			Control.ImportantForAutofill = string.IsNullOrEmpty(autofillHints) ? ImportantForAutofill.No : ImportantForAutofill.Yes;
		}
	}
}
