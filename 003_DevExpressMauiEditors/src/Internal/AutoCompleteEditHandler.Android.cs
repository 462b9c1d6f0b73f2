/*
 * Bridges a DevExpress MAUI autocomplete element and the native Android AutoCompleteEdit.
 * ConnectHandler subscribes to the native filter-text, drop-down, item-selected and
 * query-submitted events and to the element's collection and text changes, and DisconnectHandler
 * removes those subscriptions. Element changes reach the native control through UpdateValue, which
 * picks one Update method by property name, while UpdateAll pushes every property at once. Native
 * changes go back to the element through Controller.SetValueFromRenderer. The element's
 * PropertyLocker is shared by both directions around writes of Text, IsDropDownOpen and
 * LoadingInProcess, and most steps first check that the native control is not disposed.
 */
using Android.Graphics;
using Android.Util;
using Android.Views;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android;
using System.Collections.Specialized;
using static DevExpress.Android.Editors.AutoCompleteEdit;

namespace DevExpress.Maui.Editors.Internal {
    public abstract class AutoCompleteEditBaseHandler<TVirtualView> : ItemsEditBaseHandler<TVirtualView, DevExpress.Android.Editors.AutoCompleteEdit> where TVirtualView : AutoCompleteEditBase {
        /// <summary>
        /// Controller is the element itself seen through IAutoCompleteEditController, so the cast
        /// assumes the element implements that interface.
        /// </summary>
        internal override IAutoCompleteEditController Controller => (IAutoCompleteEditController)Element;
        protected Locker Locker => Element.PropertyLocker;

        protected override DevExpress.Android.Editors.AutoCompleteEdit CreateNativeView() {
            return new DevExpress.Android.Editors.AutoCompleteEdit(Context);
        }
        protected override void ConnectHandler(DevExpress.Android.Editors.AutoCompleteEdit nativeView) {
            base.ConnectHandler(nativeView);
            Control.FilterTextChanged += OnControlTextChanged;
            Control.DropDownStateChanged += OnControlDropDownStateChanged;
            Control.ItemSelected += OnControlItemSelected;
            Control.QuerySubmitted += OnControlQuerySubmitted;
            // Collection changes are watched only to end the native loading indicator in automatic
            // mode, and element text changes only refresh the clear icon.
            Element.CollectionWrapper.CollectionChanged += OnCollectionChanged;
            Element.TextChanged += OnTextChanged;
        }
        protected override void DisconnectHandler(DevExpress.Android.Editors.AutoCompleteEdit nativeView) {
            base.DisconnectHandler(nativeView);
            Control.FilterTextChanged -= OnControlTextChanged;
            Control.ItemSelected -= OnControlItemSelected;
            Control.QuerySubmitted -= OnControlQuerySubmitted;
            Control.DropDownStateChanged -= OnControlDropDownStateChanged;
            Element.CollectionWrapper.CollectionChanged -= OnCollectionChanged;
            Element.TextChanged -= OnTextChanged;
        }

        public override void UpdateValue(string property) {
            if(Control.IsDisposed())
                return;

            // Names not matched here fall through to the base handler. A Text change also
            // re-applies IsDropDownOpen, so the native drop-down is shown or dismissed again after
            // the text is replaced.
            if(property == "DropDownBackgroundColor")
                UpdateDropDownBackgroundColor();
            else if(property == "Text") {
                UpdateText();
                UpdateIsDropDownOpen();
            } else if(property == "NoResultsFoundText")
                UpdateNoResultsFoundText();
            else if(property == "IsLoadingInProgress")
                UpdateIsLoadingInProcess();
            else if(property == "WaitIndicatorColor")
                UpdateWaitIndicatorColor();
            else if(property == "IsDropDownOpen")
                UpdateIsDropDownOpen();
            else if(property == "LoadingProgressMode")
                UpdateLoadingProgressMode();
            else if(property == "DropDownItemFontSize" || property == "DropDownItemFontAttributes" || property == "DropDownItemFontFamily")
                UpdateDropDownItemFont();
            else if(property == "DropDownItemPadding")
                UpdateDropDownItemPadding();
            else
                base.UpdateValue(property);
        }

