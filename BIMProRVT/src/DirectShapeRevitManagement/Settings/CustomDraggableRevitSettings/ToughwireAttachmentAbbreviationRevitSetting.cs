namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeModel.Enums;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Net.Extensions.Primitives;

    /// <summary>
    /// Represents the abbreviation hanger named segment with real value for save.
    /// </summary>
    internal class ToughwireAttachmentAbbreviationRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToughwireAttachmentAbbreviationRevitSetting"/> class.
        /// </summary>
        public ToughwireAttachmentAbbreviationRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.ToughwireAttachmentAbbreviation)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToughwireAttachmentAbbreviationRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public ToughwireAttachmentAbbreviationRevitSetting(ToughwireAttachmentAbbreviationRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the hanger abbreviation value from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger abbreviation from the given context.</returns>
        public override string GetValue(
            DirectShape shape,
            HangerSettings settings,
            HangerNamingRevitConfiguration namingSettings)
        {
            // Hangers that are not wire based return an empty segment. Only the left wire is read,
            // so the right wire never affects the abbreviation.
            if (!(settings is IWireBased wireBased))
            {
                return string.Empty;
            }

            var attachmentAbbreviations = namingSettings.ToughwireAttachmentAbbreviations;
            var secondaryAnchorType = wireBased.LeftWire.WireSecondaryAnchorType;
            var descriptionOfSecondaryAnchorType = secondaryAnchorType.GetDescription();
            var descriptionOfPrimaryAnchorType = wireBased.LeftWire.WirePrimaryAnchorType.GetDescription();
            // The secondary anchor type is used when it is set to anything other than its default
            // enum value. Otherwise the primary anchor type is used. The chosen key is the enum
            // description, not the enum name, so the configured dictionary keys must match the
            // descriptions.
            var abbreviationKey = 
                secondaryAnchorType != default(WireSecondaryAnchorTypes)
                ? descriptionOfSecondaryAnchorType
                : descriptionOfPrimaryAnchorType;
            
            // If no abbreviation is configured for that description, the segment is empty instead
            // of throwing.
            if(attachmentAbbreviations.TryGetValue(abbreviationKey, out var attachmentAbbreviation))
            {
                return attachmentAbbreviation.Value;
            }
            return string.Empty;
        }
    }
}
