/*
 * Formats numbers with a localized thousands separator taken from Loca, grouping the integer
 * digits in threes from the right and appending any fractional part.
 */
using System;
using System.Runtime.CompilerServices;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Helper
{
    public static class StringUtils
    {
        /// <summary>
        /// The int overload widens to float and reuses the float formatting.
        /// </summary>
        public static String FormatNumber(this int value)
        {
            return FormatNumber((float) value);
        }

        public static String FormatNumber(float value)
        {
            String retValue = String.Empty;

            String valueToDisplay = (int) value + String.Empty;
            float decimalPoints = (value - (float) Math.Floor(value));

            // Peels three-digit groups off the right end; for 12345 the loop leaves "345" in
            // retValue and "12" in valueToDisplay, while 999 never enters it.
            while (valueToDisplay.Length > 3)
            {
                if (retValue != String.Empty)
                    retValue = Loca.Get("string_format_separator_thousand") + retValue;

                retValue = valueToDisplay.Substring(valueToDisplay.Length - 3, 3) + retValue;
                valueToDisplay = valueToDisplay.Substring(0, valueToDisplay.Length - 3);
            }

            if (valueToDisplay.Length > 0)
            {
                // retValue is non-empty only if the loop ran, so this joins the leading digits
                // with a separator; 12345 becomes "12", separator, "345", while 999 is used as it
                // stands.
                if (retValue.Length >= 3)
                {
                    retValue = valueToDisplay + Loca.Get("string_format_separator_thousand") + retValue;
                }
                else
                {
                    retValue = valueToDisplay;
                }
            }

            if (decimalPoints > 0)
            {
                // Drops the leading zero of the fraction's string form, so 12345.5 gains ".5"; the
                // decimal mark follows the current culture of float.ToString.
                retValue += decimalPoints.ToString().Substring(1);
            }

            return retValue;
        }

        public static String ReplaceHtmlChars(this String str)
        {
            return str;
        }
    }
}
