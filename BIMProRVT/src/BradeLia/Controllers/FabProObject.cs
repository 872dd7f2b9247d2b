/*
 * Reads an element's stored data set into the fields inherited from RevitItem, and adds the
 * derived values and helpers that the item types built on it share. ReadParameters is the main
 * path. It copies values out of ElementData and switches several fields to joint keys when
 * ObjectType is Joint. It then fills the GUID, the file path and the wall thickness, so
 * BimProElement, ElementData and ObjectType must be set first. Static helpers read manufacturer,
 * weight, spool name and joint descriptions from a BIMProElement, PostMany posts a batch and
 * copies the returned ids back, and the compiled regexes let derived types classify end-prep text.
 */
using Autodesk.Revit.DB;
using Data;
using Elements;
using BradeLia.Common.Enumerations;
using Creation;
using BradeLia.Data;
using BradeLia.Geometry;
using PriraFen.Controllers_2_5;
using ZalraVel.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BradeLia.Controllers
{
    /// <summary>
    /// Derived types share state through BimProElement, ElementData and the joint element
    /// properties, none of which is serialized to JSON.
    /// </summary>
    public abstract class FabProObject : RevitItem, IConduitBendsComputable, IDescriptionComputable,
        IEndPrepsComputable, ITraversable, IFabProUploadable, ILengthComputable, IMaterialComputable,
        IServiceComputable, ISizeComputable, ITagNumberComputable
    {
        /// <summary>
        /// Source element the object was built from; Id, AssemblyInstanceId, the weld check and
        /// ReadParameters all read through it.
        /// </summary>
        [JsonIgnore]
        internal BIMProElement BimProElement;

        /// <summary>
        /// Each derived type supplies these; ReadParameters calls only SetInsulation among them,
        /// after the stored values are read.
        /// </summary>
        public abstract void SetDescription();
        public abstract void SetInsulation();
        public abstract void SetLength();
        public abstract void SetMaterial();
        public abstract void SetServiceName();
        public abstract void SetSize();
        public abstract void SetSpoolName();
        public abstract void SetWeight();
        public abstract void ReadExistingFabProObjectData(IFabProObjectFactory factory);
        public abstract void ReadSubcomponents(IFabProObjectFactory factory, bool uploadFamilyInstanceSubComponents,
            bool uploadFabricationAncillaries, bool uploadHangerCuts);
        public abstract void SetEndPreps(ObjectPool<ITraversable> elementPool, bool useInterpretedEndPreps);
        public abstract List<FabProObject> GetFabProHangerCuts(IFabProObjectFactory factory);
        public abstract void SetJointAlternateConnector(ObjectPool<ITraversable> elementPool);
        public abstract void SetJointConnector(ObjectPool<ITraversable> elementPool);
        public abstract FabProObject Clone();

        [JsonIgnore]
        internal bool IsFakeJoint
        {
            // A fake joint is typed as Joint but its own FormType is not a joint form; such
            // objects get no Revit unique id and take their GUID from the joint GUID property
            // instead.
            get { return isFakeJoint(ObjectType, this); }
        }

        #region FabPro API Properties

        #region RevitItem Properties

        string ITraversable.Id
        {
            // With no element the id is empty text; the setter discards any value, so the id can
            // only change through BimProElement.
            get { return (BimProElement == null) ? string.Empty : BimProElement.Id; }
            set {}
        }

        public string AssemblyInstanceId
        {
            // Like the id, AssemblyInstanceId always follows the element and assignments are
            // ignored.
            get { return (BimProElement == null) ? string.Empty : BimProElement.AssemblyInstanceId; }
            set {}
        }
        #endregion

        #region Traversable Properties

        [JsonIgnore]
        public List<ConnectorData> ConnectorDatas { get; set; }

        [JsonIgnore]
        public ItemDataSet ElementData { get; set; }
        #endregion

        public void SetDuctEndPreps()
        {
            // Copies up to four end preps in list order; a fifth or later entry is dropped and
            // slots past the list length keep their earlier values. For example, two entries set
            // EndPrep1 and EndPrep2 and leave 3 and 4 as they were.
            var endpreps = this.GetDuctEndPreps();
            if (endpreps.Count > 0) EndPrep1 = endpreps[0];
            if (endpreps.Count > 1) EndPrep2 = endpreps[1];
            if (endpreps.Count > 2) EndPrep3 = endpreps[2];
            if (endpreps.Count > 3) EndPrep4 = endpreps[3];
        }

        public void SetPipeEndPreps(ObjectPool<ITraversable> elementPool, bool useInterpretedEndPreps)
        {
            string endPrep;
            string alternateEndPrep;
            // The pipe lookup yields one end prep and one alternate, which overwrite EndPrep1 and
            // EndPrep2; EndPrep3 and EndPrep4 are left untouched.
            this.GetPipeEndPreps(elementPool, useInterpretedEndPreps, out endPrep, out alternateEndPrep);
            EndPrep1 = endPrep;
            EndPrep2 = alternateEndPrep;
        }

        #endregion

        #region Joint Properties

        [JsonIgnore]
        internal BIMProElement JointPrimaryElement { get; set; }

        [JsonIgnore]
        internal BIMProElement JointSecondaryElement { get; set; }

        [JsonIgnore]
        internal BIMProElement JointDataElement { get; set; }

        [JsonIgnore]
        public ConnectorData JointConnector { get; set; }

        [JsonIgnore]
        public ConnectorData JointAlternateConnector { get; protected internal set; }

        #endregion

        #region FabPro API Properties

        [JsonProperty(PropertyName = "hanger_cuts")]
        public new List<FabProObject> HangerCuts
        {
            // Hides the base list with a typed view: the getter returns a new list holding only
            // FabProObject entries, so adding to it does not change the stored cuts; the setter
            // throws on null because OfType needs a source.
            get {return base.HangerCuts.OfType<FabProObject>().ToList();}
            set {base.HangerCuts = value.OfType<RevitItem>().ToList();}
        }

        [JsonIgnore]
        public bool IsFabProWeld
        {
            get
            {
                // A blank description or a missing element means not a weld, even if the element
                // is flagged as one. Otherwise a case-insensitive "weld" in the description, or
                // either element flag, is enough; "Butt WELD" gives true.
                if (string.IsNullOrWhiteSpace(Description) || BimProElement == null) return false;

                return Description.ToLower().Contains("weld") || BimProElement.IsWeld || BimProElement.IsOLetOrTap;
            }
        }

        [JsonProperty(PropertyName = "subcomponents")]
        public new List<FabProObject> Subcomponents
        {
            // Works like HangerCuts: the getter is a filtered copy, so callers must assign a whole
            // list to change the subcomponents.
            get {return base.Subcomponents.OfType<FabProObject>().ToList();}
            set {base.Subcomponents = value.OfType<RevitItem>().ToList();}
        }
        #endregion

        /// <summary>
        /// Both BimProElement and ElementData are dereferenced directly and must be set. ObjectType
        /// must be set too, because Description, MaterialName, Size and TagNumber read joint keys
        /// when it is Joint. Absent properties leave most fields null, and values of the wrong type
        /// become null through the as casts.
        /// </summary>
        public void ReadParameters()
        {
            // ReadRevitData
            RevitElementType = BimProElement.RevitElementType;
            MepType = BimProElement.MepType;
            FormType = BimProElement.FormType;
            Alias = ElementData.GetProperty(KeyDefs.Class.FabPart.Alias)?.DisplayValue;
            Area = ElementData.GetProperty(KeyDefs.BIMPro.FpArea, true)?.DisplayValue;
            VersionNumber = ElementData.GetProperty(KeyDefs.CalculatedValue.VersionNumber)?.DisplayValue;
            BoughtOut = ElementData.GetProperty(KeyDefs.Class.FabPart.IsBoughtOut)?.Value as bool?;
            CID = ElementData.GetProperty(KeyDefs.BIMPro.m_ITM_CID)?.Value as int?;
            CloudModelGuid = ElementData.GetProperty(KeyDefs.CalculatedValue.CloudModelGuid)?.DisplayValue;
            CloudProjectGuid = ElementData.GetProperty(KeyDefs.CalculatedValue.CloudProjectGuid)?.DisplayValue;
            CategoryName = ElementData.GetProperty(KeyDefs.BuiltInRevit.Category)?.DisplayValue;
            Description = ObjectType == ObjectType.Joint
                ? ElementData.GetProperty(KeyDefs.BIMPro.FpJointDescription, true)?.DisplayValue
                : ElementData.GetProperty(KeyDefs.BIMPro.FpDescription, true)?.DisplayValue;
            ElementId = ElementData.GetProperty(KeyDefs.Class.Element.Id)?.DisplayValue;
            var hangerRodSize = ElementData.GetProperty(KeyDefs.BIMPro.FpHangerRodSize)?.DisplayValue;
            // The rod size text is parsed as a length only when present; otherwise HangerRodSize
            // keeps its earlier value.
            if (!string.IsNullOrEmpty(hangerRodSize)) HangerRodSize = new Maths.Units.Length(hangerRodSize).Value;
            HangerRodLength1 = ElementData.GetProperty(KeyDefs.BIMPro.FpHangerRodLength1, true)?.Value as double?;
            HangerRodLength2 = ElementData.GetProperty(KeyDefs.BIMPro.FpHangerRodLength2, true)?.Value as double?;
            EndPrep1 = ElementData.GetProperty(KeyDefs.BIMPro.FpEndPrep1, true)?.DisplayValue;
            EndPrep2 = ElementData.GetProperty(KeyDefs.BIMPro.FpEndPrep2, true)?.DisplayValue;
            EndPrep3 = ElementData.GetProperty(KeyDefs.BIMPro.FpEndPrep3, true)?.DisplayValue;
            EndPrep4 = ElementData.GetProperty(KeyDefs.BIMPro.FpEndPrep4, true)?.DisplayValue;
            SourceName = ElementData.GetProperty(KeyDefs.CalculatedValue.ItemSourceName)?.DisplayValue;
            JobId = ElementData.GetProperty(KeyDefs.BIMPro.FpJobId, true)?.Value as int?;
            JobTitle = ElementData.GetProperty(KeyDefs.BIMPro.FpJobName, true)?.DisplayValue;
            JobNumber = ElementData.GetProperty(KeyDefs.BIMPro.FpJobNumber, true)?.DisplayValue;
            Length = ElementData.GetProperty(KeyDefs.BIMPro.FpLength, true)?.Value as double?;
            Manufacturer = ElementData.GetProperty(KeyDefs.Class.FabPart.ProductOriginalEquipmentManufacture)?.DisplayValue;
            MaterialGauge = ElementData.GetProperty(KeyDefs.BIMPro.m_part_material_gauge)?.Value as int?;
            MaterialName = ObjectType == ObjectType.Joint
                ? ElementData.GetProperty(KeyDefs.BIMPro.FpJointMaterialName, true)?.DisplayValue
                : ElementData.GetProperty(KeyDefs.BIMPro.FpMaterialName, true)?.DisplayValue;
            MaterialThickness = ElementData.GetProperty(KeyDefs.BIMPro.m_part_material_thickness)?.Value as double?;
            // Must follow MaterialName above, since the abbreviation is derived from that value.
            MaterialAbbrv = MaterialComputableExtensions.GetAbbreviationFromMaterial(MaterialName);

            var notes = ElementData.GetProperty(KeyDefs.BIMPro.FpNotes, true)?.DisplayValue;
            // Notes fall back to the Revit Comments value when FpNotes is empty or whitespace;
            // FpNotes "  " with Comments "Field cut" gives "Field cut".
            Notes = string.IsNullOrWhiteSpace(notes) ? ElementData.GetProperty(KeyDefs.BuiltInRevit.Comments, true)?.DisplayValue : notes;

            var packageIdString = ElementData.GetProperty(KeyDefs.BIMPro.FpElementPackageId, true)?.DisplayValue;

            int packageIdInt;
            // Unparsable text such as "12a" leaves PackageId at its earlier value rather than
            // clearing it.
            if(!string.IsNullOrWhiteSpace(packageIdString) && int.TryParse(packageIdString, out packageIdInt))
                PackageId = packageIdInt;

            PartGuid = ElementData.GetProperty(KeyDefs.Class.FabPart.PartGuid)?.DisplayValue;

            ProductCode = ElementData.GetProperty(KeyDefs.Class.FabPart.ProductCode)?.DisplayValue;
            Size = ObjectType == ObjectType.Joint
                ? ElementData.GetProperty(KeyDefs.BIMPro.FpJointSize, true)?.DisplayValue
                : ElementData.GetProperty(KeyDefs.BIMPro.FpSize, true)?.DisplayValue;
            ServiceName = ElementData.GetProperty(KeyDefs.BIMPro.FpServiceName, true)?.DisplayValue;
            ServiceColorName = ElementData.GetProperty(KeyDefs.BIMPro.FpServiceColorName, true)?.DisplayValue;
            ServiceColorArgb = ElementData.GetProperty(KeyDefs.BIMPro.FpServiceColorRgb, true)?.DisplayValue;
            Specification = ElementData.GetProperty(KeyDefs.CalculatedValue.Specification)?.DisplayValue;
            SpecificationAbbreviation = ElementData.GetProperty(KeyDefs.CalculatedValue.SpecificationAbbreviation)?.DisplayValue;
            DrawingColorArgb = ElementData.GetProperty(KeyDefs.BIMPro.m_spool_color, true)?.DisplayValue;
            DrawingName = ElementData.GetProperty(KeyDefs.BuiltInRevit.AssemblyName, true)?.DisplayValue;
            Status = ElementData.GetProperty(KeyDefs.BIMPro.FpStatus, true)?.DisplayValue;
            TagNumber = ObjectType == ObjectType.Joint
                ? ElementData.GetProperty(KeyDefs.BIMPro.FpJointTag, true)?.DisplayValue
                : ElementData.GetProperty(KeyDefs.BIMPro.FpTagNumber, true)?.DisplayValue;
            Vendor = ElementData.GetProperty(KeyDefs.BIMPro.m_vendor, true)?.DisplayValue;
            Weight = GetWeight(BimProElement);
            // UniqueId is read before GloballyUniqueId because the GUID is parsed from it; fake
            // joints get a null UniqueId here.
            UniqueId = readRevitUniqueId(ObjectType, BimProElement);
            GloballyUniqueId = readGuid(UniqueId, ObjectType, BimProElement, ElementData);

            // These run last: readWallThickness relies on RevitElementType set at the top of this
            // method, and it also sets Gauge.
            SetInsulation();
            readRevitFileProperties();
            readWallThickness();
        }

        private static string readGuid(string revitUniqueId, ObjectType objectType, ITraversable iTraversable, ItemDataSet elementData)
        {
            // Normal items derive the GUID from the Revit unique id through
            // ParseRevitUniqueIdWithoutEpisodeId; fake joints have no unique id, so the stored
            // joint GUID is used.
            return !isFakeJoint(objectType, iTraversable)
                ? TraversableExtensions.ParseRevitUniqueIdWithoutEpisodeId(revitUniqueId)
                : elementData.GetProperty(KeyDefs.BIMPro.FpJointGuid, true)?.DisplayValue;
        }

        private static bool isFakeJoint(ObjectType objectType, ITraversable iTraversable)
        {
            // A Joint object whose FormType is itself a joint form type is a real joint and
            // returns false here.
            return objectType == ObjectType.Joint && !FormTypes.IsJoint(iTraversable.FormType);
        }

        private string readRevitUniqueId(ObjectType objectType, BIMProElement bpElement)
        {
            // This check uses the element's FormType, while IsFakeJoint uses this object's own
            // FormType.
            if (isFakeJoint(objectType, bpElement)) return null;
            return ElementData.GetProperty(KeyDefs.Class.Element.UniqueId)?.DisplayValue;
        }

        protected void readRevitFileProperties()
        {
            // Revit file path and name setup
            string ctrPath = ElementData.GetProperty(KeyDefs.CalculatedValue.PathName)?.DisplayValue;
            string userName = ElementData.GetProperty(KeyDefs.CalculatedValue.UserName)?.DisplayValue;

            RevitFilePath = ctrPath;
            // Whitespace paths become null, and GetFileName then returns null too. Otherwise the
            // "_" plus user name part is cut out; "C:\Models\Plant_user1.rvt" with user "user1"
            // becomes "C:\Models\Plant.rvt", with file name "Plant.rvt".
            if (string.IsNullOrWhiteSpace(RevitFilePath)) RevitFilePath = null;
            else if (RevitFilePath.Contains("_" + userName))
                RevitFilePath = RevitFilePath.Replace("_" + userName, string.Empty);
            RevitFileName = System.IO.Path.GetFileName(RevitFilePath);
        }

        private void readWallThickness()
        {
            // Chooses the thickness source by element kind, testing fabrication parts first and
            // then the category id; when no branch applies, WallThickness keeps its earlier value.
            if (RevitElementType == RevitElementType.FabricationPart)
            {
                WallThickness = ElementData.GetProperty(KeyDefs.Class.FabPart.MaterialThickness)?.Value as double?;
            }
            else if (CategoryId == "OST_PipeCurves")
            {
                double? insideDiameter = ElementData.GetProperty(KeyDefs.BuiltInRevit.InsideDiameter_Pipe)?.Value as double?;
                double? outsideDiameter = ElementData.GetProperty(KeyDefs.BuiltInRevit.OutsideDiameter_Pipe)?.Value as double?;
                // Wall thickness is half the difference of the diameters, so outside 0.375 and
                // inside 0.315 give 0.03. It is set only when both values are doubles.
                if (insideDiameter != null && insideDiameter.HasValue && outsideDiameter != null && outsideDiameter.HasValue)
                   WallThickness = 0.5 * (outsideDiameter.Value - insideDiameter.Value);
            }
            else if (CategoryId == "OST_DuctCurves")
            {
                // Do nothing at this point--wall thickness is statically set.
            }
            else if (CategoryId == "OST_Conduit")
            {
                double? insideDiameter = ElementData.GetProperty(KeyDefs.BuiltInRevit.InsideDiameter_Conduit)?.Value as double?;
                double? outsideDiameter = ElementData.GetProperty(KeyDefs.BuiltInRevit.OutsideDiameter_Conduit)?.Value as double?;
                // Same half-difference calculation as for pipes, using the conduit diameter
                // parameters.
                if (insideDiameter != null && insideDiameter.HasValue && outsideDiameter != null && outsideDiameter.HasValue)
                    WallThickness = 0.5 * (outsideDiameter.Value - insideDiameter.Value);
            }
            else if (CategoryId == "OST_CableTray")
            {
                // A missing or non-double value sets WallThickness to null.
                WallThickness = ElementData.GetProperty(KeyDefs.BuiltInRevit.CableTrayThickness)?.Value as double?;
            }
            else if (RevitElementType == RevitElementType.SysQueFamily)
            {
                double westThickness, southThickness, eastThickness, northThickness;

                global::Data.BuildingDataExtensions.ParseBuildingDataFamilyWallThickness(ElementData, out westThickness,
                    out southThickness, out eastThickness, out northThickness);

                double[] allThicknesses = {westThickness, southThickness, eastThickness, northThickness};
                // Sides with zero or negative thickness are ignored and the smallest remaining one
                // wins; 0, 0.5, 0.25 and 0 give 0.25, and four zeros give 0.
                var wallThicknesses = allThicknesses.ToList().Where(p => p > 0).ToList();
                WallThickness = wallThicknesses.Count == 0 ? 0 : wallThicknesses.Min();
            }

            // Gauge always mirrors the final WallThickness, including when no branch changed it.
            Gauge = WallThickness;
        }

        /// <summary>
        /// Fabrication parts use their OEM property only. Other elements try the "Manufacturer
        /// Name" type parameter (SysQueFamily only), then the Manufacturer key with false, then
        /// with true, stopping at the first non-blank value. The result can be null when every
        /// lookup is absent, despite the empty starting value.
        /// </summary>
        internal static string GetManufacturer(BIMProElement bimProElement)
        {
            string manufacturer = string.Empty;

            if (bimProElement.RevitElementType == RevitElementType.FabricationPart)
            {
                manufacturer = bimProElement.ElementData.GetProperty(KeyDefs.Class.FabPart.ProductOriginalEquipmentManufacture)?.DisplayValue;
            }
            else
            {
                if (bimProElement.RevitElementType == RevitElementType.SysQueFamily)
                    manufacturer = bimProElement.ElementData.ItemProperties.FirstOrDefault(p => p.IsRevitTypeParameter &&
                        p.PropertyName == "Manufacturer Name")?.DisplayValue;
                if (string.IsNullOrWhiteSpace(manufacturer))
                    manufacturer = bimProElement.ElementData.GetProperty(KeyDefs.BuiltInRevit.Manufacturer, false)?.DisplayValue;
                if (string.IsNullOrWhiteSpace(manufacturer))
                    manufacturer = bimProElement.ElementData.GetProperty(KeyDefs.BuiltInRevit.Manufacturer, true)?.DisplayValue;
            }
            return manufacturer;
        }

        internal static string GetSpoolName(BIMProElement bimproElement)
        {
            // Reads the same AssemblyName key that ReadParameters uses for DrawingName.
            return bimproElement.ElementData.GetProperty(KeyDefs.BuiltInRevit.AssemblyName, true)?.DisplayValue;
        }

        internal static double? GetWeight(BIMProElement bimproElement)
        {
            // Takes the first built-in instance parameter named "Weight"; a missing parameter or a
            // non-double value gives null.
            return bimproElement.ElementData.ItemProperties.FirstOrDefault(
                p => p.IsRevitInstanceParameter
                    && p.PropertySource == PropertySource.RevitBuiltInParameter
                    && p.PropertyName == "Weight")?.Value as double?;
        }

        /// <summary>
        /// Finds a connector's position after sorting the element's connectors by Id and returns
        /// the end prep at that position. Connector ids 7, 3 and 5 sort to 3, 5, 7, so id 5 picks
        /// _endPrepsSplit[1].
        /// </summary>
        internal static string ExtractJointDescriptionByConnectorIndex(ITraversable _elementWithJointDescription,
            int _connectorIdWithJointIndex, List<string> _endPrepsSplit)
        {
            string retVal = string.Empty;

            List<ConnectorData> _sortedConnectors = _elementWithJointDescription.ConnectorDatas
                .OfType<ConnectorData>().OrderBy(p => p.Id).ToList();

            Dictionary<int, int> sortedIndexLkup = new Dictionary<int, int>();
            // Connector ids must be unique, since ToDictionary throws on a repeated key.
            sortedIndexLkup = _sortedConnectors.ToDictionary(p => p.Id, p => _sortedConnectors.IndexOf(p));

            // Assure that length of connector list and end prep list have the same number of entries
            if (_endPrepsSplit.Count == sortedIndexLkup.Count)
            {
                // When the counts match, the id must belong to one of the element's connectors or
                // this lookup throws KeyNotFoundException; mismatched counts return empty text.
                int endPrepIndex = sortedIndexLkup[_connectorIdWithJointIndex];
                retVal = _endPrepsSplit[endPrepIndex];
            }

            return retVal;
        }

        internal void SetManufacturer()
        {
            // Requires BimProElement to be set, since GetManufacturer dereferences it.
            Manufacturer = GetManufacturer(BimProElement);
        }

        public static List<FabProObject> PostMany(List<FabProObject> fabproObjects, bool ignoreRevisions)
        {
            // Nulls and duplicates are dropped, and each object is keyed by itself as a RevitItem
            // so results from the RevitItem overload can be matched back.
            var mappings = fabproObjects.Distinct().Where(p => p != null).ToDictionary(p => (RevitItem)p, p => p);

            // Returned items that match no key are discarded; each match copies its returned Id
            // onto the FabProObject, and only matched objects are returned.
            var posted = PostMany(mappings.Keys.ToList(), ignoreRevisions).Where(ri => mappings.ContainsKey(ri))
                .ToDictionary(ri => ri, ri => mappings[ri]);
            foreach (var entry in posted) entry.Value.Id = entry.Key.Id;
            return posted.Values.ToList();
        }

        /// <summary>
        /// In these patterns "\W*" allows any separators between two words, so "lap\W*joint"
        /// matches "lap joint" and "lapjoint". The patterns are case-sensitive except the weld
        /// one.
        /// </summary>
        private static string _flangeAdapterPattern = "(flange\\W*adapter)";
        /// <summary>
        /// Each regex is compiled once and is visible only to derived types in this assembly.
        /// </summary>
        private protected static Regex _flangeAdapterRegex = new Regex(_flangeAdapterPattern);
        private static string _barbedPattern = "(barbed)";
        private protected static Regex _barbedRegex = new Regex(_barbedPattern);
        /// <summary>
        /// The patterns have no word boundaries, so text containing "flange adapter" also matches
        /// here through "flange".
        /// </summary>
        private static string _boltupPattern = "(flange|flg|lug|gasket|lap\\W*joint|lapped|bolt|wafer|screw|stub\\W*end|backing\\W*ring|slip\\W*on)";
        private protected static Regex _boltupRegex = new Regex(_boltupPattern);
        private static string _brazePattern = "(braze)";
        private protected static Regex _brazeRegex = new Regex(_brazePattern);
        private static string _fusionPattern = "(fusion)";
        private protected static Regex _fusionRegex = new Regex(_fusionPattern);
        private static string _groovedPattern = "(groove)";
        private protected static Regex _groovedRegex = new Regex(_groovedPattern);
        private static string _plainEndPattern = "(plain)";
        private protected static Regex _plainEndRegex = new Regex(_plainEndPattern);
        /// <summary>
        /// "copper" also counts as solder, so "copper flange" matches both this and the bolt-up
        /// pattern.
        /// </summary>
        private static string _solderPattern = "(solder|copper)";
        private protected static Regex _solderRegex = new Regex(_solderPattern);
        private static string _solventPattern = "(pvc)";
        private protected static Regex _solventRegex = new Regex(_solventPattern);
        /// <summary>
        /// "hex" matches inside longer words too, such as "hexagon".
        /// </summary>
        private static string _threadedPattern = "(thread|npt|fpt|mpt|hex)";
        private protected static Regex _threadedRegex = new Regex(_threadedPattern);
        /// <summary>
        /// The match includes the word before "weld": in "Butt Weld" the capture is "Butt Weld",
        /// while "Welded" matches only its "Weld" part.
        /// </summary>
        private static string _weldPattern = "(\\w+\\W*[Ww][Ee][Ll][Dd]|[Ww][Ee][Ll][Dd])";
        private protected static Regex _weldRegex = new Regex(_weldPattern);
    }
}
