/*
 * Wraps a parsed double together with its source text and remembers how many decimal places the
 * text showed, so the number can be printed again at the same precision. The constructor sorts the
 * value into a LogLevel kind. An absent value keeps the default kind, an ordinary value gets Info,
 * infinity or NaN gets Warning, and text containing an E exponent gets Error. ToString then takes
 * a decimal or scientific format string from DoubleFormattingTypes, or falls back to the original
 * text.
 */
namespace ReportExport {
	using System;
	using NormeRex.Data;
	
	internal class FormattedNumber {
		private readonly LogLevel _valueType;
		private readonly double _value;
		private readonly int _decimalPlaces;
		private readonly String _originalText = "";
		
		public FormattedNumber(bool hasValue = false, double value = 0, String text = "") {
			// The kind is set before the early return, so an absent value keeps the default kind
			// and zero decimal places.
			_valueType = hasValue ? LogLevel.Info : default(LogLevel);

			if (!hasValue)
				return;

			_value = value;
			_originalText = text;

			if (IsNotFinite(value)) {
				_valueType = LogLevel.Warning;
			}

			int precisionExponentIndex;

			// The exponent check runs after the finiteness check, so text containing an E turns
			// even a Warning kind into Error.
			if (TryFindExponent(text, out precisionExponentIndex)) {
				_valueType = LogLevel.Error;
				// For "1.250E+03" the E sits at index 5, so only "1.250" is counted, which gives 3
				// decimal places.
				_decimalPlaces = GetDecimalPlacesBeforeExponent(text, precisionExponentIndex);
			} else {
				_decimalPlaces = CountDecimalPlaces(text);
			}
		}

		public bool HasValueKind {
			get { return ValueType != 0; }
		}

		public LogLevel ValueType {
			get { return _valueType; }
		}

		public double Value {
			get { return _value; }
		}

		public string OriginalText {
			get { return _originalText; }
		}

		public int DecimalPlaces {
			get { return _decimalPlaces; }
		}

		public string GetFormatString() {
			return ValueType == LogLevel.Error ? GetScientificFormat() : GetDecimalFormat();
		}

		public override string ToString() {
			// Warning values, and values whose text had no decimals, print their original text
			// unchanged.
			if ((ValueType == LogLevel.Info || ValueType == LogLevel.Error) && DecimalPlaces > 0) {
				double value = Value;
				return value.ToString(GetFormatString());
			}

			return OriginalText;
		}

		private static int GetDecimalPlacesBeforeExponent(string text, int exponentIndex) {
			// When the text starts with E there is no mantissa to count.
			if (exponentIndex <= 0)
				return 0;

			return CountDecimalPlaces(text.Substring(0, exponentIndex));
		}

		private static int CountDecimalPlaces(string text) {
			var cultureInfo = System.Globalization.CultureInfo.InvariantCulture;

			var normalizedDataString = text.Trim();
			var cultureInfoNumberDecimalSeparator = cultureInfo.NumberFormat.NumberDecimalSeparator;
			var precisionSeparatorIndex = normalizedDataString.IndexOf(cultureInfoNumberDecimalSeparator, StringComparison.Ordinal);

			int decimalPlaces = 0;

			// Only the invariant "." separator is recognised after trimming. ".5" has its
			// separator at index 0 and counts as zero places, while "2.50" gives 4 - 1 - 1 = 2.
			if (precisionSeparatorIndex > 0) {
				decimalPlaces = normalizedDataString.Length - precisionSeparatorIndex - 1;
			}

			return decimalPlaces;
		}

		private static bool TryFindExponent(string text, out int exponentIndex) {
			// An E anywhere in the text counts, matched case-insensitively, and its first
			// occurrence is used.
			exponentIndex = text.ToUpperInvariant().IndexOf("E", StringComparison.Ordinal);
			return exponentIndex != -1;
		}

		private static bool IsNotFinite(double value) {
			return Double.IsInfinity(value) || Double.IsNaN(value);
		}

		private String GetDecimalFormat() {
			return DoubleFormattingTypes.GetDecimalPlacesFormat(DecimalPlaces);
		}

		private string GetScientificFormat() {
			return DoubleFormattingTypes.GetScientificFormat(DecimalPlaces);
		}
	}
}
