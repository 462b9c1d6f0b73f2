using System;
using System.ComponentModel;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// An editor of free text. Every change of Text, typed or set, raises TextChanged once with
	/// the old and new text. With OverflowMode.LimitInput, text longer than MaxCharacterCount is
	/// cut to that many characters before it is stored.
	/// </summary>
	public abstract class TextEditBase : EditBase {
		public static readonly BindableProperty TextProperty;
		public static readonly BindableProperty MaxCharacterCountProperty;
		public static readonly BindableProperty MaxCharacterCountOverflowModeProperty;
		public static readonly BindableProperty KeyboardProperty;
		public static readonly BindableProperty CursorPositionProperty;
		public static readonly BindableProperty AutofillContentTypeProperty;

		static TextEditBase() {
			var registrar = new BPRegistrar<TextEditBase>();
			TextProperty = registrar.Create<string>(nameof(Text), null, (x, ov, nv) => x.OnTextChanged(ov, nv), (x, v) => x.CoerceText(v), mode: BindingMode.TwoWay);
			MaxCharacterCountProperty = registrar.Create(nameof(MaxCharacterCount), 0, (x, _, _) => x.ReapplyText());
			MaxCharacterCountOverflowModeProperty = registrar.Create(nameof(MaxCharacterCountOverflowMode), OverflowMode.None, (x, _, _) => x.ReapplyText());
			KeyboardProperty = registrar.Create(nameof(Keyboard), Keyboard.Default);
			CursorPositionProperty = registrar.Create(nameof(CursorPosition), 0, mode: BindingMode.TwoWay);
			AutofillContentTypeProperty = registrar.Create(nameof(AutofillContentType), AutofillContentType.None);
		}

		public string Text {
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		/// <summary>
		/// Zero means no limit.
		/// </summary>
		public int MaxCharacterCount {
			get { return (int)GetValue(MaxCharacterCountProperty); }
			set { SetValue(MaxCharacterCountProperty, value); }
		}
		public OverflowMode MaxCharacterCountOverflowMode {
			get { return (OverflowMode)GetValue(MaxCharacterCountOverflowModeProperty); }
			set { SetValue(MaxCharacterCountOverflowModeProperty, value); }
		}
		public Keyboard Keyboard {
			get { return (Keyboard)GetValue(KeyboardProperty); }
			set { SetValue(KeyboardProperty, value); }
		}
		public int CursorPosition {
			get { return (int)GetValue(CursorPositionProperty); }
			set { SetValue(CursorPositionProperty, value); }
		}
		public AutofillContentType AutofillContentType {
			get { return (AutofillContentType)GetValue(AutofillContentTypeProperty); }
			set { SetValue(AutofillContentTypeProperty, value); }
		}

		/// <summary>
		/// Raised by the event's name too: EventToCommandBehavior looks it up through reflection.
		/// </summary>
		public event EventHandler<TextChangedEventArgs> TextChanged;

		internal override bool HasValueToClear { get { return !string.IsNullOrEmpty(Text); } }
		internal override void ClearEditValue() {
			Text = string.Empty;
		}

		/// <summary>
		/// Shapes the text before it is stored; derived editors add their own rules (a mask) in
		/// front of the length limit.
		/// </summary>
		protected virtual string CoerceText(string text) {
			if(text != null && MaxCharacterCountOverflowMode == OverflowMode.LimitInput && MaxCharacterCount > 0 && text.Length > MaxCharacterCount)
				return text.Substring(0, MaxCharacterCount);
			return text;
		}
		/// <summary>
		/// Runs the current text through CoerceText again after one of its rules changed; only a
		/// text the new rule changes is set again.
		/// </summary>
		protected void ReapplyText() {
			if(CoerceText(Text) != Text)
				Text = Text;
		}
		protected virtual string GetDisplayText(string text) {
			return text;
		}
		void OnTextChanged(string oldValue, string newValue) {
			DisplayText = GetDisplayText(newValue);
			TextChanged?.Invoke(this, new TextChangedEventArgs(oldValue, newValue));
		}
	}

	public class TextEdit : TextEditBase {
		public static readonly BindableProperty MaskProperty;

		static TextEdit() {
			var registrar = new BPRegistrar<TextEdit>();
			MaskProperty = registrar.Create<string>(nameof(Mask), null, (x, _, _) => x.ReapplyText());
		}

		/// <summary>
		/// A System.ComponentModel.MaskedTextProvider mask, such as "(+00) 000-00-00-00" where
		/// 0 takes one digit and the other characters are literals. Text is stored formatted, up
		/// to its last entered character.
		/// </summary>
		public string Mask {
			get { return (string)GetValue(MaskProperty); }
			set { SetValue(MaskProperty, value); }
		}

		/// <summary>
		/// Each character goes to the next free position of the mask. A literal typed at its own
		/// place is kept, and a character the mask refuses there (a letter for a digit, anything
		/// past the end) is dropped, as the keyboard of a masked field would. So "34600112233"
		/// and "(+34) 600-11-22-33" both give "(+34) 600-11-22-33".
		/// </summary>
		protected override string CoerceText(string text) {
			if(!string.IsNullOrEmpty(Mask) && !string.IsNullOrEmpty(text)) {
				var provider = new MaskedTextProvider(Mask);
				int position = 0;
				foreach(char c in text) {
					if(provider.InsertAt(c, position, out int end, out _))
						position = end + 1;
				}
				text = provider.LastAssignedPosition < 0 ? string.Empty : provider.ToString(false, true, 0, provider.LastAssignedPosition + 1);
			}
			return base.CoerceText(text);
		}
	}

	/// <summary>
	/// Shows its text as one bullet per character.
	/// </summary>
	public class PasswordEdit : TextEditBase {
		protected override string GetDisplayText(string text) {
			return text == null ? null : new string('●', text.Length);
		}
	}

	public class MultilineEdit : TextEditBase {
		public static readonly BindableProperty MinLineCountProperty;

		static MultilineEdit() {
			var registrar = new BPRegistrar<MultilineEdit>();
			MinLineCountProperty = registrar.Create(nameof(MinLineCount), 1);
		}

		public int MinLineCount {
			get { return (int)GetValue(MinLineCountProperty); }
			set { SetValue(MinLineCountProperty, value); }
		}
	}
}
