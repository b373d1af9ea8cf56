/*
 * Converts between a comma-separated string and a List<string>. ConvertFrom splits on commas,
 * trims each piece and drops empty ones. ConvertTo joins any string sequence with ", ". Other
 * types go to TypeConverter's base behaviour.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace GalsaNia.Core.Utils
{
    /// <summary>
    /// Converts a list of strings to and from one comma separated text ("a, b, c").
    /// </summary>
    public class CSVConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            // For example " a, ,b,," gives ["a","b"] and "" gives an empty list. There is no
            // escaping, so every comma splits.
            return text.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            IEnumerable<string> values = value as IEnumerable<string>;
            if (destinationType == typeof(string) && values != null)
            {
                // Reading the joined text back gives the same list only when no item holds a
                // comma, surrounding spaces, or is empty.
                return string.Join(", ", values);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
