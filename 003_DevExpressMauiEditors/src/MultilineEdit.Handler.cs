/*
 * Android handler for the multi-line text editor, built on the shared text-edit handler. It adds
 * minimum and maximum line counts and autofill hints, and forces the multi-line input flag onto
 * the keyboard type. Editor actions other than None or Unspecified are passed to the base
 * handling. UpdateValue and UpdateAll do nothing once the native control is disposed.
 */
using System.Windows.Input;
using Android.OS;
using Android.Runtime;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Android.Text;
using Android.Views.InputMethods;
using Microsoft.Maui.Platform;
using DevExpress.Maui.Editors.Android.Internal;

namespace DevExpress.Maui.Editors {
    public class MultilineEditHandler : TextEditBaseHandler<MultilineEdit, DevExpress.Android.Editors.MultilineEdit> {
        /// <summary>
        /// InputType is masked to its class. The plain text class gives None; any other class, such
        /// as number, gives Done. UpdateKeyboard changes InputType and then calls UpdateReturnType,
        /// which keeps this value in step.
        /// </summary>
        protected override ImeAction DefaultImeOptions {
            get {
                return (Control.InputType & InputTypes.MaskClass) == InputTypes.ClassText ? ImeAction.None : ImeAction.Done;
            }
        }
        protected override DevExpress.Android.Editors.MultilineEdit CreateNativeView() {
            return new DevExpress.Android.Editors.MultilineEdit(Context);
        }
        public override void UpdateValue(string property) {
            if (Control.IsDisposed())
                return;
            switch(property) {
                case nameof(VirtualView.MinLineCount):
                    UpdateMinLineCount();
                    break;
                case nameof(VirtualView.MaxLineCount):
                    UpdateMaxLineCount();
                    break;
                case nameof(VirtualView.AutofillContentType):
                    UpdateAutofillHints();
                    break;
                default:
                    base.UpdateValue(property);
                    break;
            }

        }
        /// <summary>
        /// Autofill is applied only when AutofillContentType was explicitly set, so an unset
        /// property leaves the native autofill state untouched.
        /// </summary>
        protected override void UpdateAll() {
            if (Control.IsDisposed())
                return;
            base.UpdateAll();
            UpdateMinLineCount();
            UpdateMaxLineCount();
            if (VirtualView.IsSet(MultilineEdit.AutofillContentTypeProperty))
                UpdateAutofillHints();
        }
        void UpdateMinLineCount() {
            if (Control.IsDisposed())
                return;
            Control.MinLineCount = Element.MinLineCount;
        }
        void UpdateMaxLineCount() {
            if (Control.IsDisposed())
                return;
            Control.MaxLineCount = Element.MaxLineCount;
        }
        /// <summary>
        /// The autofill APIs used here exist from Android API level 26. On older versions nothing
        /// is set.
        /// </summary>
        void UpdateAutofillHints() {
            if (Control.IsDisposed())
                return;
            if (Control == null || (int)Build.VERSION.SdkInt < 26) return;
            var hint = Element.AutofillContentType.ToAutofillHints();
            Control.SetAutofillHints(new[] { hint });
            // A null or empty hint marks the view as not important for autofill; any other hint
            // marks it as important.
            Control.ImportantForAutofill = string.IsNullOrEmpty(hint) ? global::Android.Views.ImportantForAutofill.No : global::Android.Views.ImportantForAutofill.Yes;
        }
        /// <summary>
        /// The multi-line flag is OR-ed onto whatever input type the keyboard maps to. The return
        /// type is refreshed afterwards because the default IME action depends on the new input
        /// type.
        /// </summary>
        protected override void UpdateKeyboard() {
            if(Control.IsDisposed())
                return;
            Control.InputType = Element.Keyboard.ToInputType() | InputTypes.TextFlagMultiLine;
            UpdateReturnType();
        }
        /// <summary>
        /// None and Unspecified return false without reaching the base handler, so they are
        /// reported as not consumed.
        /// </summary>
        protected override bool OnEditorAction([GeneratedEnum] ImeAction actionId) {
            return actionId != ImeAction.None && actionId != ImeAction.Unspecified && base.OnEditorAction(actionId);
        }
    }
}