        protected override void UpdateAll() {
            if(Control.IsDisposed())
                return;

            // Base properties are applied first, and Text is pushed before IsDropDownOpen, which
            // is the same order UpdateValue uses for a Text change.
            base.UpdateAll();
            UpdateText();
            UpdateNoResultsFoundText();
            UpdateAppearance();
            UpdateDropDownBackgroundColor();
            UpdateIsLoadingInProcess();
            UpdateIsDropDownOpen();
            UpdateLoadingProgressMode();
            UpdateWaitIndicatorColor();
        }

        protected virtual void UpdateAppearance() {
            UpdateDropDownItemFont();
            UpdateDropDownItemPadding();
        }

        void OnTextChanged(object sender, AutoCompleteEditTextChangedEventArgs e) {
            UpdateClearIconVisibility();
        }

        /// <summary>
        /// Handles native filter-text edits. Text and display text are copied to the element inside
        /// the locker, then the native reason is mapped to the element's reason, and TextChanged is
        /// raised outside the locker in every case.
        /// </summary>
        void OnControlTextChanged(object sender, TextChangedEventArgs e) {
            SetDisplayTextFromNative();
            Locker.DoLockedActionIfNotLocked(() => {
                if(Control.IsDisposed())
                    return;
                Controller.SetValueFromRenderer(AutoCompleteEdit.TextProperty, Control.Text);
                Controller.SetValueFromRenderer(AutoCompleteEdit.DisplayTextPropertyKey, Control.DisplayText);
            });
            // A reason outside the three checked values keeps the UserInput default but leaves
            // SelectedItem untouched. User input and programmatic changes clear SelectedItem,
            // because the text no longer comes from a chosen item, while ItemSelected keeps it.
            var reason = AutoCompleteEditTextChangeReason.UserInput;
            if(e.Reason == DXAutoCompleteTextChangeReason.UserInput) {
                reason = AutoCompleteEditTextChangeReason.UserInput;
                Controller.SetValueFromRenderer(AutoCompleteEdit.SelectedItemProperty, null);
            } else if(e.Reason == DXAutoCompleteTextChangeReason.ItemSelected) {
                reason = AutoCompleteEditTextChangeReason.ItemSelected;
            } else if(e.Reason == DXAutoCompleteTextChangeReason.ProgrammaticChange) {
                reason = AutoCompleteEditTextChangeReason.ProgrammaticChange;
                Controller.SetValueFromRenderer(AutoCompleteEdit.SelectedItemProperty, null);
            }
            Controller.SendTextChanged(reason);
        }

        void OnControlDropDownStateChanged(object sender, DropDownStateChangedEventArgs e) {
            Locker.DoLockedActionIfNotLocked(() => {
                Controller.SetValueFromRenderer(ItemsEditBase.IsDropDownOpenProperty, e.IsDropDownOpened);
            });
        }

