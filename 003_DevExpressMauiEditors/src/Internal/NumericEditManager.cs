/*
 * Keeps a numeric editor's text and decimal value in step. Typed text goes through the Text
 * setter. It keeps in-progress input as is when that input equals the current value; otherwise it
 * parses and validates the input against MinValue and MaxValue, then rewrites the text from the
 * value. Value, MinValue, MaxValue and the step methods go through InternalSetValueAndText
 * instead. While isProcessing is set, a Text assignment from an event handler stores the string
 * without reparsing, so notifications cannot recurse.
 */
using System;
using System.Globalization;
using System.Linq;

namespace DevExpress.Maui.Editors.Internal {
	class NumericEditManager {
		const string MinusSign = "-";
		NumberFormatInfo NumberFormat { get; }
		string text;
		decimal? value;
		decimal minValue;
		decimal maxValue;
		bool isProcessing;

		public NumericEditManager() {
			value = 0.0m;
			minValue = decimal.MinValue;
			maxValue = decimal.MaxValue;
			// The format is cloned so that replacing the separator leaves the culture's shared
			// format untouched. The separator must be a single character, because the setter
			// converts it with Convert.ToChar.
			NumberFormat = CultureInfo.CurrentCulture.NumberFormat.Clone() as NumberFormatInfo;
			DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
		}
		public bool AllowNullValue { get; set; }
		public bool AllowValidate { get; set; }
		public string Text {
			get { return text; }
			set {
				if(text == value)
					return;
				// Input that parses to the current value, or is a lone separator or minus sign, is
				// kept verbatim so partial typing survives. For example, with value 5, "5." or
				// "05" stays as typed.
				if(CheckZeroSymbolInput(value)) {
					text = value;
					return;
				}
				string oldText = text;
				text = value;
				if(isProcessing)
					return;
				bool forceValueChanging = false;
				// With value 0, zeros are trimmed from both ends of decimal text and a rewrite is
				// forced. With '.' as separator, "0.50" becomes ".5", parses to 0.5 and is shown
				// as "0.5".
				if(Value == 0) {
					if(text.Contains(DecimalSeparator))
						text = text.Trim('0');
					forceValueChanging = true;
				}
				bool ensureTextContainsDecimalSeparator = false;
				// A trailing separator is removed for parsing and then restored. With value 3,
				// typing "12." sets 12 and redisplays "12.".
				if(text.LastOrDefault() == DecimalSeparatorChar) {
					text = text.Trim(DecimalSeparatorChar);
					ensureTextContainsDecimalSeparator = true;
				}
				decimal? newValue = ParseValue(text);
				if(newValue != null) {
					forceValueChanging |= InternalSetValue(newValue) | ensureTextContainsDecimalSeparator;
					if(forceValueChanging || newValue.Value.ToString(NumberFormat) != text.Trim(DecimalSeparatorChar))
						InternalSetText(ensureTextContainsDecimalSeparator && !text.Contains(DecimalSeparatorChar));
				} else {
					// Emptied text becomes null when nulls are allowed, except that a zero value
					// with a trailing separator stays zero. Unparseable text leaves Value
					// unchanged and is redisplayed from it, because InternalSetText formats from
					// Value.
					if(string.IsNullOrWhiteSpace(text)) {
						if(AllowNullValue && !(Value == 0 && ensureTextContainsDecimalSeparator))
							InternalSetValueAndText(null, false);
						else
							InternalSetValueAndText(0, ensureTextContainsDecimalSeparator);
					} else {
						text = oldText;
						InternalSetText(false);
					}
				}
			}
		}
		public decimal? Value {
			get { return value; }
			set {
				if(this.value == value)
					return;
				if(value == null && !AllowNullValue)
					value = 0;
				InternalSetValueAndText(value, false);
			}
		}
		public decimal MinValue {
			get { return minValue; }
			set {
				// The new minimum is first capped at the current maximum, so this setter never
				// causes a swap.
				value = Math.Min(value, maxValue);
				if(minValue == value)
					return;
				minValue = value;
				CorrectMinMax();
				InternalSetValueAndText(Value, false);
			}
		}
		public decimal MaxValue {
			get { return maxValue; }
			set {
				if(maxValue == value)
					return;
				maxValue = value;
				// A maximum below the minimum swaps the bounds: with min 0 and max 10, setting
				// MaxValue = -5 gives min -5, max 0.
				CorrectMinMax();
				InternalSetValueAndText(Value, false);
			}
		}
		public bool AllowLooping { get; set; }
		string decimalSeparator;
		public string DecimalSeparator {
			get { return decimalSeparator; }
			set {
				if(decimalSeparator == value)
					return;
				string oldValue = decimalSeparator;
				decimalSeparator = value;
				NumberFormat.NumberDecimalSeparator = decimalSeparator;
				NumberFormat.CurrencyDecimalSeparator = decimalSeparator;
				DecimalSeparatorChar = Convert.ToChar(decimalSeparator);

				// Text is null before its first assignment, which skips this block while oldValue
				// is still null. TextChanged is raised again after the Text setter has rewritten
				// the text.
				if(!string.IsNullOrEmpty(text) && text.Contains(oldValue)) {
					Text = text.Replace(oldValue, decimalSeparator);
					TextChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}
		public char DecimalSeparatorChar { get; private set; }
		public int SelectionStart { get; set; }
		bool CheckZeroSymbolInput(string newText) {
			if(string.IsNullOrEmpty(newText))
				return false;
			decimal? parsedValue = ParseValue(newText);
			if(parsedValue != null) {
				// Decimals compare equal across scales, so storing the parsed value replaces the
				// scale. A value of 5.00 with text "5" becomes 5 and later formats as "5".
				if(parsedValue == this.value && !newText.Contains(DecimalSeparatorChar))
					this.value = parsedValue;
				return this.value == parsedValue;
			}
			if(newText == DecimalSeparator)
				return true;
			if(newText == MinusSign)
				return true;
			return false;
		}
		public event EventHandler TextChanged;
		public event EventHandler ValueChanged;
		/// <summary>
		/// The step is rounded away from zero to maxDecimalDigitCount places unless that count is
		/// negative, so 0.125 with 2 gives 0.13. A null value stays null. On decimal overflow, the
		/// value becomes MinValue when looping and decimal.MaxValue otherwise, and the Value setter
		/// then validates it.
		/// </summary>
		public void IncreaseValue(decimal stepValue, int maxDecimalDigitCount) {
			try {
				decimal? value = Value;
				decimal increasedValue = LimitDecimalDigitCount(stepValue, maxDecimalDigitCount);
				Value = (value == null) ? null : value + increasedValue;
				return;
			}
			catch(OverflowException) {
				Value = AllowLooping ? MinValue : decimal.MaxValue;
			}
		}
		/// <summary>
		/// Mirrors IncreaseValue; overflow yields MaxValue when looping and decimal.MinValue
		/// otherwise.
		/// </summary>
		public void DecreaseValue(decimal stepValue, int maxDecimalDigitCount) {
			try {
				decimal? value = Value;
				decimal decreasedValue = LimitDecimalDigitCount(stepValue, maxDecimalDigitCount);
				Value = value == null ? null : value - decreasedValue;
				return;
			}
			catch(OverflowException) {
				Value = AllowLooping ? MaxValue : decimal.MinValue;
			}
		}
		static decimal LimitDecimalDigitCount(decimal limitedValue, int maxDecimalDigitCount) {
			return maxDecimalDigitCount < 0 ? limitedValue : Math.Round(limitedValue, maxDecimalDigitCount, MidpointRounding.AwayFromZero);
		}
		void CorrectMinMax() {
			if(minValue > maxValue) {
				decimal oldMaxValue = maxValue;
				maxValue = minValue;
				minValue = oldMaxValue;
			}
		}
		void InternalSetValueAndText(decimal? value, bool addDecimalSeparator) {
			InternalSetValue(value);
			InternalSetText(addDecimalSeparator);
		}
		public decimal? ValidateValue(decimal? newValue, bool allowValidate = true) {
			if(!allowValidate)
				return newValue;
			if(newValue == null)
				return AllowNullValue ? null : (decimal?)0.0m;
			return allowValidate ? CorrectValue(newValue.Value) : newValue.Value;
		}
		/// <summary>
		/// Raises ValueChanged when the stored value changes or validation altered the input. It
		/// returns true in the second case, which the Text setter uses to force a rewrite.
		/// </summary>
		bool InternalSetValue(decimal? newValue) {
			isProcessing = true;
			decimal? correctedValue = ValidateValue(newValue, AllowValidate);
			if(value != correctedValue || (newValue != correctedValue)) {
				value = correctedValue;
				ValueChanged?.Invoke(this, null);
			}
			isProcessing = false;
			return correctedValue != newValue;
		}
		void InternalSetText(bool addDecimalSeparator) {
			isProcessing = true;
			if(Value == null) {
				text = "";
				TextChanged?.Invoke(this, null);
				isProcessing = false;
				return;
			}
			text = Value == null ? string.Empty : Value.Value.ToString(NumberFormat);
			if(addDecimalSeparator && !text.Contains(DecimalSeparator))
				text += DecimalSeparator;
			TextChanged?.Invoke(this, null);
			isProcessing = false;
		}
		/// <summary>
		/// Out-of-range values go to the nearest bound, or to the opposite bound when looping: with
		/// range 0 to 10, 11 gives 10, or 0 with looping.
		/// </summary>
		decimal CorrectValue(decimal value) {
			if(value < MinValue) {
				if(!AllowLooping)
					return MinValue;
				else
					return MaxValue;
			}
			if(value > MaxValue) {
				if(!AllowLooping)
					return MaxValue;
				else
					return MinValue;
			}
			return value;
		}
		/// <summary>
		/// When nulls are not allowed, the value becomes 0 clamped into range: bounds 5 to 10 give
		/// 5.
		/// </summary>
		internal void ClearText() {
			if(AllowNullValue)
				InternalSetValueAndText(null, false);
			else
				InternalSetValueAndText(Math.Min(Math.Max(0, MinValue), MaxValue), false);
		}
		internal decimal? ParseValue(string text) {
			decimal newValue;
			if(decimal.TryParse(text, NumberStyles.Any, NumberFormat, out newValue))
				return newValue;
			return null;
		}
	}
}
