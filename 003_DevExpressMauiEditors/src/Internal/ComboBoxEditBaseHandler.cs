/*
 * Abstract MAUI handler that maps a ComboBoxEditBase virtual view onto the native Android
 * ComboBoxEdit. Setup installs the item formatter and subscribes to the native drop-down and
 * filter-text events. ConnectHandler subscribes to the element's formatter and filter-text events,
 * and DisconnectHandler removes both sets and releases native resources. UpdateValue sends each
 * known property name to its own updater and passes the rest to the base handler, while UpdateAll
 * applies everything at once. Typed text flows through the element's data provider and back into
 * FilterText, and a Locker keeps IsDropDownOpen and the native drop-down state from echoing into
 * each other.
 */
using System;
using Android.Graphics.Drawables;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using NativeComboBoxEdit = DevExpress.Android.Editors.ComboBoxEdit;
using NativeItemsEditBase = DevExpress.Android.Editors.ItemsEditBase;
using NativeDropDownStateChangedEventArgs = DevExpress.Android.Editors.DropDownStateChangedEventArgs;
using NativeFilterTextChangedEventArgs = DevExpress.Android.Editors.ComboBoxEdit.FilterTextChangedEventArgs;

namespace DevExpress.Maui.Editors.Internal {
    public abstract class ComboBoxEditBaseHandler<TVirtualView> : ItemsEditBaseHandler<TVirtualView, NativeComboBoxEdit> where TVirtualView : ComboBoxEditBase {
        /// <summary>
        /// Shared by UpdateDropDownOpen and OnDropDownStateChange: while one of them runs its
        /// action under the lock, the other's action is skipped, so pushing state in one direction
        /// does not bounce straight back.
        /// </summary>
        Locker DropDownPropertyLocker { get; } = new Locker();

        protected ComboBoxEditBaseHandler() {
        }

        protected override void Setup() {
            base.Setup();
            Control.Formatter = new ItemFormatterWrapper(Element.ItemFormatter);
            Control.DropDownStateChange += OnDropDownStateChange;
            Control.FilterTextChanged += OnFilterTextChanged;
        }

        protected override void ConnectHandler(NativeComboBoxEdit nativeView) {
            base.ConnectHandler(nativeView);
            Element.ItemFormatterChanged += OnElementItemFormatterChanged;
            Element.FilterTextChanged += OnVirtualFilterTextChanged;
        }

        protected override void DisconnectHandler(NativeComboBoxEdit nativeView) {
            base.DisconnectHandler(nativeView);
            // Control and Element are each checked, because either may already be null at
            // disconnection, and each set of handlers is removed independently.
            if(Control != null) {
                Control.DropDownStateChange -= OnDropDownStateChange;
                Control.FilterTextChanged -= OnFilterTextChanged;
                Control.ReleaseResources();
            }
            if(Element != null) {
                Element.ItemFormatterChanged -= OnElementItemFormatterChanged;
                Element.FilterTextChanged -= OnVirtualFilterTextChanged;
            }
        }

        protected override NativeComboBoxEdit CreateNativeView() {
            return new NativeComboBoxEdit(Context);
        }