        void OnControlItemSelected(object sender, ItemSelectedEventArgs e) {
            if(Control.IsDisposed())
                return;
            // When focus need not be kept, the editor loses focus and the soft keyboard is hidden.
            // The null-conditional call skips hiding if the input-method service cannot be
            // obtained.
            if(!Element.KeepFocusOnItemSelection) {
                Control.InternalEditor.ClearFocus();
                var inputMethodManager = Context.GetSystemService(global::Android.Content.Context.InputMethodService) as global::Android.Views.InputMethods.InputMethodManager;
                inputMethodManager?.HideSoftInputFromWindow(Control.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }

        void OnControlQuerySubmitted(object sender, QuerySubmittedEventArgs e) {
            // A null or empty query, such as submitting an empty box, raises no QuerySubmitted.
            if(e.QueryText is null || string.IsNullOrEmpty(e.QueryText.ToString()))
                return;
            Controller.SendQuerySubmited();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if(Control.IsDisposed())
                return;
            // In automatic mode, a change to the items ends loading, so the indicator is turned
            // off here and not by the element.
            if(Control.ManageLoadingAutomatically) {
                Control.LoadingInProcess = false;
            }
        }

        void UpdateText() {
            if(Control.IsDisposed())
                return;

            Locker.DoLockedActionIfNotLocked(() => {
                Control.Text = Element.Text;
            });
        }

        void UpdateNoResultsFoundText() {
            if(Control.IsDisposed())
                return;
            Control.NoResultsFoundText = Element.NoResultsFoundText;
        }

        /// <summary>
        /// The locker is held only when loading has stopped and the drop-down is closed, for
        /// example IsLoadingInProgress false and IsDropDownOpen false. If either is true, the
        /// native write runs unlocked. The write itself goes through ThreadUtils.RunSafe and checks
        /// disposal again inside.
        /// </summary>
        void UpdateIsLoadingInProcess() {
            if(!Element.IsLoadingInProgress && !Element.IsDropDownOpen) {
                Locker.Lock();
            }
            ThreadUtils.RunSafe(() => {
                if(Control.IsDisposed())
                    return;
                Control.LoadingInProcess = Element.IsLoadingInProgress;
            });
            if(!Element.IsLoadingInProgress && !Element.IsDropDownOpen) {
                Locker.Unlock();
            }
        }

        void UpdateIsDropDownOpen() {
            if(Control.IsDisposed())
                return;

            if(Element.IsDropDownOpen)
                Control.ShowDropDown();
            else
                Control.DismissDropDown(false);
        }

        void UpdateWaitIndicatorColor() {
            if(Control.IsDisposed())
                return;
            Control.WaitIndicatorColor = (int)Element.ActualAppearance.WaitIndicatorColor.ToAndroidColor();
        }

        void UpdateLoadingProgressMode() {
            if(Control.IsDisposed())
                return;
            // Only LoadingProgressMode.Auto lets the native control manage loading. Any other mode
            // sets false and leaves LoadingInProcess to follow the element's IsLoadingInProgress.
            Control.ManageLoadingAutomatically = Element.LoadingProgressMode == LoadingProgressMode.Auto;
        }

        void UpdateDropDownBackgroundColor() {
            if(Control.IsDisposed())
                return;

            Control.DropDownBackgroundColor = (int)Element.ActualAppearance.DropDownBackgroundColor.ToAndroidColor();
        }

        void UpdateDropDownItemFont() {
            if(Control.IsDisposed())
                return;

            // The font built from the drop-down item settings is applied to the no-results text.
            // If it equals the default font, the native size and typeface are cleared to null;
            // otherwise the size is set in scaled pixels.
            var actualFont = FontBuilder.CreateFont(Element.DropDownItemFontAttributes, Element.DropDownItemFontFamily, Element.ActualAppearance.DropDownItemFontSize);
            if(actualFont == Microsoft.Maui.Font.Default) {
                Control.NoResultsFoundTextSize = null;
                Control.NoResultsFoundTextTypeface = null;
            } else {
                var newTypeface = actualFont.ConvertToTypeface(Element);
                Control.NoResultsFoundTextTypeface = newTypeface;
                var textSize = actualFont.GetSize();
                Control.SetNoResultsFoundTextSize(ComplexUnitType.Sp, textSize);
            }
        }

        void UpdateDropDownItemPadding() {
            if(Control.IsDisposed())
                return;
            // Padding is applied in device-independent pixels only when the element reports it as
            // set. Otherwise the native padding is reset, so an unset Thickness is never pushed.
            if(Controller.IsDropDownItemPaddingSet()) {
                var padding = Element.DropDownItemPadding;
                Control.SetNoResultsFoundTextPaddingRelative(ComplexUnitType.Dip, (float)padding.Left, (float)padding.Top, (float)padding.Right, (float)padding.Bottom);
            } else {
                Control.ResetNoResultsFoundTextPadding();
            }
        }
    }
}
