/*
 * Wraps a filter value with a display name and validity flag, with equality and hashing based on
 * Value alone.
 */
using System.Text.RegularExpressions;

namespace CydeVio
{
    public class FilterListItem
    {
        private const string DefaultDisplayName = "<Not Set>";

        public object Value { get; private set; }

        public string DisplayName { get; private set; }

        public bool IsValid { get; private set; }

        /// <summary>
        /// Left-pads each digit run to ten characters so that text order follows number order.
        /// "Level 2" becomes "Level 0000000002" and sorts before "Level 0000000010".
        /// </summary>
        public string SortValue
        {
            get
            {
                return padNumbers(this.DisplayName);
            }
        }

        public FilterListItem(object value, string displayName, bool isValid = true)
        {
            this.Value = value;
            this.DisplayName = displayName;
            this.IsValid = isValid;
        }

        public FilterListItem(object value, bool isValid = true)
        {
            this.Value = value;
            // A null value shows as "<Not Set>".
            this.DisplayName = value?.ToString() ?? DefaultDisplayName;
            this.IsValid = isValid;
        }

        public override bool Equals(object obj)
        {
            // Two items that both hold a null Value are equal. A null Value against a non-null one
            // falls through to the last line and yields false.
            if (this.Value == null)
                if ((obj as FilterListItem)?.Value == null)
                    return true;
            return this.Value?.Equals((obj as FilterListItem)?.Value) ?? false;
        }

        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return DisplayName ?? string.Empty;
        }

        private static string padNumbers(string input)
        {
            return Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));
        }
    }
}