        public override void UpdateValue(string property) {
            // The updaters return early once the native control is disposed, since property
            // changes can still arrive after teardown.
            if(Control.IsDisposed())
                return;
            switch(property) {
                // The filter is cleared first when filtering is not effectively enabled, and then
                // the enabled flag and container mode are pushed to the native control.
                case "IsFilterEnabled":
                    UpdatePerformFiltering();
                    UpdateFilterEnabled();
                    return;
                case "IsDropDownIconVisible":
                    UpdateIsDropDownIconVisible();
                    return;
                case "DropDownIcon":
                    UpdateDropDownIcon();
                    return;
                case "DropDownIconColor":
                    UpdateDropDownIconColor();
                    return;
                case "DropDownBackgroundColor":
                    UpdateDropDownBackgroundColor();
                    return;
                case "FilterText":
                    UpdateFilterText();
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
            UpdateFilterEnabled();
            // A custom DropDownIcon hides the native icon for now; UpdateDropDownIcon at the end
            // assigns the icon, and its callback then re-applies IsDropDownIconVisible.
            if(Element.DropDownIcon != null)
                Control.DropDownIconVisible = false;
            else
                UpdateIsDropDownIconVisible();
            // Filter text is restored only when filtering is effectively on and FilterText was
            // explicitly set; in that case UpdatePerformFiltering does nothing, because
            // ActualIsFilterEnabled is true.
            if(Element.ActualIsFilterEnabled && Element.IsSet(ComboBoxEditBase.FilterTextProperty)) {
                UpdatePerformFiltering();
                UpdateFilterText();
            }
            UpdateDropDownBackgroundColor();
            UpdateDropDownIcon();
        }

        internal override void OnIconPropertyChanged(object sender, IconPropertyChangedArgs e) {
            // Only DropDown icon changes are handled here; every other icon type goes to the base
            // handler.
            if(e.IconType == IconType.DropDown) {
                UpdateDropDownIcon();
                return;
            }
            base.OnIconPropertyChanged(sender, e);
        }

        protected override void UpdateIconsColors() {
            base.UpdateIconsColors();
            UpdateDropDownIconColor();
        }

        protected override void OnSelectionChanged(object sender, EventArgs e) {
            if(Control.IsDisposed())
                return;
            // After the base handling, the native items editor is notified of the selection
            // change.
            base.OnSelectionChanged(sender, e);
            ((NativeItemsEditBase)Control).HandleSelectionChanged();
        }

        /// <summary>
        /// Native typing path: the clear icon is refreshed, then the typed text (null when the
        /// native text is null) filters the data and is written back into FilterText.
        /// </summary>
        protected virtual void OnFilterTextChanged(object sender, NativeFilterTextChangedEventArgs e) {
            UpdateClearIconVisibility();
            PerformFiltering(e.FilterText?.ToString());
        }

        protected void UpdateDropDownOpen() {
            if(Control.IsDisposed())
                return;
            // Opening only shows the native drop-down; closing first restores the collection
            // view's unfiltered items source and then dismisses the native drop-down.
            DropDownPropertyLocker.DoLockedActionIfNotLocked(() => {
                if(Element.IsDropDownOpen) {
                    Control.ShowDropDown();
                    return;
                }
                ClearTextFilter();
                ((NativeItemsEditBase)Control).DismissDropDown(false);
            });
        }

        protected void UpdateFilterEnabled() {
            if(Control.IsDisposed())
                return;
            Control.FilterEnabled = Element.IsFilterEnabled;
            // HasExternContainer is true whenever ActualContentDisplayMode has a value, so a
            // display-mode change must be followed by this call.
            Control.HasExternContainer = Element.ActualContentDisplayMode.HasValue;
        }

        protected void UpdatePerformFiltering() {
            // When filtering is not effectively enabled, passing null clears both the provider's
            // filter and FilterText.
            if(!Element.ActualIsFilterEnabled)
                PerformFiltering(null);
        }

        void PerformFiltering(string constraint) {
            // The constraint is applied to the data provider first, then stored into FilterText
            // through SetValueFromRenderer so that the element property follows the native text.
            Element.DataProvider.ApplyFilterText(constraint);
            MauiReflection.IElementController.SetValueFromRenderer(Controller, ComboBoxEditBase.FilterTextProperty, constraint);
        }

        void UpdateIsDropDownIconVisible() {
            if(Control.IsDisposed())
                return;
            Control.DropDownIconVisible = Element.IsDropDownIconVisible;
            // Showing or hiding the icon changes the control's measured size, so the element is
            // told its platform size changed.
            MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }

        void UpdateDropDownIcon() {
            if(Control.IsDisposed())
                return;
            UpdateIconCore(Element.DropDownIcon, (Drawable icon) => {
                Control.DropDownIcon = icon;
                UpdateIsDropDownIconVisible();
            });
        }

        void UpdateDropDownIconColor() {
            if(Control.IsDisposed())
                return;
            Control.DropDownIconColor = (int)DXColorExtensions.ToAndroidIconColorDX(Element.ActualAppearance.DropDownIconColor);
        }

        void OnVirtualFilterTextChanged(object sender, FilterTextChangedEventArgs e) {
            UpdateClearIconVisibility();
        }

        void OnDropDownStateChange(object sender, NativeDropDownStateChangedEventArgs e) {
            // Mirrors a native open or close into IsDropDownOpen; if that property change reaches
            // UpdateDropDownOpen while this runs, the lock skips it, so the native popup is not
            // shown or dismissed again.
            DropDownPropertyLocker.DoLockedActionIfNotLocked(() => {
                MauiReflection.IElementController.SetValueFromRenderer(Controller, ItemsEditBase.IsDropDownOpenProperty, e.IsDropDownOpened);
            });
        }

        void ClearTextFilter() {
            var collectionView = Element.CollectionView;
            // Without a collection view there is no filtered items source to reset.
            if(collectionView == null)
                return;
            collectionView.ItemsSource = Element.CollectionWrapper.Collection;
        }

        void UpdateFilterText() {
            if(Control.IsDisposed())
                return;
            // The element's FilterText becomes the native editor's text.
            Control.Text = Element.FilterText;
        }

        void OnElementItemFormatterChanged(object sender, EventArgs e) {
            if(Control.IsDisposed())
                return;
            // After a formatter change the native display text is recomputed and then copied back
            // to the element.
            Control.RefreshDisplayText();
            SetDisplayTextFromNative();
        }

        void UpdateDropDownBackgroundColor() {
            if(Control.IsDisposed())
                return;
            // The appearance color is converted to an Android color int for the native property.
            Control.DropDownBackgroundColor = (int)DXColorExtensions.ToAndroidColor(Element.ActualAppearance.DropDownBackgroundColor);
        }
    }
}
