/*
 * Wraps a Revit element as a FabProObject and fills its data from the Revit model. Property
 * overrides cast the base element and connector slots to their Revit types. Each per-type step
 * (size, length, description, material, weight, end preps) is sent to
 * FabProObjectExtensions_Revit, to the joint helpers, or skipped, depending on ObjectType. The
 * longest path builds a Hanger record from a FabricationPart, in this order: ancillaries,
 * parameters, dimensions, attachment supports, then bearer or non-bearer sizing. It ends by
 * creating one hanger cut per rod length for each service button that offers the part's type, and
 * GetFabProHangerCuts hands each of those cuts to the factory.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using ObroLix.HELPERS;
using BradeLia.Data;
using BradeLia.Controllers;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using ZalraVel.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using ObroLix.Hangers;
using System;
using BradeLia.Revit.Utilities;
using Dimensions_Revit;
using Hangers_Revit;
using Creation;

namespace ObroLix.ProjectManagement
{
    public class FabProObject_Revit : FabProObject
    {
        /// <summary>
        /// Each of these `new` properties hides the base property but stores into it, so the base
        /// and Revit views share one value. The getter uses `as`, so a base value of another type
        /// reads as null here.
        /// </summary>
        internal new BIMProElement_Revit BimProElement
        {
            get => base.BimProElement as BIMProElement_Revit;
            set => base.BimProElement = value;
        }
        internal new BIMProElement_Revit JointPrimaryElement
        {
            get => base.JointPrimaryElement as BIMProElement_Revit;
            set => base.JointPrimaryElement = value;
        }
        internal new BIMProElement_Revit JointSecondaryElement
        {
            get => base.JointSecondaryElement as BIMProElement_Revit;
            set => base.JointSecondaryElement = value;
        }
        internal new BIMProElement_Revit JointDataElement
        {
            get => base.JointDataElement as BIMProElement_Revit;
            set => base.JointDataElement = value;
        }
        internal new ConnectorData_Revit JointConnector
        {
            get => base.JointConnector as ConnectorData_Revit;
            set => base.JointConnector = value;
        }
        internal new ConnectorData_Revit JointAlternateConnector
        {
            get => base.JointAlternateConnector as ConnectorData_Revit;
            set => base.JointAlternateConnector = value;
        }
        /// <summary>
        /// Serialized as "dimensions". The getter filters the base list into a new list, so adding
        /// to the returned list does not change this object. The setter keeps only items that are
        /// global::Elements.DimensionModel, and a null value throws in OfType.
        /// </summary>
        [JsonProperty(PropertyName = "dimensions")]
        public new List<DimensionModel_Revit> DimensionModels
        {
            get => base.DimensionModels.OfType<DimensionModel_Revit>().ToList();
            set => base.DimensionModels = value.OfType<global::Elements.DimensionModel>().ToList();
        }
        public FabProObject_Revit()
        {

        }

        public override void ReadExistingFabProObjectData(IFabProObjectFactory factory)
        {
            FabProObjectExtensions_Revit.ReadExistingFabProObjectData(this, factory);
        }
        public void ReadFabProParameters()
        {
            FabProObjectExtensions_Revit.ReadFabProParameters(this);
        }
        /// <summary>
        /// The three flags are passed through unchanged and choose which kinds of subcomponent are
        /// read.
        /// </summary>
        public override void ReadSubcomponents(IFabProObjectFactory factory, bool uploadFamilyInstanceSubComponents, bool uploadFabricationAncillaries, bool uploadHangerCuts)
        {
            FabProObjectExtensions_Revit.ReadSubcomponents(this, factory, uploadFamilyInstanceSubComponents, uploadFabricationAncillaries, uploadHangerCuts);
        }
        /// <summary>
        /// Joints use their own sizing helper, and Material, Cut and Hanger share the common one.
        /// HangerCut, None and any other enum value leave the size untouched.
        /// </summary>
        public override void SetSize()
        {
            switch (this.ObjectType)
            {
                case ObjectType.Joint: this.SetJointSize(); break;
                case ObjectType.Material: FabProObjectExtensions_Revit.SetSize(this); break;
                case ObjectType.Cut: FabProObjectExtensions_Revit.SetSize(this); break;
                case ObjectType.Hanger: FabProObjectExtensions_Revit.SetSize(this); break;
                case ObjectType.HangerCut: break;
                case ObjectType.None: break;
            }
        }
        /// <summary>
        /// Joints get a length the same way as materials, cuts and hangers. Only HangerCut and None
        /// are skipped.
        /// </summary>
        public override void SetLength()
        {
            switch (this.ObjectType)
            {
                case ObjectType.None: break;
                case ObjectType.HangerCut: break;
                case ObjectType.Joint:
                case ObjectType.Cut:
                case ObjectType.Hanger:
                case ObjectType.Material:
                    FabProObjectExtensions_Revit.SetLength(this); break;
            }
        }
        public override void SetSpoolName()
        {
            FabProObjectExtensions_Revit.SetSpoolName(this);
        }
        /// <summary>
        /// Joints get a joint-specific description. Hanger cuts are skipped here, because their
        /// fields are filled when GetHanger builds them.
        /// </summary>
        public override void SetDescription()
        {
            switch (this.ObjectType)
            {
                case ObjectType.Joint: this.SetJointDescription(); break;
                case ObjectType.None: break;
                case ObjectType.HangerCut: break;
                case ObjectType.Cut:
                case ObjectType.Hanger:
                case ObjectType.Material:
                    FabProObjectExtensions_Revit.SetDescription(this); break;
            }
        }
        public override void SetMaterial()
        {
            switch (this.ObjectType)
            {
                case ObjectType.Joint:
                    this.SetJointMaterial(); break;
                case ObjectType.None: break;
                case ObjectType.HangerCut: break;
                case ObjectType.Cut:
                case ObjectType.Hanger:
                case ObjectType.Material:
                    FabProObjectExtensions_Revit.SetMaterial(this); break;
            }
        }
        public override void SetServiceName()
        {
            FabProObjectExtensions_Revit.SetServiceName(this);
        }
        public override void SetInsulation()
        {
            FabProObjectExtensions_Revit.SetInsulation(this);
        }

        /// <summary>
        /// Unlike length, weight is not set for joints. Only Cut, Hanger and Material get one.
        /// </summary>
        public override void SetWeight()
        {
            switch (this.ObjectType)
            {
                case ObjectType.None: break;
                case ObjectType.HangerCut: break;
                case ObjectType.Joint: break;
                case ObjectType.Cut:
                case ObjectType.Hanger:
                case ObjectType.Material:
                    FabProObjectExtensions_Revit.SetWeight(this); break;
            }
        }

        /// <summary>
        /// Only pipe cuts use the element pool and the interpreted-end-prep flag. Duct materials go
        /// through SetDuctEndPreps with no arguments, and every other type keeps its end preps as
        /// they are.
        /// </summary>
        public override void SetEndPreps(ObjectPool<ITraversable> elementPool, bool useInterpretedEndPreps)
        {
            switch (ObjectType)
            {
                case ObjectType.Cut:
                    this.SetPipeEndPreps(elementPool, useInterpretedEndPreps);
                    break;

                case ObjectType.Material:
                    SetDuctEndPreps();
                    break;

                case ObjectType.None:
                case ObjectType.Hanger:
                case ObjectType.HangerCut:
                case ObjectType.Joint:
                    break;
            }
        }

        public override FabProObject Clone()
        {
            return this.ShallowClone();
        }
        /// <summary>
        /// Returns null when BimProElement is null, which includes a base element that is not a
        /// BIMProElement_Revit. It returns an empty list when the element is not a FabricationPart.
        /// The factory must be a FabProObjectFactory, because its AttachmentFamilies are read
        /// through an `as` cast.
        /// </summary>
        public override List<FabProObject> GetFabProHangerCuts(IFabProObjectFactory factory)
        {
            if (this.BimProElement == null)
            {
                return null;
            }

            var bimProElement = this.BimProElement;
            if (bimProElement == null)
            {
                return null;
            }

            var hangerCuts = new List<FabProObject>();

            var doc = bimProElement.Element.Document;
            var attachmentSupports = (factory as FabProObjectFactory).AttachmentFamilies;
            var fabricationHanger = (bimProElement.Element as FabricationPart);
            if (fabricationHanger is not null)
            {
                var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(doc);
                // The Hanger output is not used here. Only the cut list is turned into
                // FabProObjects.
                GetHanger(factory.ElementPool, doc, fabricationConfiguration, fabricationHanger, attachmentSupports, out var hanger, out var hangerCutList);
                if (hangerCutList is not null)
                {
                    foreach (var hangerCut in hangerCutList)
                    {
                        // Cuts for which the factory returns null are dropped, so the result can
                        // be shorter than hangerCutList.
                        var hangerCutFabProObject = factory.CreateHangerCut<FabProObject_Revit>(this, hangerCut);
                        if (hangerCutFabProObject is not null)
                        {
                            hangerCuts.Add(hangerCutFabProObject);
                        }
                    }
                }
            }
            return hangerCuts;
        }
        internal static void GetHanger(
            ObjectPool<ITraversable> elementPool,
            Document doc,
            FabricationConfiguration fabricationConfiguration,
            FabricationPart fabricationHanger,
            Dictionary<string, FamilyInstance> attachmentSupports,
            out Hanger _hanger,
            out List<HangerCut> _hangerCuts,
            View3D view3D = null,
            List<Element> straights = null)
        {
            // Maps a name to a cut subclass. An unknown name returns null, and the callers then
            // skip it without advancing rodIndex. Size is copied from hanger.RodSize when the cut
            // is made, so RodSize has to be set before this is called. Length is the raw double's
            // ToString, not a formatted display value.
            HangerCut _createHangerCut(Hanger hanger, double rodLength, string betterName, int rodIndex)
            {
                HangerCut hangerCut = null;
                switch (betterName)
                {
                    case "Strap": hangerCut = new Hangers.HangerStrap(hanger, rodIndex); break;
                    case "Rod": hangerCut = new Hangers.HangerRod(hanger, rodIndex); break;
                    case "Gripple": hangerCut = new Hangers.HangerGripple(hanger, rodIndex); break;
                    case "Wedgy": hangerCut = new HangerWedgy(hanger, rodIndex); break;
                }
                if (hangerCut is not null)
                {
                    hangerCut.Length = rodLength.ToString();
                    hangerCut.Size = hanger.RodSize;
                    hangerCut.BottomOfPipeElevation = hanger.BottomOfPipeElevation;
                }
                return hangerCut;
            }

            var strList = new List<string>();
            // The ancillaries are kept and read again in the rod-cut pass below. Each one becomes
            // text of the form "Name[Quantity; Length]", for example "Strut[1; <display length>]"
            // for one strut ancillary.
            var ancillaries = fabricationHanger.GetPartAncillaryUsage();
            foreach(var ancillaryUsage in ancillaries)
            {
                var ancillaryName = fabricationConfiguration.GetAncillaryName(ancillaryUsage.AncillaryId);
                var ancillaryString = ancillaryName + "[" + ancillaryUsage.Quantity + "; " + new Length(ancillaryUsage.Length, LengthUnits.FractionalFootInches).DisplayValue + "]";
                strList.Add(ancillaryString);
            }

            // The first ancillary whose text contains Strut, Bearer or Trapeze, in any letter
            // case, becomes the bearer cut's Size. If none matches, the string stays empty.
            var bearerSizeString = string.Empty;
            foreach (var ancillaryString in strList)
            {
                if (ancillaryString.IndexOf("Strut", System.StringComparison.InvariantCultureIgnoreCase) >= 0
                    || ancillaryString.IndexOf("Bearer", System.StringComparison.InvariantCultureIgnoreCase) >= 0
                    || ancillaryString.IndexOf("Trapeze", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    bearerSizeString = ancillaryString;
                    break;
                }
            }

            // Entries are joined with ";". Each entry also holds "; " inside its brackets, so only
            // the brackets mark where an entry ends.
            var ancillariesText = string.Join(";", strList.ToArray());
            var fabricationService = HangerHelpers.GetCurrentService(fabricationHanger, doc);
            // The part type supplies the Description, through FamilyName, and is used to match
            // service buttons. If this lookup is not a FabricationPartType, reading FamilyName
            // throws.
            var fabricationPartType = doc.GetElement(fabricationHanger.GetTypeId()) as FabricationPartType;
            _hanger = new Hanger
            {
                ElementID = fabricationHanger.Id.GetValue_Integer(),
                RodCount = $"{fabricationHanger.GetRodInfo()?.RodCount ?? 0}",
                Description = fabricationPartType.FamilyName,
                Mark = fabricationHanger.get_Parameter(KeyDefs.BIMPro.FpTagNumber.GUID)?.AsString(),
                ServiceName = fabricationHanger.ServiceName,
                Type = "Hanger",
                HangerName = fabricationHanger.get_Parameter(KeyDefs.BIMPro.FpHangerName.GUID)?.AsString(),
                Ancillaries = ancillariesText
            };
            // The material name is set only when the pool maps the part to a BIMProElement_Revit.
            // Otherwise MaterialName keeps its default.
            var material = elementPool[fabricationHanger] as BIMProElement_Revit;
            if (material is not null)
            {
                _hanger.MaterialName = material.GetMaterial();
            }
            if (view3D is not null && straights is not null)
            {
                var bottomOfPipeElevation = HangerHelpers.GetBottomOfPipeElevation(view3D, fabricationHanger, straights);
                _hanger.BottomOfPipeElevation = bottomOfPipeElevation is not null
                    ? new BradeLia.Maths.Units.Length((double)bottomOfPipeElevation, LengthUnits.FractionalFootInches).DisplayValue
                    : null;
            }
            // A part inside an assembly takes that assembly's type name as its spool name. A part
            // outside any assembly gets an empty string.
            if (fabricationHanger.AssemblyInstanceId != Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                var element = doc.GetElement(fabricationHanger.AssemblyInstanceId) as AssemblyInstance;
                _hanger.SpoolName = element.AssemblyTypeName;
            }
            else
                _hanger.SpoolName = string.Empty;
            _hanger.GroupName = FabricationParts.GetFabricationServiceGroupName(fabricationService, doc);
            _hanger.ServiceColor = fabricationHanger.get_Parameter(KeyDefs.BIMPro.FpServiceColorName.GUID)?.AsString();
            _hanger.FabricationNotes = fabricationHanger.Notes;
            _hanger.FabricationComments = fabricationHanger.LookupParameter("Comments")?.AsString();
            // dimensionData keeps every raw value in the order GetDimensions returns them. The
            // display string gives each dimension as "Name [ value ];", with a trailing ";" after
            // the last one too.
            var dimensions = fabricationHanger.GetDimensions();
            var dimensionData = new List<double>();
            var dimensionDataDisplay = string.Empty;
            var displayValue = string.Empty;
            foreach (var fabricationDimensionDefinition in dimensions)
            {
                var dimensionValue = fabricationHanger.GetDimensionValue(fabricationDimensionDefinition);
                dimensionData.Add(dimensionValue);
                // Rise, Offset, Center, Insert and Run are shown as fractional feet-inches, and
                // Angle goes through fractional inches. Any other type shows an empty value, but
                // its name is still listed.
                switch (fabricationDimensionDefinition.Type)
                {
                    case FabricationDimensionType.Rise:
                    case FabricationDimensionType.Offset:
                    case FabricationDimensionType.Center:
                    case FabricationDimensionType.Insert:
                        displayValue = new BradeLia.Maths.Units.Length(dimensionValue, LengthUnits.FractionalFootInches).DisplayValue;
                        break;
                    case FabricationDimensionType.Angle:
                        displayValue = new BradeLia.Maths.Units.Length(dimensionValue, LengthUnits.FractionalInches).DisplayValue;
                        break;
                    case FabricationDimensionType.Run:
                        displayValue = new BradeLia.Maths.Units.Length(dimensionValue, LengthUnits.FractionalFootInches).DisplayValue;
                        break;
                    default:
                        displayValue = string.Empty;
                        break;
                }
                dimensionDataDisplay = dimensionDataDisplay + fabricationDimensionDefinition.Name + " [ " + displayValue + " ];";
            }
            _hanger.FabricationDimensionDataDisplay = dimensionDataDisplay;
            _hanger.FabricationDimensionData = dimensionData;
            var attachmentsDataDisplay = string.Empty;
            // Supports are looked up by "hangerId-connectorId", so hanger 1234 with connector 2
            // uses key "1234-2". Entries follow connector id order, with fields
            // "diameter;extension;description" and "|" between entries. A missing parameter leaves
            // its field empty.
            var sortedConnectorsById = BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(fabricationHanger);
            foreach (var connector in sortedConnectorsById)
            {
                var attachmentKey = _hanger.ElementID.ToString() + "-" + connector.Id.ToString();
                if (attachmentSupports.ContainsKey(attachmentKey))
                {
                    var attachmentFamilyInstance = attachmentSupports[attachmentKey];
                    var diameter = KeyDefs.BIMPro.FpAttachmentDiameter.GetPotentiallyDepricatedFamilyParameter(attachmentFamilyInstance)?.AsValueString();
                    var rodExtensionLength = attachmentFamilyInstance?.get_Parameter(KeyDefs.BIMPro.FpHangerRodExtensionLength.GUID)?.AsValueString();
                    var attachmentDescription = attachmentFamilyInstance?.get_Parameter(KeyDefs.BIMPro.FpAttachmentDescription.GUID)?.AsString();
                    if (string.IsNullOrEmpty(attachmentsDataDisplay))
                    {
                        attachmentsDataDisplay = attachmentsDataDisplay + diameter + ";" + rodExtensionLength + ";" + attachmentDescription;
                    }
                    else
                    {
                        attachmentsDataDisplay = attachmentsDataDisplay + "|" + diameter + ";" + rodExtensionLength + ";" + attachmentDescription;
                    }
                }
            }
            _hanger.AttachmentsDataDisplay = attachmentsDataDisplay;
            // The list is created before the pool check. A hanger missing from the pool therefore
            // returns an empty list, with no size and no cuts.
            _hangerCuts = new List<HangerCut>();
            if (!(elementPool[fabricationHanger] is BIMProElement_Revit bIMProElement_Hanger))
            {
                return;
            }
            // The bearer path runs only for a HangerBearer form that has hosted info. Any
            // exception, whether from GetHostedInfo or the bearer sizing, falls back to
            // diameter-based sizing. A bearer cut is added only if the bearer sizing runs to its
            // end.
            try
            {
                var hostedInfo = fabricationHanger.GetHostedInfo();
                if (bIMProElement_Hanger.FormType == FormType.HangerBearer &&
                    hostedInfo is not null)
                {
                    var hostId = (ElementId)null;
                    try
                    {
                        hostId = hostedInfo.HostId;
                        var element = doc.GetElement(hostId);
                        setHangerSize_Bearer(_hanger, _hangerCuts, bearerSizeString, hostedInfo);
                    }
                    catch
                    {
                        setHangerSize_NonBearer(fabricationHanger, _hanger);
                    }
                }
                else
                {
                    setHangerSize_NonBearer(fabricationHanger, _hanger);
                }
            }
            catch
            {
                setHangerSize_NonBearer(fabricationHanger, _hanger);
            }

            // First pass: the first SupportRod ancillary with a non-blank rod size sets RodSize
            // and ends the loop through the break. A SupportRod with a blank size still overwrites
            // RodSize, and the scan goes on.
            var serviceButtons = FabPartUtils.GetServiceButtons(fabricationService);
            var rodCuts = new List<HangerCut>();
            foreach (var ancillaryUsage in ancillaries)
            {
                if (ancillaryUsage.Type == FabricationAncillaryType.SupportRod)
                {
                    _hanger.RodSize = HangerHelpers.GetRodSize(ancillaryUsage);
                    if (!string.IsNullOrWhiteSpace(_hanger.RodSize))
                    {
                        // Lengths come from geometry first and fall back to dimensions only when
                        // geometry gives none.
                        var rodLengths = HangerHelpers.GetRodLengthsByGeometry(fabricationHanger, attachmentSupports);
                        if (rodLengths.Count == 0)
                            rodLengths = HangerHelpers.GetRodLengthsByDimensions(fabricationHanger, attachmentSupports);

                        // rodIndex counts the cuts made across all lengths and buttons. For
                        // example, two rod lengths and two matching buttons give four cuts indexed
                        // 0 to 3.
                        var rodIndex = 0;
                        foreach (var rodLength in rodLengths)
                        {
                            foreach (var serviceButton in serviceButtons)
                            {
                                if (fabricationHanger is not null && serviceButton.ContainsFabricationPartType(fabricationPartType))
                                {
                                    var betterName = reportBetterName(serviceButton);
                                    var hangerCut = _createHangerCut(_hanger, rodLength, betterName, rodIndex);
                                    if (hangerCut is not null)
                                    {
                                        rodCuts.Add(hangerCut);
                                        rodIndex++;
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
            }
            // Fallback when the first pass made no cuts. RodSize is set from the part's rod size
            // in fractional inches. Lengths are fetched again for each matching button, and each
            // button's cuts start again at index 0.
            if (rodCuts.Count == 0)
            {
                foreach (var serviceButton in serviceButtons)
                {
                    if (fabricationHanger is not null && serviceButton.ContainsFabricationPartType(fabricationPartType))
                    {
                        var rodLengths = HangerHelpers.GetRodLengthsByGeometry(fabricationHanger, attachmentSupports);
                        if (rodLengths.Count == 0)
                            rodLengths = HangerHelpers.GetRodLengthsByDimensions(fabricationHanger, attachmentSupports);

                        var betterName = reportBetterName(serviceButton);
                        var rodSize = HangerHelpers.GetRodSizeValue(fabricationHanger, LengthUnits.FractionalInches);
                        _hanger.RodSize = rodSize.DisplayValue;
                        var rodIndex = 0;
                        foreach (var rodLength in rodLengths)
                        {
                            var hangerCut = _createHangerCut(_hanger, rodLength, betterName, rodIndex);
                            if (hangerCut is not null)
                            {
                                rodCuts.Add(hangerCut);
                                rodIndex++;
                            }
                        }
                    }
                }
            }
            // Rod cuts go after any bearer cut that was added during sizing, so a bearer always
            // comes first.
            _hangerCuts.AddRange(rodCuts);
        }

        /// <summary>
        /// The bearer cut always has index 0, and its Length is the centerline length's raw
        /// ToString. The hanger Size is that same number shown in fractional inches. Its Size is
        /// the ancillary text picked earlier, and BottomOfPipeElevation is copied as GetHanger has
        /// already set it.
        /// </summary>
        private static void setHangerSize_Bearer(
            Hanger _hanger,
            List<HangerCut> _hangerCuts,
            string _bearerSizeString,
            FabricationHostedInfo _fabricationHostedInfo)
        {
            var bearerLength = _fabricationHostedInfo.GetBearerCenterline().Length;
            var hangerBearer = new HangerBearer(_hanger, 0);
            hangerBearer.Length = bearerLength.ToString();
            _hanger.Size = new Length(bearerLength, LengthUnits.FractionalInches).DisplayValue;
            hangerBearer.Size = _bearerSizeString;
            hangerBearer.BottomOfPipeElevation = _hanger.BottomOfPipeElevation;
            _hangerCuts.Add(hangerBearer);
        }
        /// <summary>
        /// Takes the first dimension whose lower-cased name contains "diameter" and multiplies it
        /// by 12, turning Revit's internal feet into inches. For example, 0.25 becomes 3 and is
        /// shown in fractional inches. With no such dimension, Size is left unchanged.
        /// </summary>
        private static void setHangerSize_NonBearer(
            FabricationPart fabricationHanger,
            Hanger _hanger)
        {
            var dimension = fabricationHanger.GetDimensions().FirstOrDefault(p => p.Name.ToLower().Contains("diameter"));
            if (dimension is not null)
            {
                var result = fabricationHanger.GetDimensionValue(dimension) * 12;
                _hanger.Size = new Length(result, LengthUnits.FractionalInches).DisplayValue;
            }
        }
        /// <summary>
        /// The check is case-sensitive and tests "Strap" before "Gripple". "Strap Gripple"
        /// therefore gives Strap, "Gripple Hanger" gives Gripple, and "strap hanger" in lower case
        /// falls through to Rod.
        /// </summary>
        internal static string reportBetterName(FabricationServiceButton fabricationServiceButton)
        {
            if(fabricationServiceButton.Name.Contains("Strap"))
            {
                return "Strap";
            }
            else if(fabricationServiceButton.Name.Contains("Gripple"))
            {
                return "Gripple";
            }
            else
            {
                return "Rod";
            }
        }
        public override void SetJointAlternateConnector(ObjectPool<ITraversable> elementPool)
        {
            FabProObjectExtensions_Revit.SetJointAlternateConnector(this, elementPool);
        }
        public override void SetJointConnector(ObjectPool<ITraversable> elementpool)
        {
            FabProObjectExtensions_Revit.SetJointConnector(this, elementpool);
        }

        
        /// <summary>
        /// Static form of the local factory inside GetHanger, with the same name-to-subclass
        /// mapping. It returns null for any name it does not recognise and copies RodSize and
        /// BottomOfPipeElevation from the hanger at call time.
        /// </summary>
        internal static HangerCut CreateHangerCut(Hanger hanger, double rodLength, string betterName, int rodIndex)
        {
            HangerCut hangerCut = null;
            switch (betterName)
            {
                case "Strap": hangerCut = new Hangers.HangerStrap(hanger, rodIndex); break;
                case "Rod": hangerCut = new Hangers.HangerRod(hanger, rodIndex); break;
                case "Gripple": hangerCut = new Hangers.HangerGripple(hanger, rodIndex); break;
                case "Wedgy": hangerCut = new HangerWedgy(hanger, rodIndex); break;
            }
            if (hangerCut is not null)
            {
                hangerCut.Length = rodLength.ToString();
                hangerCut.Size = hanger.RodSize;
                hangerCut.BottomOfPipeElevation = hanger.BottomOfPipeElevation;
            }
            return hangerCut;
        }
    }
}
