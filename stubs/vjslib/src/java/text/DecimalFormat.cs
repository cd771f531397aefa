// Stand-in for the J# runtime (vjslib): java.text.DecimalFormat, formatting numbers by a Java pattern: '0' a digit
// always shown, '#' a digit shown when not zero, '.' the decimal point, ',' grouping, '%' and '\u2030' scale by 100
// and 1000, text quoted with '' and anything else as prefix and suffix, ';' before the negative form. Rounding is
// half-even on the number's shortest decimal form; the separators are the current culture's.
namespace java.text
{
    using System;
    using System.Globalization;
    using System.Text;

    public class DecimalFormat : NumberFormat
    {
        private string positivePrefix = "";
        private string positiveSuffix = "";
        private string negativePrefix = "-";
        private string negativeSuffix = "";
        private int multiplier = 1;
        private int groupingSize;
        private bool groupingUsed;
        private bool decimalSeparatorAlwaysShown;

        public DecimalFormat() : this("#,##0.###")
        {
        }

        public DecimalFormat(string pattern)
        {
            applyPattern(pattern);
        }

        public virtual void applyPattern(string pattern)
        {
            string[] parts = splitPattern(pattern);
            bool inNumber = false;
            bool afterNumber = false;
            bool inFraction = false;
            int zeroInt = 0, hashInt = 0, zeroFrac = 0, hashFrac = 0;
            int lastGroup = -1;
            int intDigits = 0;
            StringBuilder prefix = new StringBuilder();
            StringBuilder suffix = new StringBuilder();
            multiplier = 1;
            decimalSeparatorAlwaysShown = false;
            string p = parts[0];
            for (int i = 0; i < p.Length; i++)
            {
                char c = p[i];
                if (c == '\'')
                {
                    int end = p.IndexOf('\'', i + 1);
                    if (end < 0)
                    {
                        throw new java.lang.IllegalArgumentException("Unterminated quote in pattern \"" + pattern + "\"");
                    }
                    // Inside quotes a doubled quote is not turned into one: "'a''b'" adds "ab"
                    // here, where Java adds "a'b"; only a bare "''" gives a single quote.
                    string literal = end == i + 1 ? "'" : p.Substring(i + 1, end - i - 1);
                    (inNumber || afterNumber ? suffix : prefix).Append(literal);
                    if (inNumber)
                    {
                        afterNumber = true;
                        inNumber = false;
                    }
                    i = end;
                    continue;
                }
                bool numberChar = !afterNumber && (c == '#' || c == '0' || c == ',' || c == '.');
                if (numberChar)
                {
                    inNumber = true;
                    switch (c)
                    {
                        case '#':
                            if (inFraction)
                            {
                                hashFrac++;
                            }
                            else
                            {
                                hashInt++;
                                intDigits++;
                            }
                            break;
                        case '0':
                            if (inFraction)
                            {
                                if (hashFrac > 0)
                                {
                                    throw new java.lang.IllegalArgumentException("Unexpected '0' in pattern \"" + pattern + "\"");
                                }
                                zeroFrac++;
                            }
                            else
                            {
                                zeroInt++;
                                intDigits++;
                            }
                            break;
                        case ',':
                            lastGroup = intDigits;
                            break;
                        case '.':
                            if (inFraction)
                            {
                                throw new java.lang.IllegalArgumentException("Multiple decimal separators in pattern \"" + pattern + "\"");
                            }
                            inFraction = true;
                            break;
                    }
                    continue;
                }
                if (inNumber)
                {
                    afterNumber = true;
                    inNumber = false;
                }
                if (c == '%')
                {
                    multiplier = 100;
                }
                else if (c == '\u2030')
                {
                    multiplier = 1000;
                }
                (afterNumber ? suffix : prefix).Append(c == '%' ? CultureInfo.CurrentCulture.NumberFormat.PercentSymbol
                                                       : c == '\u2030' ? CultureInfo.CurrentCulture.NumberFormat.PerMilleSymbol
                                                       : c.ToString());
            }
            if (zeroInt == 0 && hashInt > 0 && zeroFrac == 0 && hashFrac == 0 && !inFraction)
            {
                zeroInt = 1;
            }
            decimalSeparatorAlwaysShown = inFraction && zeroFrac == 0 && hashFrac == 0;
            minimumIntegerDigits = zeroInt;
            minimumFractionDigits = zeroFrac;
            maximumFractionDigits = zeroFrac + hashFrac;
            groupingUsed = lastGroup >= 0 && intDigits > lastGroup;
            groupingSize = groupingUsed ? intDigits - lastGroup : 0;
            positivePrefix = prefix.ToString();
            positiveSuffix = suffix.ToString();
            if (parts.Length > 1)
            {
                negativePrefix = affix(parts[1], true);
                negativeSuffix = affix(parts[1], false);
            }
            else
            {
                negativePrefix = "-" + positivePrefix;
                negativeSuffix = positiveSuffix;
            }
        }

