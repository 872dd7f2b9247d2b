using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BradeLia.Common.Attributes;

namespace BradeLia.Net.Extensions.System_Classes
{
    /// <summary>
    /// Turns objects into a table, one row per object and one column per property, and writes tables
    /// as tab- or comma-separated text.
    /// </summary>
    public static class DataTableExtensions
    {
        /// <summary>
        /// Columns are the public properties of the items' own types, in the order first met, so the
        /// subclasses in a list of base-class items each add their properties. A column takes the name of
        /// the property's <see cref="DataTableColumnNameAttribute"/> when <paramref name="useColumnNameAttributes"/>
        /// is set, else the property name. With <paramref name="simpleValuesOnly"/>, properties that hold
        /// collections or other objects are left out; otherwise they are written as text.
        /// </summary>
        public static DataTable CreateDataTable<T>(this IEnumerable<T> items, bool useColumnNameAttributes = true, bool simpleValuesOnly = true)
        {
            var table = new DataTable(typeof(T).Name);
            var itemList = items?.Where(x => x != null).ToList() ?? new List<T>();
            var columns = new List<(string name, PropertyInfo property)>();

            foreach (var type in itemList.Select(x => x.GetType()).DefaultIfEmpty(typeof(T)).Distinct())
            {
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!property.CanRead || property.GetIndexParameters().Length > 0 || (simpleValuesOnly && !isSimple(property.PropertyType)))
                    {
                        continue;
                    }

                    var name = (useColumnNameAttributes ? property.GetCustomAttribute<DataTableColumnNameAttribute>()?.GetColumnName() : null) ?? property.Name;
                    if (columns.Any(x => x.name == name))
                    {
                        continue;
                    }

                    columns.Add((name, property));
                    table.Columns.Add(name, typeof(string));
                }
            }

            foreach (var item in itemList)
            {
                var row = table.NewRow();
                foreach (var (name, property) in columns)
                {
                    var itemProperty = item.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (itemProperty != null && itemProperty.GetIndexParameters().Length == 0)
                    {
                        row[name] = itemProperty.GetValue(item)?.ToString() ?? string.Empty;
                    }
                }
                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// Turns each row back into a new <typeparamref name="T"/>, setting the writable properties whose
        /// name (or <see cref="DataTableColumnNameAttribute"/> name) is a column of the table. Empty
        /// cells leave the property at its default; text is converted to the property's type.
        /// </summary>
        public static List<T> FromDataTable<T>(this DataTable table) where T : new()
        {
            var result = new List<T>();
            if (table == null)
            {
                return result;
            }

            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.CanWrite && x.GetIndexParameters().Length == 0)
                .Select(x => (property: x, column: table.Columns.Contains(x.Name) ? x.Name : x.GetCustomAttribute<DataTableColumnNameAttribute>()?.GetColumnName()))
                .Where(x => x.column != null && table.Columns.Contains(x.column))
                .ToList();

            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (var (property, column) in properties)
                {
                    var value = row[column];
                    if (value == null || value == DBNull.Value || (value is string text && text.Length == 0 && property.PropertyType != typeof(string)))
                    {
                        continue;
                    }

                    property.SetValue(item, convert(value, property.PropertyType));
                }
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Writes the table as tab-separated text, the column names first when <paramref name="includeHeaders"/> is set.
        /// </summary>
        public static void CreateTsv(this DataTable table, string filePath, bool includeHeaders = true, bool append = false)
        {
            write(table, filePath, "\t", includeHeaders, append);
        }

        /// <summary>
        /// Writes the table as comma-separated text, the column names first when <paramref name="includeHeaders"/> is set.
        /// </summary>
        public static void CreateCsv(this DataTable table, string filePath, bool includeHeaders = true, bool append = false)
        {
            write(table, filePath, ",", includeHeaders, append);
        }

        private static void write(DataTable table, string filePath, string delimiter, bool includeHeaders, bool append)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(folder);

            var text = new StringBuilder();
            if (includeHeaders)
            {
                text.AppendLine(string.Join(delimiter, table.Columns.Cast<DataColumn>().Select(x => escape(x.ColumnName, delimiter))));
            }

            foreach (DataRow row in table.Rows)
            {
                text.AppendLine(string.Join(delimiter, row.ItemArray.Select(x => escape(x?.ToString() ?? string.Empty, delimiter))));
            }

            if (append)
            {
                File.AppendAllText(filePath, text.ToString());
            }
            else
            {
                File.WriteAllText(filePath, text.ToString());
            }
        }

        /// <summary>
        /// Quotes a value that holds the delimiter, a quote or a line break, doubling its quotes.
        /// </summary>
        internal static string escape(string value, string delimiter)
        {
            return value.Contains(delimiter) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r")
                ? "\"" + value.Replace("\"", "\"\"") + "\""
                : value;
        }

        private static object convert(object value, Type type)
        {
            var targetType = Nullable.GetUnderlyingType(type) ?? type;
            if (targetType.IsInstanceOfType(value))
            {
                return value;
            }

            var text = value.ToString();
            if (targetType.IsEnum)
            {
                return Enum.Parse(targetType, text);
            }

            if (targetType == typeof(Guid))
            {
                return Guid.Parse(text);
            }

            return Convert.ChangeType(text, targetType, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static bool isSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }
    }
}
