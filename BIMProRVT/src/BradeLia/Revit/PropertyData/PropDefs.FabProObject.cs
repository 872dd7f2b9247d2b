/*
 * Builds fixed, named catalogs of property descriptors that other code can refer to instead of
 * repeating raw key strings. The FabProObject catalog turns each string key into a typed
 * FabProObject_PropDefintion<T> through a cast, so the type argument records the kind of value
 * held under that key. The Class.Element and Class.ElementType catalogs instead wrap plain names
 * in ClassDef_Element and ClassDef_ElementType objects through their constructors. Every entry is
 * a get-only static property with an initializer, so it is created once when its nested class is
 * first used, and the same instance is returned on each later access. The catalogs share no state
 * and need no call order.
 */
using BradeLia.Revit.PropertyData.PropertyDefinitions.Class;
using System.Collections.Generic;
using Elements;

namespace BradeLia.Revit.PropertyData
{
    public static partial class PropDefs
    {
        /// <summary>
        /// Each member pairs a key string with a value type, and the member name usually equals the
        /// key but not always. BoughtOut uses "BoughtOutFlag" and FormTypeString uses
        /// "FormType_String", so anything matching by key must use the string in the cast, not the
        /// property name. All initializers here run together when this class is first touched. If
        /// the conversion threw for any one string, access to any member would surface a
        /// TypeInitializationException, not just access to that one entry.
        /// </summary>
        internal static class FabProObject
        {
            /// <summary>
            /// The cast compiles only because FabProObject_PropDefintion&lt;T&gt; declares a
            /// conversion from string. The string becomes the key, and T, here string, is the value
            /// type this definition is declared for.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Alias { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Alias";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Area { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Area";
            /// <summary>
            /// Property name and key differ here: the property is BoughtOut but the key is
            /// "BoughtOutFlag". Nothing in this code ties the two together, so renaming the
            /// property leaves the key unchanged, while editing the string changes the key that
            /// every user of BoughtOut refers to.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?> BoughtOut { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?>)"BoughtOutFlag";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> CategoryName { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"CategoryName";
            /// <summary>
            /// Numeric identifiers such as CID, DrawingId, Id, JobId and PackageId are nullable
            /// ints, so a definition can carry null as distinct from 0.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?> CID { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?>)"CID";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> CloudModelGuid { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"CloudModelGuid";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> CloudProjectGuid { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"CloudProjectGuid";
            /// <summary>
            /// Coordinates, CustomDataModels and DimensionModels are the only list-valued
            /// definitions in this catalog. CustomDataModel is named through the PriraFen.Data
            /// namespace, while the other two element types are named without qualification.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<List<CoordinateModel>> Coordinates { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<List<CoordinateModel>>)"Coordinates";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<List<PriraFen.Data.CustomDataModel>> CustomDataModels { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<List<PriraFen.Data.CustomDataModel>>)"CustomDataModels";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Description { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Description";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<List<DimensionModel>> DimensionModels { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<List<DimensionModel>>)"DimensionModels";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?> DrawingId { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?>)"DrawingId";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> DrawingName { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"DrawingName";
            /// <summary>
            /// ElementId is typed as string rather than int?, unlike Id and the other numeric
            /// identifiers, so a value under this key is text.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> ElementId { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"ElementId";
            /// <summary>
            /// The four end-prep keys are numbered 1 to 4 and are all strings. Each is a separate
            /// key, so a fifth would need its own entry.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> EndPrep1 { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"EndPrep1";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> EndPrep2 { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"EndPrep2";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> EndPrep3 { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"EndPrep3";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> EndPrep4 { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"EndPrep4";
            /// <summary>
            /// FormType and FormTypeString are a pair: the first is typed by the
            /// Common.Enumerations.FormType enum under "FormType", the second is a string under
            /// "FormType_String". The same enum-plus-string pattern repeats for MepType, ObjectType
            /// and RevitElementType, each string key ending in "_String".
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<Common.Enumerations.FormType> FormType { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<Common.Enumerations.FormType>)"FormType";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> FormTypeString { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"FormType_String";
            /// <summary>
            /// Gauge is a nullable double, while MaterialGauge further down is a string. They are
            /// separate keys with different value types, so one cannot stand in for the other.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> Gauge { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"Gauge";
            /// <summary>
            /// GloballyUniqueId and UniqueId further down are distinct keys, even though both hold
            /// strings.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> GloballyUniqueId { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"GloballyUniqueId";
            /// <summary>
            /// HangerCuts is typed as a single PriraFen.Controllers_2_5.RevitItem, not a list, and
            /// so is Subcomponents. The related HangerCutIndex and HangerCutType are separate int?
            /// and string keys.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<PriraFen.Controllers_2_5.RevitItem> HangerCuts { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<PriraFen.Controllers_2_5.RevitItem>)"HangerCuts";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?> HangerCutIndex { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?>)"HangerCutIndex";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> HangerCutType { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"HangerCutType";
            /// <summary>
            /// The hanger rod measurements are nullable doubles, and this code fixes no unit or
            /// range for them.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> HangerRodLength1 { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"HangerRodLength1";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> HangerRodLength2 { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"HangerRodLength2";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> HangerRodSize { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"HangerRodSize";
            /// <summary>
            /// This Id belongs to the FabProObject catalog and is unrelated to Class.Element.Id
            /// below. Because the names clash, the two are reached through their nested class
            /// names.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?> Id { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?>)"Id";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Insulation { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Insulation";
            /// <summary>
            /// InsulationArea and InsulationGauge are numeric, while Insulation and
            /// InsulationSpecification are strings. Area, near the top of the list, is also a
            /// string rather than a number.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> InsulationArea { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"InsulationArea";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> InsulationGauge { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"InsulationGauge";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> InsulationSpecification { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"InsulationSpecification";
            /// <summary>
            /// JobId is int? but JobNumber is a string, the same split used for PackageId and
            /// PackageNumber below.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?> JobId { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?>)"JobId";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> JobNumber { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"JobNumber";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> JobTitle { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"JobTitle";
            /// <summary>
            /// Length and LengthAdjust are separate nullable double keys, and nothing here combines
            /// them.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> Length { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"Length";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> LengthAdjust { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"LengthAdjust";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Manufacturer { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Manufacturer";
            /// <summary>
            /// The material keys all hold strings, including MaterialThickness, whereas
            /// WallThickness near the end is a nullable double.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> MaterialAbbrv { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"MaterialAbbrv";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> MaterialGauge { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"MaterialGauge";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> MaterialName { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"MaterialName";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> MaterialThickness { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"MaterialThickness";
            /// <summary>
            /// Typed by the Common.Enumerations.MepType enum, while MepTypeString on the next line
            /// holds the text form under "MepType_String".
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<Common.Enumerations.MepType> MepType { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<Common.Enumerations.MepType>)"MepType";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> MepTypeString { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"MepType_String";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Notes { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Notes";
            /// <summary>
            /// ObjectType follows the same pairing, with ObjectTypeString under
            /// "ObjectType_String".
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<Common.Enumerations.ObjectType> ObjectType { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<Common.Enumerations.ObjectType>)"ObjectType";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> ObjectTypeString { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"ObjectType_String";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?> PackageId { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<int?>)"PackageId";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> PackageName { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"PackageName";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> PackageNumber { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"PackageNumber";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> PartGuid { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"PartGuid";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> ProductCode { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"ProductCode";
            /// <summary>
            /// RevitElementType is the last enum-typed entry, and its string twin uses
            /// "RevitElementType_String".
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<Common.Enumerations.RevitElementType> RevitElementType { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<Common.Enumerations.RevitElementType>)"RevitElementType";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> RevitElementTypeString { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"RevitElementType_String";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> RevitFileName { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"RevitFileName";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> RevitFilePath { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"RevitFilePath";
            /// <summary>
            /// The service keys, including ServiceColorArgb, are all strings, so no colour value is
            /// parsed or checked here.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> ServiceAbbreviation { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"ServiceAbbreviation";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> ServiceName { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"ServiceName";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> ServiceType { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"ServiceType";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> ServiceColorName { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"ServiceColorName";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> ServiceColorArgb { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"ServiceColorArgb";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Size { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Size";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> SourceName { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"SourceName";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Specification { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Specification";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> SpecificationAbbreviation { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"SpecificationAbbreviation";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> Status { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"Status";
            /// <summary>
            /// Subcomponents, like HangerCuts, holds a single RevitItem, while SubcomponentType
            /// alongside it is a plain string.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<PriraFen.Controllers_2_5.RevitItem> Subcomponents { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<PriraFen.Controllers_2_5.RevitItem>)"Subcomponents";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> SubcomponentType { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"SubcomponentType";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> TagNumber { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"TagNumber";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> UniqueId { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"UniqueId";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string> VersionNumber { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<string>)"VersionNumber";
            /// <summary>
            /// WallThickness and Weight close the list as nullable doubles. A new key added here
            /// takes the same shape: a get-only static property initialised by casting its key
            /// string to FabProObject_PropDefintion of the value type.
            /// </summary>
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> WallThickness { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"WallThickness";
            public static FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?> Weight { get; } = (FabProObjectProperties_Revit.PropertyDefinitions.FabProObject_PropDefintion<double?>)"Weight";
        }

        internal static partial class Class
        {
            /// <summary>
            /// Unlike FabProObject, this catalog builds its entries with the ClassDef_Element
            /// constructor rather than a cast, and no value type is attached. In every entry the
            /// string passed in equals the property name. Class is partial, so further nested
            /// catalogs may be declared in other partial declarations of it.
            /// </summary>
            internal static class Element
            {
                /// <summary>
                /// Each entry is created once, when Element is first used. Reading
                /// AssemblyInstanceId twice yields the same ClassDef_Element object, so reference
                /// comparisons between uses stay consistent.
                /// </summary>
                public static ClassDef_Element AssemblyInstanceId { get; } = new ClassDef_Element("AssemblyInstanceId");
                public static ClassDef_Element BoundingBox { get; } = new ClassDef_Element("BoundingBox");
                public static ClassDef_Element Category { get; } = new ClassDef_Element("Category");
                public static ClassDef_Element Geometry { get; } = new ClassDef_Element("Geometry");
                public static ClassDef_Element GroupId { get; } = new ClassDef_Element("GroupId");
                /// <summary>
                /// Id, Name and UniqueId also appear elsewhere in PropDefs, as FabProObject.Id,
                /// FabProObject.UniqueId and ElementType.Name. Those are different objects of
                /// different types.
                /// </summary>
                public static ClassDef_Element Id { get; } = new ClassDef_Element("Id");
                public static ClassDef_Element IsValidObject { get; } = new ClassDef_Element("IsValidObject");
                public static ClassDef_Element LevelId { get; } = new ClassDef_Element("LevelId");
                public static ClassDef_Element Location { get; } = new ClassDef_Element("Location");
                public static ClassDef_Element Name { get; } = new ClassDef_Element("Name");
                public static ClassDef_Element OwnerViewId { get; } = new ClassDef_Element("OwnerViewId");
                /// <summary>
                /// Pinned and ViewSpecific, like the other entries, differ only in the name string
                /// given to the constructor.
                /// </summary>
                public static ClassDef_Element Pinned { get; } = new ClassDef_Element("Pinned");
                public static ClassDef_Element UniqueId { get; } = new ClassDef_Element("UniqueId");
                public static ClassDef_Element ViewSpecific { get; } = new ClassDef_Element("ViewSpecific");
                public static ClassDef_Element WorksetId { get; } = new ClassDef_Element("WorksetId");
            }

            /// <summary>
            /// Follows the same constructor-built pattern as Element but uses ClassDef_ElementType.
            /// An ElementType entry and an Element entry with the same name, such as Name, are
            /// therefore of different types.
            /// </summary>
            internal static class ElementType
            {
                /// <summary>
                /// CanBeCopied, CanBeDeleted and CanBeRenamed are separate entries, and this code
                /// attaches no behaviour to them beyond the stored name.
                /// </summary>
                public static ClassDef_ElementType CanBeCopied { get; } = new ClassDef_ElementType("CanBeCopied");
                public static ClassDef_ElementType CanBeDeleted { get; } = new ClassDef_ElementType("CanBeDeleted");
                public static ClassDef_ElementType CanBeRenamed { get; } = new ClassDef_ElementType("CanBeRenamed");
                public static ClassDef_ElementType FamilyName { get; } = new ClassDef_ElementType("FamilyName");
                /// <summary>
                /// Name here and Element.Name above are independent static properties. Each nested
                /// static class has its own type initializer, so initializing ElementType does not
                /// initialize Element or FabProObject.
                /// </summary>
                public static ClassDef_ElementType Name { get; } = new ClassDef_ElementType("Name");
            }
        }
    }
}