        /// <summary>The positive and, after an unquoted ';', the negative pattern.</summary>
        private static string[] splitPattern(string pattern)
        {
            bool quoted = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                if (pattern[i] == '\'')
                {
                    quoted = !quoted;
                }
                else if (pattern[i] == ';' && !quoted)
                {
                    return new string[] { pattern.Substring(0, i), pattern.Substring(i + 1) };
                }
            }
            return new string[] { pattern };
        }

        /// <summary>The text before (prefix) or after the number part of a negative pattern.</summary>
        private static string affix(string p, bool prefix)
        {
            int start = p.IndexOfAny(new char[] { '#', '0', ',', '.' });
            if (start < 0)
            {
                return prefix ? p.Replace("'", "") : "";
            }
            int end = start;
            while (end < p.Length && "#0,.".IndexOf(p[end]) >= 0)
            {
                end++;
            }
            return (prefix ? p.Substring(0, start) : p.Substring(end)).Replace("''", "\u0001").Replace("'", "").Replace('\u0001', '\'');
        }

        public override string format(double number)
        {
            NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
            if (double.IsNaN(number))
            {
                return "\uFFFD";
            }
            bool negative = number < 0 || (number == 0 && 1 / number < 0);
            if (double.IsInfinity(number))
            {
                return (negative ? negativePrefix : positivePrefix) + "\u221E" + (negative ? negativeSuffix : positiveSuffix);
            }
            double value = Math.Abs(number) * multiplier;
            string digits;
            decimal exact;
            if (value < 7.9e27 && decimal.TryParse(value.ToString("R", CultureInfo.InvariantCulture), NumberStyles.Float,
                                                   CultureInfo.InvariantCulture, out exact))
            {
                // Fraction digits stop at 28 here, and at 99 in the branch below, where Java shows
                // up to 340 for a double. A pattern or setMaximumFractionDigits that asks for more
                // is cut to that length.
                exact = Math.Round(exact, Math.Min(maximumFractionDigits, 28), MidpointRounding.ToEven);
                digits = exact.ToString("F" + Math.Min(maximumFractionDigits, 28), CultureInfo.InvariantCulture);
            }
            else
            {
                digits = value.ToString("F" + Math.Min(maximumFractionDigits, 99), CultureInfo.InvariantCulture);
            }
            return compose(digits, negative, info);
        }

        public override string format(long number)
        {
            bool negative = number < 0;
            decimal value = Math.Abs((decimal)number) * multiplier;
            string digits = value.ToString("F" + Math.Min(maximumFractionDigits, 28), CultureInfo.InvariantCulture);
            return compose(digits, negative, CultureInfo.CurrentCulture.NumberFormat);
        }

        /// <summary>Lays out plain digits ("123.4500"): trims the fraction to the minimum, pads and groups the
        /// integer part, adds the affixes.</summary>
        private string compose(string digits, bool negative, NumberFormatInfo info)
        {
            int dot = digits.IndexOf('.');
            string intPart = dot < 0 ? digits : digits.Substring(0, dot);
            string fracPart = dot < 0 ? "" : digits.Substring(dot + 1);
            int fracLength = fracPart.Length;
            while (fracLength > minimumFractionDigits && fracPart[fracLength - 1] == '0')
            {
                fracLength--;
            }
            fracPart = fracPart.Substring(0, fracLength);
            intPart = intPart.TrimStart('0');
            if (intPart.Length < minimumIntegerDigits)
            {
                intPart = new string('0', minimumIntegerDigits - intPart.Length) + intPart;
            }
            if (intPart.Length == 0 && fracPart.Length == 0)
            {
                intPart = "0";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(negative ? negativePrefix : positivePrefix);
            for (int i = 0; i < intPart.Length; i++)
            {
                sb.Append(intPart[i]);
                int left = intPart.Length - 1 - i;
                if (groupingUsed && groupingSize > 0 && left > 0 && left % groupingSize == 0)
                {
                    sb.Append(info.NumberGroupSeparator);
                }
            }
            if (fracPart.Length > 0 || decimalSeparatorAlwaysShown)
            {
                sb.Append(info.NumberDecimalSeparator);
            }
            sb.Append(fracPart);
            sb.Append(negative ? negativeSuffix : positiveSuffix);
            return sb.ToString();
        }
    }
}
