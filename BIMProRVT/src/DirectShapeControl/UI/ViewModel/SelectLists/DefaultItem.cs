/*
 * Pairs a display name with an arbitrary value for select lists. Two items compare equal when
 * either their names or their values match.
 */
using HangerWorksPro.Settings;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.UI.ViewModel.SelectLists
{
    public class DefaultItem
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public DefaultItem(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public override bool Equals(object obj)
        {
            var item = obj as DefaultItem;

            if (item == null)
            {
                return false;
            }

            // Equality holds if the names are equal or object.Equals finds the values equal; a
            // null argument or one that is not a DefaultItem gives false.
            return string.Equals(this.Name, item.Name) || object.Equals(this.Value, item.Value);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
