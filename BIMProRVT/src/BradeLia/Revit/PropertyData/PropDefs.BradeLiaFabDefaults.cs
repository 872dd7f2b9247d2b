/*
 * Keeps one ready-made instance of each BradeLiaFab property definition type, exposed as static
 * get-only properties of a static class nested in the partial PropDefs class. Each property has
 * the same name as its type. Each is set once by its initializer when the runtime initializes
 * BradeLiaFabDefaults. Every caller reading a member such as PropDefs.BradeLiaFabDefaults.Weight
 * therefore gets the same object for the life of the application domain. No initializer reads
 * another member, so their textual order carries no dependency.
 */
using Autodesk.Revit.DB;

namespace BradeLia.Revit.PropertyData
{
    public static partial class PropDefs
    {
// ******** BradeLiaFab Property Defaults ******** ******** ******** ******** ********
        public static class BradeLiaFabDefaults
        {
            // ContentManager_Revit.BradeLiaFab.PropertyDefinitions
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Alias Alias { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Alias();
            /// <summary>
            /// Types are written with their full namespace because no using directive imports the
            /// PropertyDefinitions namespace, and each property shares its type's name. Spelling
            /// out the type keeps every declaration and every new expression unambiguous.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Area Area { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Area();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.BIMElementType BIMElementType { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.BIMElementType();
            /// <summary>
            /// BIMFileName and BIMFilePath are distinct types with one instance each, so callers
            /// can tell the two definitions apart by reference as well as by type.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.BIMFileName BIMFileName { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.BIMFileName();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.BIMFilePath BIMFilePath { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.BIMFilePath();
            /// <summary>
            /// BradeLiaFabDefaults is not partial and declares no static constructor, so these
            /// initializers are the only assignments its get-only properties can ever receive.
            /// After type initialization, no code can point them at another object.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.BoughtOut BoughtOut { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.BoughtOut();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.CategoryName CategoryName { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.CategoryName();
            /// <summary>
            /// The type has no static constructor, so the runtime may run all of these initializers
            /// at any moment up to the first access of a member. A definition's constructor
            /// therefore cannot count on other startup work having finished before it runs.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.CID CID { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.CID();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.CloudModelGuid CloudModelGuid { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.CloudModelGuid();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.CloudProjectGuid CloudProjectGuid { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.CloudProjectGuid();
            /// <summary>
            /// The runtime runs the type initializer once, even if several threads touch the class
            /// at the same time. Concurrent first reads all observe the same instances rather than
            /// separate copies.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ContentName ContentName { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ContentName();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Coordinates Coordinates { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Coordinates();
            /// <summary>
            /// If any one of these constructors throws, type initialization fails as a whole. Every
            /// later read of any member of BradeLiaFabDefaults then throws
            /// TypeInitializationException, including members whose own constructors succeeded.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Description Description { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Description();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.DrawingColorArgb DrawingColorArgb { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.DrawingColorArgb();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.DrawingName DrawingName { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.DrawingName();
            /// <summary>
            /// Full qualification matters most here, because the using directive imports
            /// Autodesk.Revit.DB, which has its own ElementId type. A bare ElementId in this line
            /// could bind to Revit's type or to this property instead of the BradeLiaFab
            /// definition.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ElementId ElementId { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ElementId();
            /// <summary>
            /// EndPrep1 to EndPrep4 are four separate types, each with its own shared instance.
            /// Supporting another one takes a new definition type and a new line here, not an
            /// index.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.EndPrep1 EndPrep1 { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.EndPrep1();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.EndPrep2 EndPrep2 { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.EndPrep2();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.EndPrep3 EndPrep3 { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.EndPrep3();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.EndPrep4 EndPrep4 { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.EndPrep4();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.FormType FormType { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.FormType();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Gauge Gauge { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Gauge();
            /// <summary>
            /// GloballyUniqueId and UniqueId further down are separate definition types with
            /// separate instances. Code that compares definitions by reference must pick the
            /// intended one.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.GloballyUniqueId GloballyUniqueId { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.GloballyUniqueId();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Insulation Insulation { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Insulation();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.InsulationArea InsulationArea { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.InsulationArea();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.InsulationGauge InsulationGauge { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.InsulationGauge();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.InsulationSpecification InsulationSpecification { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.InsulationSpecification();
            /// <summary>
            /// Members are listed in case-insensitive alphabetical order. For example, MEPType
            /// follows MaterialThickness because "mep" sorts after "mat", even though a
            /// case-sensitive ordinal sort would put it first. New entries should keep that order
            /// so the list stays easy to scan.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.IsBOM IsBOM { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.IsBOM();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.IsCut IsCut { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.IsCut();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.IsJoint IsJoint { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.IsJoint();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.JobId JobId { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.JobId();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Length Length { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Length();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Manufacturer Manufacturer { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Manufacturer();
            /// <summary>
            /// Every reader shares the instance returned here. If a definition type exposes
            /// settable state, a change made through one reader is visible to all of them for the
            /// rest of the domain's lifetime.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MaterialAbbrv MaterialAbbrv { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MaterialAbbrv();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MaterialGauge MaterialGauge { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MaterialGauge();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MaterialName MaterialName { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MaterialName();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MaterialThickness MaterialThickness { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MaterialThickness();
            /// <summary>
            /// MEPType sits after the Material entries for the same case-insensitive ordering
            /// reason given above.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MEPType MEPType { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.MEPType();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Notes Notes { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Notes();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.PackageId PackageId { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.PackageId();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.PartGuid PartGuid { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.PartGuid();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ProductCode ProductCode { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ProductCode();
            /// <summary>
            /// ServiceAbbreviation, ServiceName and ServiceType are independent definitions.
            /// Nothing in this class links them, so any relation between their values has to come
            /// from the code that uses them.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ServiceAbbreviation ServiceAbbreviation { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ServiceAbbreviation();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ServiceName ServiceName { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ServiceName();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ServiceType ServiceType { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.ServiceType();
            /// <summary>
            /// Size is a plain member like the rest and is not derived from Length or Gauge. Each
            /// definition is constructed with its parameterless constructor and nothing else.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Size Size { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Size();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.SourceName SourceName { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.SourceName();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Specification Specification { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Specification();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.SpecificationAbbreviation SpecificationAbbreviation { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.SpecificationAbbreviation();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Status Status { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Status();
            /// <summary>
            /// TagEndCoordinate is a definition of its own, separate from Coordinates above. Both
            /// are created the same way, and neither refers to the other.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.TagEndCoordinate TagEndCoordinate { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.TagEndCoordinate();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.TagNumber TagNumber { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.TagNumber();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.UniqueId UniqueId { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.UniqueId();
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.VersionNumber VersionNumber { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.VersionNumber();
            /// <summary>
            /// Weight closes the alphabetical list. A member added after it must still sort
            /// correctly, must use its type's full namespace, and must have a constructor that
            /// cannot throw, or the whole class becomes unusable.
            /// </summary>
            public static ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Weight Weight { get; } = new ContentManager_Revit.BradeLiaFab.PropertyDefinitions.Weight();
        }

    }
}
