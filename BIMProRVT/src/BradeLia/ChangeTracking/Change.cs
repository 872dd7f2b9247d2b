/*
 * Records one changed property as its name with its previous and current values, and formats it as
 * three lines for display.
 */
using System;

namespace BradeLia.ChangeTracking
{
    /// <summary>
    /// Holder class for changed properties
    /// </summary>
    internal class Change
    {
        public string Name { get; set; }
        public object PreviousValue { get; set; }
        public object CurrentValue { get; set; }

        public override string ToString()
        {
            // Null values print as empty text, so a value that became null shows an empty Current
            // line.
            string oldValue = PreviousValue == null ? string.Empty : PreviousValue.ToString();
            string newValue = CurrentValue == null ? string.Empty : CurrentValue.ToString();

            return "Name: " + Name + Environment.NewLine +
                "\tPrevious: " + oldValue + Environment.NewLine +
                "\tCurrent: " + newValue;
        }
    }
}
