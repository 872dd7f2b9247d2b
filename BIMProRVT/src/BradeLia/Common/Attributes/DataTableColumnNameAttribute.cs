/*
 * Tags a property with a data table column name, which is fixed at construction and read back only
 * through GetColumnName.
 */
using System;

namespace BradeLia.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DataTableColumnNameAttribute : Attribute
    {
        private readonly string _columnName;

        public DataTableColumnNameAttribute(string columnName)
        {
            _columnName = columnName;
        }

        public string GetColumnName()
        {
            return _columnName;
        }
    }
}
