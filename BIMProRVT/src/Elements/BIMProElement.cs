using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using ZalraVel.Data;

namespace Elements
{
    /// <summary>
    /// Host-independent part of an element handled by BIMPro: its ids, category, form type,
    /// connectors, center, dimensions and item data. The host side (BIMProElement_Revit) fills
    /// these in; the form-type tests below read FormType, the parameter tests read the item data.
    /// </summary>
    public abstract class BIMProElement : ITraversable, IHasCoordinates, IMaterialComputable, IServiceComputable, ISizeComputable, ILengthComputable, IDescriptionComputable, IEndPrepsComputable
    {
        /// <summary>
        /// Set by the host side; the item data is read on first use of ElementData.
        /// </summary>
        protected Lazy<ItemDataSet> _elementDataIntializer;

        /// <summary>
        /// Set through the host side's SetDimensionableReferences; null until then.
        /// </summary>
        protected List<IDimensionableReference> _dimensionableReferences;

        protected BIMProElement(string id, string uniqueId, string assemblyInstanceId)
        {
            Id = id;
            UniqueId = uniqueId;
            AssemblyInstanceId = assemblyInstanceId;
            ConnectorDatas = new List<ConnectorData>();
            DimensionModels = new List<DimensionModel>();
        }

        public string Id { get; set; }
        public string UniqueId { get; set; }
        public string AssemblyInstanceId { get; set; }
        public string CategoryName { get; set; }
        public FormType FormType { get; set; }
        public RevitElementType RevitElementType { get; set; }
        public MepType MepType { get; set; }
        public bool IsBoughtOut { get; set; }
        public List<ConnectorData> ConnectorDatas { get; set; }
        public List<DimensionModel> DimensionModels { get; set; }
        public CoordinateModel Center { get; set; }

        public ItemDataSet ElementData => _elementDataIntializer?.Value;

        public List<IDimensionableReference> DimensionableReferences => _dimensionableReferences;

        /// <summary>
        /// Axes taken from the first connector's direction, placed at the center (or at the origin
        /// when there is no center); null for an element without connectors.
        /// </summary>
        public VectorBasis Basis
        {
            get
            {
                var firstConnector = ConnectorDatas?.FirstOrDefault();
                if (firstConnector == null)
                {
                    return null;
                }
                return new VectorBasis(firstConnector.VectorDirection, Center?.VectorCoordinate);
            }
        }

        /// <summary>
        /// The element id as a number; null when the id is not numeric.
        /// </summary>
        int? IEndPrepsComputable.Id => int.TryParse(Id, out int id) ? id : null;

        public CoordinateModel GetCenter()
        {
            return Center;
        }

        #region Form type tests

        public bool IsAccessory => FormType.IsAccessory();
        public bool IsAngledTap => FormType.IsAngledTap();
        public bool IsCap => FormType.IsCap();
        public bool IsCoupling => FormType.IsCoupling();
        public bool IsEquipment => FormType.IsEquipment();
        public bool IsFlange => FormType.IsFlange();
        public bool IsHanger => FormType.IsHanger();
        public bool IsIgnorable => FormType.IsIgnorable();
        public bool IsJoint => FormType.IsJoint();
        public bool IsMultiDirection => FormType.IsMultiDirection();
        public bool IsOffset => FormType.IsOffset();
        public bool IsOLet => FormType.IsOLet();
#pragma warning disable CS0612
        public bool IsOLetOrTap => FormType.IsOLetOrTap();
#pragma warning restore CS0612
        public bool IsReducerConcentric => FormType.IsReducerConcentric();
        public bool IsStraight => FormType.IsStraight();
        public bool IsTap => FormType.IsTap();
        public bool IsTeeOrWye => FormType.IsTeeOrWye();
        public bool IsWeld => FormType.IsWeld();

        /// <summary>
        /// Material is anything that is not a joint, a hanger or ignorable.
        /// </summary>
        public bool IsFabProMaterial => !IsJoint && !IsIgnorable && !IsHanger;

        /// <summary>
        /// Straights are always cuts. Caps, o-lets or taps and nipples count as cuts only when they
        /// are not bought out and their setting is on.
        /// </summary>
        public bool IsFabProCut(bool treatNonBoughtOutCapsAsCuts, bool treatNonBoughtOutNipplesAsCuts, bool treatNonBoughtOutOLetsAsCuts)
        {
            if (IsStraight)
            {
                return true;
            }

            return !IsBoughtOut && (
                (IsCap && treatNonBoughtOutCapsAsCuts) ||
                (IsOLetOrTap && treatNonBoughtOutOLetsAsCuts) ||
                (FormType == FormType.Nipple && treatNonBoughtOutNipplesAsCuts));
        }

        /// <summary>
        /// Whether a quick tag rule's annotation group takes this element. Cuts and materials follow
        /// the FabPro object rules (a duct is never a cut; a material is not a cut); material joints
        /// are couplings, which count as both; cut materials are the materials the settings make
        /// cuts, so every cut but straights.
        /// </summary>
        public bool IsInAnnotationGroup(AnnotationGroup annotationGroup, bool treatNonBoughtOutOLetsAsCuts, bool treatNonBoughtOutNipplesAsCuts, bool treatNonBoughtOutCapsAsCuts)
        {
            bool isCut = MepType != MepType.Duct && IsFabProCut(treatNonBoughtOutCapsAsCuts, treatNonBoughtOutNipplesAsCuts, treatNonBoughtOutOLetsAsCuts);
            switch (annotationGroup)
            {
                case AnnotationGroup.Cuts: return isCut;
                case AnnotationGroup.Joints: return IsJoint;
                case AnnotationGroup.JointsAsMaterials: return IsCoupling;
                case AnnotationGroup.Materials: return IsFabProMaterial && !isCut;
                case AnnotationGroup.MaterialsAsCuts: return IsFabProMaterial && isCut && !IsStraight;
                case AnnotationGroup.OLetsOrTaps: return IsOLetOrTap;
                case AnnotationGroup.Hangers: return IsHanger;
                default: return false;
            }
        }

