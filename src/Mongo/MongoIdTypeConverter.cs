/*
 * Lets ComponentModel convert between MongoId and string. A string input is wrapped in a new
 * MongoId, and a MongoId requested as a string yields its Value; every other pair falls through to
 * StringConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GalsaNia.Quatatia.Modules.Mongo
{
    public class MongoIdTypeConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
                return new MongoId((string)value);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is MongoId)
                return ((MongoId)value).Value;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
