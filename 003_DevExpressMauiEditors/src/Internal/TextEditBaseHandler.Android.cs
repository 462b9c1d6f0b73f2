/*
 * Keeps a text editor element and its Android native editor in step in both directions. Element
 * property changes arrive through UpdateValue, or all at once through UpdateAll, and are pushed to
 * the native control. Native text and selection changes flow back through a text listener and the
 * SelectionChanged event into SetValueFromRenderer. Two pending flags stop native selection events
 * from overwriting cursor or selection values that UpdateAll is still applying.
 * isSelectionSettingFromNative stops values just written back to the element from being pushed to
 * the control again.
 */
using System;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Platform;
using AView = global::Android.Views.View;
namespace DevExpress.Maui.Editors.Internal {
	public abstract class TextEditBaseHandler<TVirtualView, TNativeView> : EditBaseHandler<TVirtualView, TNativeView>
		where TVirtualView : TextEditBase
		where TNativeView : DevExpress.Android.Editors.TextEditBase {
		protected override bool RequiresInputModeChange => true;
		/// <summary>
		/// Raised by UpdateAll when CursorPosition was explicitly set and cleared by
		/// UpdateCursorPosition; while true, OnSelectionChanged leaves the element's CursorPosition
		/// untouched.
		/// </summary>
		bool cursorPositionChangePending;
		/// <summary>
		/// Same role as cursorPositionChangePending, but for SelectionStart and SelectionLength.
		/// </summary>
		bool selectionChangePending;
		/// <summary>
		/// True only while OnSelectionChanged runs, so the property changes it causes on the
		/// element are not re-applied to the native control by UpdateCursorPosition or
		/// SetSelection.
		/// </summary>
		bool isSelectionSettingFromNative;
		protected override void ConnectHandler(TNativeView nativeView) {
			Control.OnTextChangedListener = new OnTextChangedListener(this);
			Control.SelectionChanged += OnSelectionChanged;
			Controller.IconClickedHandlerChanged += IconClickedHandlerChanged;
			Element.SelectionSet += OnSelectionSet;
			base.ConnectHandler(nativeView);
		}
		protected override void DisconnectHandler(TNativeView nativeView) {
			base.DisconnectHandler(nativeView);
			Control.SelectionChanged -= OnSelectionChanged;
			Control.OnEditActionListener = null;
			Control.OnTextChangedListener = null;
			Controller.IconClickedHandlerChanged -= IconClickedHandlerChanged;
			Element.SelectionSet -= OnSelectionSet;
		}
		public override void UpdateValue(string property) {
			// Property changes that arrive after the native control is disposed are dropped.
			if (Control.IsDisposed())
				return;
			switch (property) {
				case nameof(TextEditBase.Keyboard):
					UpdateKeyboard();
					break;
				case nameof(TextEditBase.MaxCharacterCountOverflowMode):
					UpdateLimitTextByMaxCharacterCount();
					break;
				case nameof(TextEditBase.CursorPosition):
					UpdateCursorPosition();
					break;
				// Either selection property re-applies the whole start/length pair from the
				// element.
				case nameof(TextEditBase.SelectionLength):
				case nameof(TextEditBase.SelectionStart):
					UpdateSelection();
					break;
				case nameof(TextEditBase.Text):
					UpdateText();
					break;
				case nameof(TextEditBase.MaxCharacterCount):
					UpdateMaxCharacterCount();
					break;
				case nameof(TextEditBase.CharacterCounterIndent):
					UpdateCharacterCounterIndent();
					break;
				case nameof(TextEditBase.IsFocused):
					UpdateIsFocused();
					break;
				case nameof(TextEditBase.IsSpellCheckEnabled):
					UpdateIsSpellCheckEnabled();
					break;
				default:
					base.UpdateValue(property);
					break;
			}
		}
		void UpdateText() {
			if (Control.IsDisposed())
				return;
			// A null Text is shown as an empty string, and the element is then told its platform
			// size may have changed.
			Control.Text = Element.Text ?? string.Empty;
			Element.PlatformSizeChanged();
		}
		void UpdateMaxCharacterCount() {
			if (Control.IsDisposed())
				return;
			Control.CharactersCount = Element.MaxCharacterCount;
			Element.PlatformSizeChanged();
		}
		void UpdateLimitTextByMaxCharacterCount() {
			if (Control.IsDisposed())
				return;
			Control.LimitTextByCharactersCount = Element.MaxCharacterCountOverflowMode == OverflowMode.LimitInput;
		}
		void UpdateCursorPosition() {
			if (Control.IsDisposed())
				return;
			if (isSelectionSettingFromNative)
				return;
			try {
				if (Element != null && !Element.IsReadOnly) {
					// With SelectionOnFocus off, the caret is applied directly. With it on, focus
					// is never requested while the handler is connecting, and the caret moves only
					// if RequestFocus succeeds.
					if (!Element.SelectionOnFocus || (!isHandlerConnecting && Control.RequestFocus())) {
						var position = Element.CursorPosition;
						Control.SetSelection(position, position);
					}
				}
			}
			finally {
				// Cleared in finally, so read-only, unfocused or throwing cases still end the
				// pending state.
				cursorPositionChangePending = false;
			}
		}
		void UpdateSelection() {
			try {
				SetSelection(Element.SelectionStart, Element.SelectionLength);
			}
			finally {
				selectionChangePending = false;
			}
		}
		void UpdateCharacterCounterIndent() {
			if (Control.IsDisposed())
				return;
			Control.SetCharacterCounterStartIndent((float)Element.ActualAppearance.CharacterCounterIndent, ComplexUnitType.Dip);
			Element.PlatformSizeChanged();
		}
		void UpdateIsFocused() {
			if (Element.IsFocused && !Element.IsReadOnly)
				InputHelper.ShowKeyboardOnAndroid(VirtualView);
		}
		void UpdateIsSpellCheckEnabled() {
			Control.SpellCheckEnabled = Element.IsSpellCheckEnabled;
		}
		protected override void UpdateAll() {
			if (Control.IsDisposed())
				return;
			base.UpdateAll();
			UpdateText();
			UpdateKeyboard();
			UpdateLimitTextByMaxCharacterCount();
			// The caret is only applied if CursorPosition was explicitly set. The flag is raised
			// first so that SelectionChanged events raised by the native SetSelection do not write
			// the value back.
			cursorPositionChangePending = Element.IsSet(TextEditBase.CursorPositionProperty);
			if (cursorPositionChangePending)
				UpdateCursorPosition();
			selectionChangePending = Element.IsSet(TextEditBase.SelectionStartProperty) || Element.IsSet(TextEditBase.SelectionLengthProperty);
			if (selectionChangePending)
				UpdateSelection();
			UpdateMaxCharacterCount();
			UpdateCharacterCounterIndent();
			UpdateIsSpellCheckEnabled();
		}
		void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			isSelectionSettingFromNative = true;
			try {
				var selStart = e.SelStart;
				// For example, SelStart 3 and SelEnd 7 give length 4, and a plain caret gives 0.
				var selLength = e.SelEnd - selStart;
				if (!cursorPositionChangePending) {
					if (!Element.IsReadOnly && selStart != Element.CursorPosition)
						Controller.SetValueFromRenderer(TextEditBase.CursorPositionProperty, selStart);
				}
				if (!selectionChangePending) {
					// Read-only editors still report real selections with a non-zero length, but
					// not bare caret moves.
					if (!Element.IsReadOnly || selLength != 0) {
						if (selStart != Element.SelectionStart)
							Controller.SetValueFromRenderer(TextEditBase.SelectionStartProperty, selStart);
						if (selLength != Element.SelectionLength)
							Controller.SetValueFromRenderer(TextEditBase.SelectionLengthProperty, selLength);
					}
				}
			}
			finally {
				isSelectionSettingFromNative = false;
			}
		}
		void OnSelectionSet(object sender, SelectionSetEventArgs e) {
			SetSelection(e.SelectionStart, e.SelectionLength);
		}
		void SetSelection(int start, int length) {
			if (Control.IsDisposed())
				return;
			if (isSelectionSettingFromNative)
				return;
			// A length of int.MaxValue becomes an end of -1 instead of start + length, which would
			// overflow for any start above 0. Otherwise, for example, start 2 and length 5 give
			// end 7.
			var end = length != int.MaxValue ? start + length : -1;
			// If the native selection already matches, only focus is requested, under the same
			// SelectionOnFocus and connecting rules.
			if (Control.SelectionStart == start && Control.SelectionEnd == end) {
				if (Element.SelectionOnFocus && !isHandlerConnecting)
					Control.RequestFocus();
				return;
			}
			// For editable elements with SelectionOnFocus, focus is requested before the selection
			// is applied.
			if (!Element.IsReadOnly) {
				if (!Element.SelectionOnFocus || Control.RequestFocus())
					Control.SetSelection(start, end);
			}
			Control.SetSelection(start, end);
		}
		protected virtual void UpdateKeyboard() {
			if (Control.IsDisposed())
				return;
			Control.InputType = Element.Keyboard.ToInputType();
		}
		/// <summary>
		/// Derives from Java.Lang.Object so it can be handed to the native editor as its
		/// text-changed listener.
		/// </summary>
		class OnTextChangedListener : Java.Lang.Object, IOnTextChangedListener {
			readonly TextEditBaseHandler<TVirtualView, TNativeView> handler;
			public OnTextChangedListener(TextEditBaseHandler<TVirtualView, TNativeView> wrapper) {
				handler = wrapper;
			}
			/// <summary>
			/// Reports a possible size change, refreshes the display text, then writes the new text
			/// back to the element's Text property.
			/// </summary>
			public void OnTextChanged(DevExpress.Android.Editors.TextEditBase edit, Java.Lang.ICharSequence text) {
				handler.Element.PlatformSizeChanged();
				handler.SetDisplayTextFromNative();
				handler.Controller.SetValueFromRenderer(TextEditBase.TextProperty, text.ToString());
			}
		}
	}
}
