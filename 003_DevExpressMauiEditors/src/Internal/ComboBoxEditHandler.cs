/*
 * Concrete handler for ComboBoxEdit that adds three things to the base combo box handler: the
 * picker show mode, the drop-down open state, and a custom internal editor built from a
 * DataTemplate and bound to the selected item. UpdateValue handles those properties and defers the
 * rest to the base. UpdateAll runs the base first, then applies the editor and display mode, and
 * also the drop-down state when it was set explicitly.
 */
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using DevExpress.Android.Editors.Popupmanagers;
using NativeItemsEditBase = DevExpress.Android.Editors.ItemsEditBase;

namespace DevExpress.Maui.Editors.Internal {
    public class ComboBoxEditHandler : ComboBoxEditBaseHandler<ComboBoxEdit> {
        public ComboBoxEditHandler() {
        }

        protected override bool RequiresInputModeChange => true;

        public override void UpdateValue(string property) {
            if(Control.IsDisposed())
                return;
            switch(property) {
                case "PickerShowMode":
                    // PickerShowMode swaps the content container controller, then re-runs the
                    // filter reset and the filter flags, because UpdateFilterEnabled reads
                    // ActualContentDisplayMode to set HasExternContainer.
                    UpdateContentDisplayMode();
                    UpdatePerformFiltering();
                    UpdateFilterEnabled();
                    return;
                case "SelectedItem":
                    // An existing custom editor is rebound to the new item; when the template
                    // depends on data the editor is rebuilt instead, and either way the display
                    // text is refreshed.
                    UpdateCustomInternalEditorBindingContext();
                    if(Element.IsCustomEditorTemplateDependentOnData())
                        UpdateCustomInternalEditor();
                    UpdateDisplayText();
                    return;
                case "IsDropDownOpen":
                    UpdateDropDownOpen();
                    return;
                case "DisplayItemTemplate":
                case "UseItemTemplateAsDisplayItemTemplate":
                    UpdateCustomInternalEditor();
                    return;
                default:
                    base.UpdateValue(property);
                    return;
            }
        }

        protected override void UpdateAll() {
            if(Control.IsDisposed())
                return;
            base.UpdateAll();
            UpdateCustomInternalEditor();
            UpdateContentDisplayMode();
            // Only an explicitly set IsDropDownOpen is pushed, so a full update does not show or
            // dismiss the drop-down on its own.
            if(Element.IsSet(ItemsEditBase.IsDropDownOpenProperty))
                UpdateDropDownOpen();
        }

        protected override void UpdateDisabledIconsColor() {
            if(Control.IsDisposed())
                return;
            base.UpdateDisabledIconsColor();
            Control.DisabledDropDownIconColor = (int)DXColorExtensions.ToAndroidIconColorDX(ActualAppearance.DisabledIconColor);
        }

        protected override ICollectionViewOwner GetCollectionViewOwnerWrapper(ComboBoxEdit element, IMauiContext context) {
            return new ComboBoxCollectionViewOwnerWrapper(element, context);
        }

        void UpdateContentDisplayMode() {
            if(Control.IsDisposed())
                return;
            // Any mode other than DropDown gets a ComboBoxContentContainerController, while
            // DropDown clears the controller with null.
            Control.ContentContainerController = Element.PickerShowMode != DropDownShowMode.DropDown ? new ComboBoxContentContainerController(Element) : null;
        }

        object GetBindingContextForCustomEditor() {
            return Element.SelectedItem;
        }

        void UpdateCustomInternalEditor() {
            if(Control.IsDisposed())
                return;
            DataTemplate template = Element.GetActualCustomInternalEditorTemplate();
            // With a template, a native view is requested for the selected item and enabled, and
            // its MAUI counterpart is kept in CustomInternalEditor so that later SelectedItem
            // changes can rebind it; without a template both references are cleared.
            if(template != null) {
                var templatedViewProvider = new TemplatedViewProvider(Element, template, true, Context);
                NativeCustomInternalEditor = templatedViewProvider.RequestView(GetBindingContextForCustomEditor());
                templatedViewProvider.EnableView(NativeCustomInternalEditor);
                CustomInternalEditor = templatedViewProvider.GetXamarinViewByNative(NativeCustomInternalEditor);
            } else {
                NativeCustomInternalEditor = null;
                CustomInternalEditor = null;
            }
            var nativeItemsEdit = (NativeItemsEditBase)Control;
            // The native editor is assigned only when the reference actually changes, so the
            // platform size recalculation runs only then.
            if(nativeItemsEdit.CustomInternalEditor != NativeCustomInternalEditor) {
                nativeItemsEdit.CustomInternalEditor = NativeCustomInternalEditor;
                MauiReflection.VisualElement.PlatformSizeChanged(Element);
            }
        }

        void UpdateDisplayText() {
            if(Control.IsDisposed())
                return;
            // The native control refreshes from the selected item, and its resulting display text
            // is then copied back to the element.
            Control.SelectedItemUpdated();
            SetDisplayTextFromNative();
        }

        void UpdateCustomInternalEditorBindingContext() {
            if(CustomInternalEditor != null)
                CustomInternalEditor.BindingContext = GetBindingContextForCustomEditor();
        }
    }
}
