/*
 * Connects a MAUI AutoCompleteEdit element to a native Android autocomplete view. Element property
 * changes go through UpdateValue to one update method per property, and each method writes the
 * value into the native control. Selection changes in the native control flow back into the
 * element's CursorPosition, SelectionStart and SelectionLength while the locker is held, so the
 * write-back does not start another native update. UpdateAll applies every value at once, and it
 * marks explicitly set cursor or selection values as pending so that native selection events don't
 * overwrite them. Most update methods stop when the native control is disposed, and updates that
 * change the size of the affixes or the submit icon ask MAUI to measure again.
 */
using System;
using DevExpress.Android.Editors;
using DevExpress.Android.Editors.ComboBoxEdit;
using DevExpress.Android.Editors.Popupmanagers;
using DevExpress.Maui.Controls.Android.Internal;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using DevExpress.Maui.Editors.Internal;

namespace DevExpress.Maui.Editors.Internal {
    public class AutoCompleteEditHandler : AutoCompleteEditBaseHandler<AutoCompleteEdit> {
        /// <summary>
        /// This is true only while a CursorPosition that was explicitly set on the element is being
        /// applied. While it is true, OnControlSelectionChanged does not write CursorPosition back.
        /// UpdateCursorPosition clears it in a finally block, even when the position could not be
        /// applied.
        /// </summary>
        bool cursorPositionChangePending;
        /// <summary>
        /// This works like cursorPositionChangePending, but for SelectionStart and SelectionLength.
        /// UpdateSelection clears it.
        /// </summary>
        bool selectionChangePending;
        protected override global::Android.Views.InputMethods.ImeAction DefaultImeOptions => global::Android.Views.InputMethods.ImeAction.Search;
        protected override bool RequiresInputModeChange { get { return true; } }
        /// <summary>
        /// The formatter wraps the ItemFormatter that the element holds at connect time.
        /// DisconnectHandler removes both event subscriptions made here.
        /// </summary>
        protected override void ConnectHandler(DevExpress.Android.Editors.AutoCompleteEdit nativeView) {
            base.ConnectHandler(nativeView);
            Control.Formatter = new ItemFormatterWrapper(Element.ItemFormatter);
            Control.SelectionChanged += OnControlSelectionChanged;
            Element.SelectedItemChanged += OnElementCommitSuggestion;
        }
        protected override void DisconnectHandler(DevExpress.Android.Editors.AutoCompleteEdit nativeView) {
            base.DisconnectHandler(nativeView);
            Control.SelectionChanged -= OnControlSelectionChanged;
            // This also drops the native view's reference to the collection view owner wrapper.
            Control.CollectionViewOwner = null;
            Element.SelectedItemChanged -= OnElementCommitSuggestion;
        }
        /// <summary>
        /// SelectionStart and SelectionLength share one update because the native selection needs
        /// both values. The three affix font properties combine into one font, and both drop-down
        /// text colors go into a single ColorStateList. Any other property name goes to the base
        /// handler.
        /// </summary>
        public override void UpdateValue(string property) {
            if(Control.IsDisposed())
                return;
            switch(property) {
                case nameof(AutoCompleteEdit.DropDownItemTextColor):
                case nameof(AutoCompleteEdit.DropDownSelectedItemTextColor):
                    UpdateItemTextTint();
                    break;
                case nameof(AutoCompleteEdit.SubmitIcon):
                    UpdateSubmitIcon();
                    break;
                case nameof(AutoCompleteEdit.SubmitIconVisibility):
                    UpdateSubmitIconVisibility();
                    break;
                case nameof(AutoCompleteEdit.SubmitIconColor):
                    UpdateSubmitIconColor();
                    break;
                case nameof(AutoCompleteEdit.CursorPosition):
                    UpdateCursorPosition();
                    break;
                case nameof(AutoCompleteEdit.SelectionLength):
                case nameof(AutoCompleteEdit.SelectionStart):
                    UpdateSelection();
                    break;
                case nameof(AutoCompleteEdit.Prefix):
                    UpdatePrefix();
                    break;
                case nameof(AutoCompleteEdit.Suffix):
                    UpdateSuffix();
                    break;
                case nameof(AutoCompleteEdit.AffixIndent):
                    UpdateAffixIndent();
                    break;
                case nameof(AutoCompleteEdit.AffixColor):
                    UpdateAffixColor();
                    break;
                case nameof(AutoCompleteEdit.DisabledAffixColor):
                    UpdateDisabledAffixColor();
                    break;
                case nameof(AutoCompleteEdit.AffixFontFamily):
                case nameof(AutoCompleteEdit.AffixFontAttributes):
                case nameof(AutoCompleteEdit.AffixFontSize):
                    UpdateAffixFont();
                    break;
                default:
                    base.UpdateValue(property);
                    break;
            }
        }
        /// <summary>
        /// These hold the native control's own affix typeface and pixel size. They are captured the
        /// first time a non-default affix font is applied, and they are used to restore that font
        /// later. A size of 0 means nothing has been captured yet.
        /// </summary>
        float defaultAffixFontTextSize;
        global::Android.Graphics.Typeface defaultAffixTextTypeface;
        protected override void UpdateAll() {
            if(Control.IsDisposed())
                return;
            base.UpdateAll();
            // When a custom SubmitIcon is set, visibility stays Never until the callback in
            // UpdateSubmitIcon assigns the drawable and reapplies the element's
            // SubmitIconVisibility.
            if(Element.SubmitIcon != null)
                Control.SubmitIconVisibility = DXIconVisibility.Never;
            else
                UpdateSubmitIconVisibility();
            UpdateSubmitIcon();
            // Only values that were explicitly set are pushed to the native control. The flag is
            // raised before the push, so selection events that the native control raises during
            // the push leave the element's value alone.
            this.cursorPositionChangePending = Element.IsSet(AutoCompleteEdit.CursorPositionProperty);
            if(this.cursorPositionChangePending)
                UpdateCursorPosition();
            this.selectionChangePending = (Element.IsSet(AutoCompleteEdit.SelectionStartProperty) || Element.IsSet(AutoCompleteEdit.SelectionLengthProperty));
            if(selectionChangePending)
                UpdateSelection();
            UpdatePrefix();
            UpdateSuffix();
            UpdateAffixFont();
            UpdateAffixIndent();
            UpdateAffixColor();
            UpdateDisabledAffixColor();
        }
        protected override void UpdateIconsColors() {
            base.UpdateIconsColors();
            UpdateSubmitIconColor();
        }
        protected override void UpdateDisabledIconsColor() {
            if(Control.IsDisposed())
                return;
            base.UpdateDisabledIconsColor();
            // The disabled submit icon uses the same DisabledIconColor as the other icons.
            Control.DisabledSubmitIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
        }
        protected override void OnItemTemplateChanged() {
            base.OnItemTemplateChanged();
            // A new item template rebuilds the appearance, and this includes the tint of the
            // drop-down item text.
            UpdateAppearance();
        }
        protected override ICollectionViewOwner GetCollectionViewOwnerWrapper(AutoCompleteEdit element, Microsoft.Maui.IMauiContext context) {
            return new AutoCompleteCollectionViewOwnerWrapper(element, context);
        }
        protected override void UpdateAppearance() {
            base.UpdateAppearance();
            UpdateItemTextTint();
        }
        void UpdateAffixColor() {
            if(Control.IsDisposed())
                return;
            Control.AffixColor = (int)Element.ActualAppearance.AffixColor.ToAndroidColor();
        }
        void UpdateAffixFont() {
            if(Control.IsDisposed())
                return;
            var font = FontBuilder.CreateFont(Element.AffixFontAttributes, Element.AffixFontFamily, Element.ActualAppearance.AffixFontSize);
            // The native control is left untouched when the font is Default and no custom font was
            // ever applied.
            if(font == Microsoft.Maui.Font.Default && this.defaultAffixFontTextSize == 0)
                return;
            // On the first custom font, the native defaults are saved before they are overwritten.
            if(this.defaultAffixFontTextSize == 0) {
                this.defaultAffixTextTypeface = Control.AffixTypeface;
                this.defaultAffixFontTextSize = Control.AffixTextSize;
            }
            // When the font returns to Default, the saved typeface and pixel size are restored. A
            // custom font is applied in Sp with the size taken from the font. For example, setting
            // a custom font saves the defaults and applies it, and clearing it restores the saved
            // values.
            if(font == Microsoft.Maui.Font.Default) {
                Control.AffixTypeface = this.defaultAffixTextTypeface;
                Control.SetAffixTextSize(global::Android.Util.ComplexUnitType.Px, this.defaultAffixFontTextSize);
            } else {
                Control.AffixTypeface = font.ConvertToTypeface(Element);
                Control.SetAffixTextSize(global::Android.Util.ComplexUnitType.Sp, font.GetSize());
            }
            // The affix size changes the width of the editor, so MAUI must measure it again.
            MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }
        void UpdateAffixIndent() {
            if(Control.IsDisposed())
                return;
            Control.SetAffixIndent((float)Element.ActualAppearance.AffixIndent, global::Android.Util.ComplexUnitType.Dip);
            MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }
        void UpdateDisabledAffixColor() {
            if(Control.IsDisposed())
                return;
            Control.DisabledAffixColor = (int)Element.ActualAppearance.DisabledAffixColor.ToAndroidColor();
        }
        void OnControlSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Holding the lock makes UpdateCursorPosition and UpdateSelection skip their work when
            // SetValueFromRenderer triggers them, so the value just read from the native control
            // is not pushed back to it.
            Locker.DoLockedAction(() => {   
                var cursolrPosition = Element.CursorPosition;
                var selStart = e.SelStart;
                var selEnd = e.SelEnd;
                int selLength;
                // A backward selection is normalized. For example, SelStart 7 and SelEnd 3 become
                // selStart 3 and selLength 4. The cursor position is taken as the start of the
                // selection, not the end.
                if(selEnd < selStart) {
                    selLength = selStart - selEnd;
                    selStart = selEnd;
                } else {
                    selLength = selEnd - selStart;
                }
                // Each property is written only when it differs from the element's value and is
                // not pending.
                if(!this.cursorPositionChangePending && selStart != cursolrPosition)
                    Controller.SetValueFromRenderer(AutoCompleteEdit.CursorPositionProperty, selStart);
                if(!this.selectionChangePending && selStart != Element.SelectionStart)
                    Controller.SetValueFromRenderer(AutoCompleteEdit.SelectionStartProperty, selStart);
                if(!this.selectionChangePending && selLength != Element.SelectionLength)
                    Controller.SetValueFromRenderer(AutoCompleteEdit.SelectionLengthProperty, selLength);
            });
        }
        void UpdateCursorPosition() {
            Locker.DoIfNotLocked(() => {
                try {
                    if(Control.IsDisposed())
                        return;
                    // The caret is placed only when RequestFocus succeeds. SetSelection with one
                    // argument collapses any selection at that position.
                    if(Element != null && Control.RequestFocus()) {
                        var position = Element.CursorPosition;
                        Control.SetSelection(position);
                    }
                } finally {
                    this.cursorPositionChangePending = false;
                }
            });
        }
        void UpdateSelection() {
            Locker.DoIfNotLocked(() => {
                try {
                    SetSelection(Element.SelectionStart, Element.SelectionLength);
                } finally {
                    this.selectionChangePending = false;
                }
            });
        }
        void SetSelection(int start, int length) {
            if(Control.IsDisposed())
                return;
            // A length of int.MaxValue becomes an end of -1, so start + length is never computed
            // for it. That sum would wrap past int.MaxValue for any positive start. For example,
            // start 2 and length 3 give end 5. A read-only element keeps its native selection
            // unchanged.
            int end = length != int.MaxValue ? start + length : -1;
            if(!Element.IsReadOnly)
                Control.SetSelection(start, end);
        }
        void UpdateItemTextTint() {
            if(Control.IsDisposed())
                return;
            // A ColorStateList takes the first state set that matches, so ActivatedState must come
            // before DefaultState for activated items to get the selected text color.
            var tintList = new global::Android.Content.Res.ColorStateList(new int[][] { DevExpress.Maui.Editors.Android.Internal.Constants.ActivatedState, DevExpress.Maui.Editors.Android.Internal.Constants.DefaultState },
                new int[] { (int)Element.ActualAppearance.DropDownSelectedItemTextColor.ToAndroidColor(), (int)Element.ActualAppearance.DropDownItemTextColor.ToAndroidColor() });
            Control.NoResultsFoundTextTint = tintList;
        }
        void UpdateSubmitIcon() {
            // UpdateIconCore resolves the icon to a drawable and passes it to this callback.
            // Visibility is reapplied once the drawable is in place.
            UpdateIconCore(Element.SubmitIcon, (d) => {
                Control.SubmitIcon = d;
                UpdateSubmitIconVisibility();
            });
        }
        internal override void OnIconPropertyChanged(object sender, IconPropertyChangedArgs e) {
            if(e.IconType == IconType.Submit)
                UpdateSubmitIcon();
            else
                base.OnIconPropertyChanged(sender, e);
        }
        /// <summary>
        /// When the element's SelectedItem changes, the native control runs its own selection
        /// handling.
        /// </summary>
        void OnElementCommitSuggestion(object sender, EventArgs e) {
            if(Control.IsDisposed())
                return;
            Control.HandleSelectionChanged();
        }
        void UpdateSubmitIconVisibility() {
            if(Control.IsDisposed())
                return;
            // Showing or hiding the icon changes the space available for the text, so MAUI must
            // measure the editor again.
            Control.SubmitIconVisibility = Element.SubmitIconVisibility.ToAndroid();
            MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }
        void UpdateSubmitIconColor() {
            if(Control.IsDisposed())
                return;
            Control.SubmitIconColor = (int)Element.ActualAppearance.SubmitIconColor.ToAndroidIconColorDX();
        }
        void UpdatePrefix() {
            if(Control.IsDisposed())
                return;
            // Prefix and Suffix change the width of the content, so both ask MAUI to measure
            // again.
            Control.Prefix = Element.Prefix;
            MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }
        void UpdateSuffix() {
            if(Control.IsDisposed())
                return;
            Control.Suffix = Element.Suffix;
            MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }
    }
}
