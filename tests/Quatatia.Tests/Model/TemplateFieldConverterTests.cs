using System;
using System.ComponentModel;
using GalsaNia.WonderlandEditor;
using Xunit;

namespace Quatatia.Tests.Model
{
    public class TemplateFieldConverterTests
    {
        private class Template
        {
            [ExcelField("items", "identifier"), TypeConverter(typeof(ExcelFieldConverter))]
            public string ProductId { get; set; }

            [ExcelField("booster", "object_id [dont_import]", true), TypeConverter(typeof(ExcelFieldConverter))]
            public string BoosterId { get; set; }
        }

        private class PropertyContext : ITypeDescriptorContext
        {
            public PropertyContext(string property)
            {
                PropertyDescriptor = TypeDescriptor.GetProperties(typeof(Template))[property];
            }

            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        private static object Convert(string property, string cell)
        {
            var context = new PropertyContext(property);
            return context.PropertyDescriptor.Converter.ConvertFrom(context, null, cell);
        }

        [Fact]
        public void ExcelFieldTakesTheTrimmedCellAndAnEmptyOptionalCellAsNoValue()
        {
            Assert.Equal("animal_lion", Convert("ProductId", "  animal_lion "));
            Assert.Null(Convert("BoosterId", " "));
            Assert.Throws<FormatException>(() => Convert("ProductId", ""));

            var field = (ExcelFieldAttribute)new PropertyContext("BoosterId").PropertyDescriptor.Attributes[typeof(ExcelFieldAttribute)];
            Assert.Equal("object_id", field.ColumnName);
        }
    }
}