        #endregion

        #region Item data tests

        /// <summary>
        /// True when the item data holds a value for any of the cut parameters (length, end preps
        /// 1 and 2).
        /// </summary>
        public bool HasAnyCutParameter => hasAnyValue(KeyDefs.BIMPro.FpLength, KeyDefs.BIMPro.FpEndPrep1, KeyDefs.BIMPro.FpEndPrep2);

        /// <summary>
        /// True when the item data holds a value for any of the material parameters (description,
        /// material name, size).
        /// </summary>
        public bool HasAnyMaterialParameter => hasAnyValue(KeyDefs.BIMPro.FpDescription, KeyDefs.BIMPro.FpMaterialName, KeyDefs.BIMPro.FpSize);

        /// <summary>
        /// True when the item data holds a value for any of the hanger parameters (rod lengths, rod
        /// size, hanger name).
        /// </summary>
        public bool HasAnyHangerParameter => hasAnyValue(KeyDefs.BIMPro.FpHangerRodLength1, KeyDefs.BIMPro.FpHangerRodLength2, KeyDefs.BIMPro.FpHangerRodSize, KeyDefs.BIMPro.FpHangerName);

        /// <summary>
        /// True when the item data holds a value for any of the joint parameters (joint id, joint
        /// size).
        /// </summary>
        public bool HasAnyJointParameter => hasAnyValue(KeyDefs.BIMPro.FpJointGuid, KeyDefs.BIMPro.FpJointSize);

        private bool hasAnyValue(params KeyDefinition[] keyDefinitions)
        {
            var elementData = ElementData;
            if (elementData == null)
            {
                return false;
            }

            return keyDefinitions.Any(keyDefinition => !string.IsNullOrWhiteSpace(elementData.GetProperty(keyDefinition, true)?.DisplayValue));
        }

        #endregion

        #region Static helpers

        private static readonly HashSet<string> FabricationCategoryNames = new HashSet<string>
        {
            "OST_FabricationContainment",
            "OST_FabricationDuctwork",
            "OST_FabricationHangers",
            "OST_FabricationPipework"
        };

        /// <summary>
        /// The Vic parameters ElementIdentification collects: the BOM description, Vic_Version, the
        /// plumbing code and the working pressure rating.
        /// </summary>
        private static readonly string[] QuaretixParamKeys =
        {
            KeyDefs.Quaretix.VicDescriptionBom.GUID.ToString(),
            "Vic_Version",
            "fdd52cc7-b368-4e20-a982-efa3d89f7c4d",
            "078a2655-8c23-4c00-82fa-60299de3a350"
        };

        /// <summary>
        /// Where an element comes from. A fabrication category gives FabricationPart; a family whose
        /// SysQue copyright or a Vic parameter holds a value is a SysQue or Quaretix family; a family
        /// named with the eE_ prefix is an eVolve family; any other family is a custom family, and no
        /// family name gives None. customParams holds the values ElementIdentification collects.
        /// </summary>
        public static RevitElementType GetRevitElementType(string familyName, string typeName, string categoryName, Dictionary<string, string> customParams)
        {
            bool hasValue(string key) => customParams != null && customParams.TryGetValue(key, out string value) && !string.IsNullOrWhiteSpace(value);

            if (categoryName != null && FabricationCategoryNames.Contains(categoryName))
            {
                return RevitElementType.FabricationPart;
            }

            if (hasValue(KeyDefs.SysQue.SysCopyright.GUID.ToString()))
            {
                return RevitElementType.SysQueFamily;
            }

            if (QuaretixParamKeys.Any(hasValue))
            {
                return RevitElementType.QuaretixFamily;
            }

            if (string.IsNullOrEmpty(familyName))
            {
                return RevitElementType.None;
            }

            return familyName.StartsWith("eE_", StringComparison.Ordinal) ? RevitElementType.EvolveFamily : RevitElementType.CustomFamily;
        }

        /// <summary>
        /// A category listed in CategoryHelpers.MepTypeToCategoriesMap decides the MEP type; an
        /// element outside those categories is a Hanger when its form type is a hanger, else None.
        /// </summary>
        public static MepType GetMepType(FormType formType, string categoryName)
        {
            if (!string.IsNullOrEmpty(categoryName))
            {
                foreach (var mepTypeCategories in CategoryHelpers.MepTypeToCategoriesMap)
                {
                    if (mepTypeCategories.Value.Contains(categoryName))
                    {
                        return mepTypeCategories.Key;
                    }
                }
            }

            return formType.IsHanger() ? MepType.Hanger : MepType.None;
        }

        public static MepType GetMepType(BIMProElement element)
        {
            return GetMepType(element.FormType, element.CategoryName);
        }

        /// <summary>
        /// The element whose center lies furthest from the point; null for no elements.
        /// </summary>
        public static BIMProElement GetFurthest(IEnumerable<BIMProElement> others, Vector3 coord)
        {
            BIMProElement furthest = null;
            foreach (BIMProElement other in others)
            {
                if (furthest == null)
                {
                    furthest = other;
                }
                else if (Vector3.Distance(coord, other.Center.VectorCoordinate) > Vector3.Distance(coord, furthest.Center.VectorCoordinate))
                {
                    furthest = other;
                }
            }
            return furthest;
        }

        #endregion
    }
}
