namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeControl.Model.Hangers.Settings;
    using DirectShapeManagement.Models;
    using DirectShapeModel.Enums;
    using System.Linq;
    using DirectShapeRevitManagement.Models.NamingConfigurations;

    /// <summary>
    /// Represents the abbreviation hanger named segment with real value for save.
    /// </summary>
    public class UpperAttachmentAbbreviationRevitSetting : DraggableRevitSetting
    {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="UpperAttachmentAbbreviationRevitSetting"/> class.
        /// </summary>
        public UpperAttachmentAbbreviationRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.UpperAttachmentAbbreviation)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpperAttachmentAbbreviationRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public UpperAttachmentAbbreviationRevitSetting(UpperAttachmentAbbreviationRevitSetting example) : base(example)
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
            // The checks run in this order: a mono hanger uses its single rod, a wire-based hanger
            // uses the left wire's primary anchor, and a trapeze hanger uses its rods. Any other
            // type gives an empty segment.
            if (settings is MonoHangerSettings monoHangerSettings) 
            {
                return GetAttachmentAbbreviationByType(namingSettings, monoHangerSettings.Rod.RodTopHardware);
            }
            if(settings is IWireBased wireBased)
            {
                // The primary anchor type is passed where a RodTopHardware is expected, so this
                // depends on that type being a RodTopHardware itself.
                return GetAttachmentAbbreviationByType(namingSettings, wireBased.LeftWire.WirePrimaryAnchorType);
            }
            if (settings is TrapezeHangerSettings trapezeSetting)
            {
                // When all rods share one top hardware, a single abbreviation is returned. When
                // they differ, there is one abbreviation per rod in rod order, joined with "-".
                // For example, two rods with abbreviations A and B give "A-B".
                bool isAllTopAttachmentsTheSame = trapezeSetting.Rods.Select(r => r.RodTopHardware).Distinct().Count() <= 1;
                if(isAllTopAttachmentsTheSame)
                {
                    // This calls First, which throws if the trapeze has no rods. An empty rod list
                    // still passes the check above, because a distinct count of zero is at most
                    // one.
                    return GetAttachmentAbbreviationByType(namingSettings, trapezeSetting.Rods.First().RodTopHardware);
                }
                else
                {
                    // A rod whose hardware has no configured abbreviation still takes its place in
                    // the list as an empty entry, so the result can contain adjacent dashes.
                    return string.Join("-", trapezeSetting.Rods.Select(r => GetAttachmentAbbreviationByType(namingSettings, r.RodTopHardware)));
                }
            }
            return string.Empty;
        }

        private string GetAttachmentAbbreviationByType(HangerNamingRevitConfiguration namingSettings, RodTopHardware rodTopHardware)
        {
            // This uses the general Abbreviations map keyed by RodTopHardware. Missing keys give
            // an empty string.
            var abbreviations = namingSettings.Abbreviations;
            if (!abbreviations.TryGetValue(rodTopHardware, out var abbreviation))
            {
                return string.Empty;
            }
            return abbreviation.Value;
        }
    }
}
