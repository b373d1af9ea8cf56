using System;

namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Names the sheet and column of the game design tables a template field takes its values from,
    /// e.g. [ExcelField("items", "identifier")]; a column may carry tags in brackets ("object_id [dont_import]").
    /// An optional field may stay empty (a condition on any item).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ExcelFieldAttribute : Attribute
    {
        public ExcelFieldAttribute(string sheet, string column, bool optional = false)
        {
            Sheet = sheet;
            Column = column;
            Optional = optional;
        }

        public string Sheet { get; private set; }

        /// <summary>
        /// The column as written, tags included.
        /// </summary>
        public string Column { get; private set; }

        public bool Optional { get; private set; }

        /// <summary>
        /// The column without its tags.
        /// </summary>
        public string ColumnName
        {
            get
            {
                int tagStart = Column.IndexOf('[');
                return (tagStart < 0 ? Column : Column.Substring(0, tagStart)).Trim();
            }
        }
    }
}
