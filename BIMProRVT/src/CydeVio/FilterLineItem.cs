/*
 * Pairs a property name with a column name, with equality and hashing based on PropertyName alone.
 * Two items naming the same property under different columns therefore count as duplicates in sets
 * and dictionary keys.
 */
namespace CydeVio
{
    public class FilterLineItem
    {
        public FilterLineItem(string propertyName, string columnName)
        {
            PropertyName = propertyName;
            ColumnName = columnName;
        }

        public string PropertyName { get; private set; }
        public string ColumnName { get; private set; }



        public override bool Equals(object obj)
        {
            return this.PropertyName.Equals((obj as FilterLineItem)?.PropertyName);
        }

        public override int GetHashCode()
        {
            return this.PropertyName.GetHashCode();
        }
    }
}
