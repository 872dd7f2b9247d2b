using System.ComponentModel;

namespace ObroLix.Hangers
{
    /// <summary>
    /// Lists options provided to calculate default column display order, the dependencies between them, and to what ReportRow Description() method each corresponds.
    /// </summary>
    public enum HangerReportingColumns
    {
        /// <summary>
        /// Mark parameter value.
        /// </summary>
        [Description("Mark")]
        Mark,

        /// <summary>
        /// Element name without Run Number.
        /// </summary>
        [Description("Spool Name")]
        SpoolName,

        /// <summary>
        /// Element description.
        /// </summary>
        [Description("Description")]
        Description,

        /// <summary>
        /// Nominal element size.
        /// </summary>
        [Description("Size (Inches)")]
        Size,

        /// <summary>
        /// Material of element.
        /// </summary>
        [Description("Material")]
        Material,

        /// <summary>
        /// Spool Service Name.
        /// </summary>
        [Description("Service Name")]
        ServiceName,

        /// <summary>
        /// Hanger Base Name.
        /// </summary>
        [Description("Hanger Name")]
        HangerName,

        /// <summary>
        /// Hanger Base Name editable.
        /// Used to base the name off service type.
        /// </summary>
        [Description("Hanger Name (Editable)")]
        HangerNameEditable,

        /// <summary>
        /// Hanger Group descriptor.
        /// </summary>
        [Description("Group")]
        Group,

        /// <summary>
        /// Hanger color.
        /// </summary>
        [Description("Service Color")]
        ServiceColor,

        /// <summary>
        /// Diameter of threaded rod
        /// </summary>
        [Description("Rod Diameter")]
        RodDiameter,

        /// <summary>
        /// Number of individual rods.
        /// </summary>
        [Description("Rod Count")]
        RodCount,

        /// <summary>
        /// Bottom of the insulation or pipe element depending if the service is insulated or not.
        /// </summary>
        [Description("Bottom Of Pipe/Insulation")]
        BottomOfPipeElevation,

        /// <summary>
        /// Ancillary (Support) item data.
        /// </summary>
        [Description("Ancillary List (Element (Quantity/ Length))")]
        AncillaryList,

        /// <summary>
        /// Dimension data aggregated into a string array.
        /// </summary>
        [Description("Dimension Data")]
        DimensionData,

        /// <summary>
        /// Attachments data aggregated into a string array.
        /// </summary>
        [Description("Attachment List (Size/ Rod Extension/ Description)")]
        AttachmentList,

        /// <summary>
        /// Hanger notes.
        /// </summary>
        [Description("Notes")]
        Notes,

        /// <summary>
        /// User editable Comments field.
        /// </summary>
        [Description("Comments")]
        Comments,

        /// <summary>
        /// Pipe length description.
        /// </summary>
        [Description("Length (Feet)")]
        Length,

        /// <summary>
        /// Hanger type descriptor.
        /// </summary>
        [Description("Type")]
        Type,

        /// <summary>
        /// Unified HangerSpecifications report.
        /// </summary>
        [Description("Hanger Specifications")]
        HangerSpecifications,

        /// <summary>
        /// Unified TotalLength report.
        /// </summary>
        [Description("Total Length (feet)")]
        TotalLength
    }
}
