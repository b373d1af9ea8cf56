using System;
using System.ComponentModel;
using System.Globalization;

namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a cell of the column named by the field's ExcelField attribute into the field's value:
    /// the trimmed text; an empty cell is null when the field is optional and an error otherwise.
    /// </summary>
    public class ExcelFieldConverter : TemplateIdConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object converted = base.ConvertFrom(context, culture, value);
            if (converted == null && value is string)
            {
                ExcelFieldAttribute field = GetField(context);
                if (field != null && !field.Optional)
                {
                    throw new FormatException(string.Format("{0} needs a value from {1}.{2}",
                        context.PropertyDescriptor.Name, field.Sheet, field.ColumnName));
                }
            }

            return converted;
        }

        private static ExcelFieldAttribute GetField(ITypeDescriptorContext context)
        {
            if (context == null || context.PropertyDescriptor == null)
            {
                return null;
            }

            return context.PropertyDescriptor.Attributes[typeof(ExcelFieldAttribute)] as ExcelFieldAttribute;
        }
    }
}
