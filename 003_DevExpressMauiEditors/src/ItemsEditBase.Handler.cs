/*
 * Generic Android handler base for editors that pick items from a collection. Setup builds a
 * collection-view owner through a subclass hook and hands it to the native control. Connect
 * subscribes to selection changes, which refresh the clear icon; disconnect detaches the owner and
 * unsubscribes. Item template, focus-keeping and keyboard changes are handled here, and every
 * other property goes to the base handler.
 */
using Android.Views;
using DevExpress.Android.Editors;
using System;
using DevExpress.Android.Editors.Popupmanagers;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;

namespace DevExpress.Maui.Editors {
    public abstract class ItemsEditBaseHandler<TVirtualView, TNativeView> : EditBaseHandler<TVirtualView, TNativeView>
        where TVirtualView : ItemsEditBase
        where TNativeView : DevExpress.Android.Editors.ItemsEditBase {
        /// <summary>
        /// Subclasses supply the owner object for the given element and MAUI context. It is created
        /// once per Setup.
        /// </summary>
        protected abstract ICollectionViewOwner GetCollectionViewOwnerWrapper(TVirtualView element, IMauiContext context);
        protected VisualElement CustomInternalEditor { get; set; }
        protected global::Android.Views.View NativeCustomInternalEditor { get; set; }
        protected ICollectionViewOwner CollectionViewOwner { get; private set;}
        /// <summary>
        /// The same owner instance is stored in CollectionViewOwner and given to the native
        /// control. UpdateClearIconVisibility later reads its HasValue.
        /// </summary>
        protected override void Setup() {
            base.Setup();
            CollectionViewOwner = GetCollectionViewOwnerWrapper(Element, MauiContext);
            Control.CollectionViewOwner = CollectionViewOwner;
        }
        protected override void ConnectHandler(TNativeView nativeView) {
            base.ConnectHandler(nativeView);
            Element.SelectionChanged += OnSelectionChanged;
        }
        protected override void DisconnectHandler(TNativeView nativeView) {
            // The native control's owner reference is cleared before base disconnect.
            Control.CollectionViewOwner = null;
            Element.SelectionChanged -= OnSelectionChanged;
            base.DisconnectHandler(nativeView);
        }
        /// <summary>
        /// Unlike the default branch, the three handled properties do not reach base.UpdateValue.
        /// </summary>
        public override void UpdateValue(string property) {
            switch(property) {
                case nameof(VirtualView.ItemTemplate):
                    OnItemTemplateChanged();
                    break;
                case nameof(VirtualView.KeepFocusOnItemSelection):
                    UpdateKeepFocusOnItemSelection();
                    break;
                case nameof(VirtualView.Keyboard):
                    UpdateKeyboard();
                    break;
                default:
                    base.UpdateValue(property);
                    break;
            }
        }
        /// <summary>
        /// Keyboard and focus settings are pushed after the base update, then the virtual view
        /// refreshes the collection appearance.
        /// </summary>
        protected override void UpdateAll() {
            base.UpdateAll();
            UpdateKeyboard();
            UpdateKeepFocusOnItemSelection();
            VirtualView.UpdateCollectionViewAppearance();
        }
        protected virtual void OnItemTemplateChanged() {
            Element.UpdateCollectionViewItemTemplate(false);
        }
        protected virtual void OnSelectionChanged(object sender, EventArgs e) {
            UpdateClearIconVisibility();
        }
        /// <summary>
        /// The icon is shown for Visible, or for VisibleWithText only while a value is selected;
        /// otherwise it is Gone. Example: VisibleWithText with nothing selected gives Gone and
        /// disabled. Visibility changes only when the icon has a drawable, but Enabled is always
        /// set, to true only when the control is enabled and a value exists.
        /// </summary>
        protected void UpdateClearIconVisibility() {
            if(Control.IsDisposed())
                return;
            bool isVisible = Element.ActualAppearance.ClearIconVisibility == IconVisibility.Visible || (Element.ActualAppearance.ClearIconVisibility == IconVisibility.VisibleWithText && CollectionViewOwner.HasValue);
            if(Control?.ClearImage?.Drawable != null)
                Control.ClearImage.Visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
            Control.ClearImage.Enabled = Control.Enabled && CollectionViewOwner.HasValue;
        }
        void UpdateKeepFocusOnItemSelection() {
            if(Control.IsDisposed())
                return;
            Control.KeepFocusOnItemSelection = Element.KeepFocusOnItemSelection;
        }
        /// <summary>
        /// The keyboard setting is converted to an Android input type.
        /// </summary>
        void UpdateKeyboard() {
            if (Control.IsDisposed())
                return;
            Control.InputType = Element.Keyboard.ToInputType();
        }
    }
}
