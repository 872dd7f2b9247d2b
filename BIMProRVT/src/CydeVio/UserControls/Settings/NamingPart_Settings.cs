/*
 * Stores one name part's settings (text entry flag and value, property, delimiter, order) and
 * copies them field by field.
 */
namespace CydeVio.UserControls.Settings
{
    public class NamingPart_Settings
    {
        /// <summary>
        /// New parts are text entries unless set otherwise.
        /// </summary>
        public bool IsTextEntry { get; set; } = true;
        public string TextEntryValue { get; set; }
        public string Property { get; set; }
        public string Delimiter { get; set; }
        public int Order { get; set; }

        public NamingPart_Settings Clone()
        {
            return new NamingPart_Settings()
            {
                IsTextEntry = this.IsTextEntry,
                TextEntryValue = this.TextEntryValue,
                Property = this.Property,
                Delimiter = this.Delimiter,
                Order = this.Order
            };
        }
    }
}
