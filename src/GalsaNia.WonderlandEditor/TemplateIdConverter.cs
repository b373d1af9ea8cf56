using System;
using System.ComponentModel;
using System.Globalization;

namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Base of the converters of template fields holding the id of another template (task, event, dialogue ...):
    /// the text of the tables, trimmed; an empty cell gives null (no id).
    /// </summary>
    public abstract class TemplateIdConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            text = text.Trim();
            return text.Length == 0 ? null : text;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return value == null ? string.Empty : value.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
