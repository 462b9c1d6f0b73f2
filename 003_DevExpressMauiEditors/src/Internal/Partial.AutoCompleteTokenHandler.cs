/*
 * Adapts the shared autocomplete handler to the token edit. The native view is created with
 * multiselection enabled and the submit icon hidden. The element's Chips view is hosted inside the
 * native control as its custom internal editor, and it is rebuilt when Chips changes and on every
 * full update.
 */
using DevExpress.Android.Editors;
using DevExpress.Android.Editors.Popupmanagers;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;

namespace DevExpress.Maui.Editors.Internal {
    public class AutoCompleteTokenEditHandler : AutoCompleteEditBaseHandler<AutoCompleteTokenEdit> {
        protected override DevExpress.Android.Editors.AutoCompleteEdit CreateNativeView() {
            var result = base.CreateNativeView();
            result.AllowMultiselection = true;
            result.SubmitIconVisibility = DXIconVisibility.Never;
            return result;
        }
        public override void UpdateValue(string property) {
            if(property == nameof(AutoCompleteTokenEdit.Chips))
                UpdateCustomInternalEditor();
            else
                base.UpdateValue(property);
        }
        protected override void UpdateAll() {
            base.UpdateAll();
            UpdateCustomInternalEditor();
        }
        protected override ICollectionViewOwner GetCollectionViewOwnerWrapper(AutoCompleteTokenEdit element, Microsoft.Maui.IMauiContext context) {
            return new AutoCompleteTokenEditCollectionViewOwnerWrapper(element, context);
        }
        void UpdateCustomInternalEditor() {
            if(Control.IsDisposed())
                return;
            // Each call wraps Chips in a new DXViewContainer and assigns it in place of the
            // previous one. Chips gets the element as its parent, so it sits in the element's
            // tree.
            CustomInternalEditor = Element.Chips;
            CustomInternalEditor.Parent = Element;
            NativeCustomInternalEditor = new DXViewContainer(Context, Element.Chips, null);
            Control.CustomInternalEditor = NativeCustomInternalEditor;
        }
    }
}
