namespace DirectShapeRevitManagement.Settings
{
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
    using BradeLia.Net.Extensions.Primitives;

    /// <summary>
    /// This static class is used to get DraggableRevitSetting variables.
    /// Use this static class for hanger ID creation and planner labels.
    /// </summary>
    public static class DraggableRevitSettings
    {
        /// <summary>
        /// Represents the abbreviation hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting Abbreviation => 
            new AbbreviationRevitSetting();

        /// <summary>
        /// Represents the upper attachment abbreviation hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting UpperAttachmentAbbreviation => 
            new UpperAttachmentAbbreviationRevitSetting();

        /// <summary>
        /// Represents the area name hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting Area => 
            new AreaRevitSetting();

        /// <summary>
        /// Represents the top anchor hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting Anchor => 
            new AnchorRevitSetting();

        /// <summary>
        /// Represents the hanger size hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting HangerSize => 
            new HangerSizeRevitSetting();

        /// <summary>
        /// Represents the hanger type hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting HangerType => 
            new HangerTypeRevitSetting();

        /// <summary>
        /// Represents the hanger hardware quantity hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting HardwareQuantity => 
            new HardwareQuantityRevitSetting();

        /// <summary>
        /// Represents the hanger hardware hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting Hardware => 
            new HardwareRevitSetting();

        /// <summary>
        /// Represents the hanger insulation specification hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting InsulationSpecification => 
            new InsulationSpecificationRevitSetting();

        /// <summary>
        /// Represents the hanger insulation thickness hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting InsulationThickness => 
            new InsulationThicknessRevitSetting();

        /// <summary>
        /// Represents the hanger level hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting Level => 
            new LevelRevitSetting();

        /// <summary>
        /// Represents the hanger number increment hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting NumberIncrement => 
            new NumberIncrementSetting();

        /// <summary>
        /// Represents the hanger package name hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting PackageName => 
            new PackageNameRevitSettings();

        /// <summary>
        /// Represents the hanger rod length extension hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting RodLengthExtension => 
            new RodLengthExtensionRevitSetting();

        /// <summary>
        /// Represents the hanger rod length hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting RodLength => 
            new RodLengthRevitSetting();

        /// <summary>
        /// Represents the hanger wire length hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting WireLength => 
            new WireLengthRevitSetting();

        /// <summary>
        /// Represents the hanger rod quantity hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting RodQuantity => 
            new RodQuantityRevitSetting();

        /// <summary>
        /// Represents the hanger rod size hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting RodSize => 
            new RodSizeRevitSetting();

        /// <summary>
        /// Represents the hanger wire size hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting WireSize => 
            new WireSizeRevitSetting();

        /// <summary>
        /// Represents the hanger rod upper attachment hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting RodUpperAttachment => 
            new RodUpperAttachmentRevitSetting();

        /// <summary>
        /// Represents the hanger spool name hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting SpoolName => 
            new SpoolNameRevitSettings();

        /// <summary>
        /// Represents the hanger support length hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting SupportLength => 
            new SupportLengthRevitSetting();

        /// <summary>
        /// Represents the hanger support offset hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting SupportOffset => 
            new SupportOffsetRevitSetting();

        /// <summary>
        /// Represents the hanger overall span hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting RodOverallSpan => 
            new RodOverallSpanRevitSetting();

        /// <summary>
        /// Represents the hanger system abbreviation hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting SystemAbbreviation => 
            new SystemAbbreviationRevitSetting();

        /// <summary>
        /// Represents the hanger system services abbreviation hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting SystemServicesAbbreviation =>
            new SystemServicesRevitSetting();

        /// <summary>
        /// Represents the hanger text hanger named segment with text value for save.
        /// </summary>
        public static DraggableRevitSetting Text
            => new DraggableRevitSetting(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.Text);

        /// <summary>
        /// Represents the hanger underscore hanger named segment with underscore value for save.
        /// </summary>
        public static DraggableRevitSetting Underscore =>
            new UnderscoreRevitSetting();

        /// <summary>
        /// Represents the hanger dash hanger named segment with dash value for save.
        /// </summary>
        public static DraggableRevitSetting Dash => 
            new DashRevitSetting();

        /// <summary>
        /// Represents the hanger total toughwire length hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting TotalStrapLength =>
            new TotalStrapLengthRevitSetting();

        /// <summary>
        /// Represents the abbreviation hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting ToughwireDeviceAbbreviation =>
            new ToughwireDeviceAbbreviationRevitSetting();

        /// <summary>
        /// Represents the abbreviation hanger named segment with real value for save.
        /// </summary>
        public static DraggableRevitSetting ToughwireAttachmentAbbreviation =>
            new ToughwireAttachmentAbbreviationRevitSetting();

        /// <summary>
        /// Allows creating static settings with custom text.
        /// Used for the custom separartors.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static DraggableRevitSetting GetTextSetting(string text)
        {
            // The same string serves as both the stored value and the displayed value, with the
            // kind fixed to "Text", so a custom separator is saved and shown exactly as typed.
            // Each call builds a new instance, so callers never share one.
            return new DraggableRevitSetting(text, "Text", text);
        }
    }
}
