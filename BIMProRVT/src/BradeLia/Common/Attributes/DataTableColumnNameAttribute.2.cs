/*
 * Attribute for properties only that stores a column name and returns it through the GetColumnName
 * method rather than through a property.
 */
using System;

namespace BradeLia.Common.Attributes
{
  [AttributeUsage(AttributeTargets.Property)]
  public class DataTableColumnNameAttribute : Attribute
  {
    private string _columnName;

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
