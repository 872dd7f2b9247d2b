/*
 * Lists the settable fields of one BIM item. These cover ids and unique ids, cloud model and
 * project GUIDs, and the source file and drawing. Classification strings such as FormType, MepType
 * and ElementType sit beside service, specification and material names with their abbreviations.
 * Measured length, weight and gauge values, insulation data, tag number and coordinates complete
 * it. Every field has a setter.
 */
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// SQL table data model. Each item in this class defines what will be represtented in JSON format.
    /// </summary>
    public interface IBIMItem
    {
        string Alias { get; set; }
        string Area { get; set; }
        string BIMFileName { get; set; }
        string BIMFilePath { get; set; }
        /// <summary>
        /// Flags are nullable ints rather than bools, so any of BoughtOutFlag, IsBomableFlag,
        /// IsCutFlag and IsJointFlag can be left as null.
        /// </summary>
        int? BoughtOutFlag { get; set; }
        string CategoryName { get; set; }
        int? CID { get; set; }
        string CloudModelGuid { get; set; }
        string CloudProjectGuid { get; set; }
        string ContentName { get; set; }
        /// <summary>
        /// Coordinates is a list of coordinate models; TagEndCoordinate is a single one.
        /// </summary>
        List<Elements.CoordinateModel> Coordinates { get; set; }
        string Description { get; set; }
        string DrawingColorArgb { get; set; }
        int? DrawingId { get; set; }
        string DrawingName { get; set; }
        string ElementId { get; set; }
        string ElementType { get; set; }
        /// <summary>
        /// FormType and MepType are strings here, while ITraversable and IFabProUploadable use
        /// FormType and MepType enums, so moving data between them needs a conversion.
        /// </summary>
        string FormType { get; set; }
        double? Gauge { get; set; }
        string GloballyUniqueId { get; set; }
        /// <summary>
        /// Id, JobId, PackageId, DrawingId and CID are nullable ints, so an item can carry null
        /// ids.
        /// </summary>
        int? Id { get; set; }
        string Insulation { get; set; }
        double? InsulationArea { get; set; }
        double? InsulationGauge { get; set; }
        string InsulationSpecification { get; set; }
        int? IsBomableFlag { get; set; }
        int? IsCutFlag { get; set; }
        int? IsJointFlag { get; set; }
        int? JobId { get; set; }
        double? Length { get; set; }
        string Manufacturer { get; set; }
        string MaterialAbbrv { get; set; }
        /// <summary>
        /// MaterialGauge is a nullable int, while Gauge and InsulationGauge are nullable doubles.
        /// </summary>
        int? MaterialGauge { get; set; }
        string MaterialName { get; set; }
        double? MaterialThickness { get; set; }
        string MepType { get; set; }
        string Notes { get; set; }
        int? PackageId { get; set; }
        string PartGuid { get; set; }
        string ProductCode { get; set; }
        string ServiceAbbreviation { get; set; }
        string ServiceName { get; set; }
        string ServiceType { get; set; }
        string Size { get; set; }
        string SourceName { get; set; }
        string Specification { get; set; }
        string SpecificationAbbreviation { get; set; }
        string Status { get; set; }
        Elements.CoordinateModel TagEndCoordinate { get; set; }
        string TagNumber { get; set; }
        string UniqueId { get; set; }
        string VersionNumber { get; set; }
        double? Weight { get; set; }
    }
}
