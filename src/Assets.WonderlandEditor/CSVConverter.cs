using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Assets.WonderlandEditor
{
    /// <summary>
    /// Converts a comma separated cell ("a, b,c") into a list of its trimmed, non-empty values and back.
    /// </summary>
    public class CSVConverter : TypeConverter
    {
        private const char SEPARATOR = ',';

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
            var text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            return text.Split(SEPARATOR)
                .Select(each => each.Trim())
                .Where(each => each.Length > 0)
                .ToList();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var values = value as IEnumerable<string>;
                return values == null ? string.Empty : string.Join(SEPARATOR.ToString(), values);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
