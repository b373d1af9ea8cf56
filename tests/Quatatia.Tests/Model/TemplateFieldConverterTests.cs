/*
 * Checks the Excel field converter, which turns a spreadsheet cell into a template property value.
 * A minimal type descriptor context carries the property's descriptor into ConvertFrom, so the
 * converter can see which property it is converting. The expected results are a trimmed value, an
 * error mentioning tips.identifier for a blank required cell, and null for a blank optional one.
 */
using System;
using System.ComponentModel;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.WonderlandEditor;
using Xunit;

namespace Quatatia.Tests.Model
{
    public class TemplateFieldConverterTests
    {
        private class BoosterCondition
        {
            /// <summary>
            /// The third ExcelField argument is true here, and for this property a blank cell
            /// converts to null.
            /// </summary>
            [ExcelField("booster", "object_id [dont_import]", true), TypeConverter(typeof(ExcelFieldConverter))]
            public string BoosterId { get; set; }
        }

        private class PropertyContext : ITypeDescriptorContext
        {
            public PropertyContext(Type template, string property)
            {
                // The descriptor is found by property name, and its Converter comes from the
                // property's TypeConverter attribute.
                PropertyDescriptor = TypeDescriptor.GetProperties(template)[property];
            }

            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        private static object Convert(Type template, string property, string cell)
        {
            var context = new PropertyContext(template, property);
            return context.PropertyDescriptor.Converter.ConvertFrom(context, null, cell);
        }

        [Fact]
        public void ExcelFieldTakesTheTrimmedCellAndAnEmptyCellOnlyWhenOptional()
        {
            Assert.Equal("tip_feeding", Convert(typeof(ShowTipAction), "tip_id", "  tip_feeding "));
            var error = Assert.Throws<FormatException>(() => Convert(typeof(ShowTipAction), "tip_id", ""));
            Assert.Contains("tips.identifier", error.Message);

            Assert.Null(Convert(typeof(BoosterCondition), "BoosterId", " "));
        }
    }
}
