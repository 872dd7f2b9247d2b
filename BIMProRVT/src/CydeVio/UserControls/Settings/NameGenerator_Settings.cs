/*
 * Holds name generator settings, the naming parts plus numbering options, with a default preset
 * and a deep copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CydeVio.UserControls.Settings
{
    public class NameGenerator_Settings
    {
        public List<NamingPart_Settings> NamingParts { get; set; }
        public bool AutoIncrement { get; set; }
        public int StartingNumber { get; set; }
        public int NumberOfDigits { get; set; }

        /// <summary>
        /// The expression body calls getDefault on every read, so each caller gets a new instance
        /// it can change freely.
        /// </summary>
        public static NameGenerator_Settings Default => getDefault();

        private static NameGenerator_Settings getDefault()
        {
            var namePart = new NamingPart_Settings()
            {
                TextEntryValue = "H",
                Delimiter = "-"
            };
            // One text part "H" with delimiter "-", numbering off, starting at 1 with 1 digit.
            return new NameGenerator_Settings()
            {
                NamingParts = new List<NamingPart_Settings> { namePart },
                AutoIncrement = false,
                StartingNumber = 1,
                NumberOfDigits = 1
            };
        }

        public NameGenerator_Settings Clone()
        {
            // Parts are copied through their own Clone; a null list or null entry stays null.
            return new NameGenerator_Settings()
            {
                NamingParts = this.NamingParts?.Select(x=> x?.Clone()).ToList(),
                AutoIncrement = this.AutoIncrement,
                StartingNumber = this.StartingNumber,
                NumberOfDigits = this.NumberOfDigits
            };
        }
    }
}
