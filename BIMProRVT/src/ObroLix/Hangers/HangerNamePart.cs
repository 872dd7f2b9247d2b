using System;
using BradeLia.UI.Extensions;
using System.Linq;
using BradeLia.Logging;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using System.Xml.Serialization;

namespace ObroLix.Hangers
{
    /// <summary>
    /// Represents one part of the hanger name
    /// </summary>
    public class HangerNamePart : IViewModel, IComparable<HangerNamePart>
    {
        /// <summary>
        /// Gets or sets the boolean representing whether the Name Part is a static text entry, or is a hanger part property.
        /// </summary>
        public bool IsTextEntry { get => Get(() => IsTextEntry, true); set => SetNotifyValidate(value, nameof(DisplayValue)); }

        /// <summary>
        /// Gets or sets the string representing the static text. 
        /// </summary>
        public string TextEntryValue { get => Get(() => TextEntryValue, "H"); set => SetNotifyValidate(value, nameof(DisplayValue)); }

        /// <summary>
        /// Gets or sets hanger part property. For example H1, H2, H3, H4, etc.
        /// </summary>
        public string HangerPartProperty { get => Get(() => HangerPartProperty); set => SetNotifyValidate(value, nameof(DisplayValue)); }

        /// <summary>
        /// Gets or sets the string representing what is shown between the name parts. For example, the "-" in the name "H-1-2".
        /// </summary>
        public string Delimiter { get => Get(() => Delimiter, "-"); set => SetNotifyValidate(value, nameof(DisplayValue)); }

        /// <summary>
        /// Gets or sets the position/order in the name for this Name Part.
        /// </summary>
        public int Order { get => Get(() => Order); set => SetNotifyValidate(value, nameof(DisplayValue)); }

        /// <summary>
        /// A new part uses the getter defaults: text entry "H" with delimiter "-", so its
        /// DisplayValue is "H-". The delimiter is always appended, including on the last part.
        /// </summary>
        public HangerNamePart() { }

        public HangerNamePart Clone()
        {
            return this.CloneFields<HangerNamePart>();
        }

        /// <summary>
        /// Name Parts are compared by their order
        /// </summary>
        public int CompareTo(HangerNamePart other)
        {
            // Only Order is compared, so parts with equal Order compare as 0. A null other throws.
            return Order.CompareTo(other.Order);
        }

        /// <summary>
        /// The property displayed when the part is part of a group
        /// </summary>
        [XmlIgnore]
        public string DisplayValue => (IsTextEntry ? TextEntryValue : HangerPartProperty) + Delimiter;

        /// <summary>
        /// Not serialized, so it reads as true after every load.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected { get => Get(() => IsSelected, true); set => SetNotifyValidate(value); }
    }
}
