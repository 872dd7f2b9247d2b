/*
 * Writes and resets the shared Revit parameters that drive spool sheet schedules and tags on pipe,
 * hanger and joint elements. The main pipeline first sets spool status. It then has the FabPro
 * object factory build objects, splits them by object type (cut, material, hanger, joint),
 * calculates each object's data, writes it through per-type setters, and numbers the objects
 * according to a NumberingApproach. The overload for plain Revit elements groups them by type and
 * sends hangers and joints back through that pipeline. A separate pass sets BOM grouping and
 * schedule display flags from the sheet settings, and ClearElementParameters blanks these fields
 * again. Each parameter write shown here first skips a parameter that is missing or read-only.
 */
using BradeLia.Fab.Authentication;

namespace ViewFrames_Revit.Sheets
{
    #region Assigned References

    using System;

    // BIMPro: System.Collections.Generic
    using System.Collections.Generic;

    // BIMPro: System.Linq
    using System.Linq;

    // BIMPro: Autodesk.Revit.DB
    using Autodesk.Revit.DB;

    // BIMPro: FabPro_Revit.Cache
    using ObroLix.HELPERS;

    // BIMPro: FabPro_Revit.ProjectManagement
    using ObroLix.ProjectManagement;

    // BIMPro: FabPro_Revit.Rendering
    using ObroLix.Spools.Views;

    // BIMPro: BradeLia.Common

    // BIMPro: BradeLia.Common.Enumerations
    using BradeLia.Common.Enumerations;
    using BradeLia.Controllers;

    // BIMPro: BradeLia.Data
    using BradeLia.Data;

    // BIMPro: BradeLia.Data.KeyDefs.BIMPro
    using static BradeLia.Data.KeyDefs.BIMPro;

    // BIMPro: BradeLia.Logging
    using BradeLia.Logging;

    // BIMPro: BradeLia.Revit.PropertyData
    using BradeLia.Revit.PropertyData;

    // BIMPro: BradeLia.Revit.Definitions
    using static BradeLia.Revit.Traversal.Selections;

    // BIMPro: Revit_Core.Cache
    using Revit_Core.Cache;

    // BIMPro: Revit_Core.Data
    using Revit_Core.Data;

    // BIMPro: Revit_Core.Revit

    // BIMPro: Revit_Core.Revit.Elements

    // BIMPro: Revit_Core.Revit.Elements.Spools

    // BIMPro: Revit_Core.Service

    // BIMPro: Sheets
    using Sheets;
    using Tags.Model;

    // BIMPro: ViewFrames_Revit
    using ViewFrames_Revit;
    using ViewFrames_Revit.Sheets;

    // BIMPro: ViewFrames_Revit.Views
    using ViewFrames_Revit.Views;


    #endregion
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Resets the spool sheet parameters of each element to blank text, 0.0 for numeric lengths
        /// and weights, and 0 for the display flags. Each element must be a BIMProElement_Revit,
        /// because the cast throws InvalidCastException for any other type. Revit only accepts
        /// Parameter.Set inside an open transaction, so the caller must hold one. An empty sequence
        /// does nothing.
        /// </summary>
        internal static void ClearElementParameters(IEnumerable<Elements.BIMProElement> elements, bool clearItemNumber, bool clearDisplay = true)
        {

            foreach (var element in elements)
            {
                // Parameters are looked up by shared-parameter GUID, so an element lacking a
                // parameter gets null and only that field is skipped, not the whole element.
                var revitElement = ((BIMProElement_Revit)element).Element;

                // Tag number and joint tag are the only fields kept when clearItemNumber is false,
                // so a caller can wipe the computed data but keep the existing numbering.
                if (clearItemNumber)
                {
                    var tagNumberParam = revitElement.get_Parameter(FpTagNumber.GUID);

                    if (tagNumberParam != null && !tagNumberParam.IsReadOnly)
                        tagNumberParam.Set(string.Empty);
                }
                var bomGroupParam = revitElement.get_Parameter(m_bom_group.GUID);

                if (bomGroupParam != null && !bomGroupParam.IsReadOnly)
                    bomGroupParam.Set(string.Empty);

                var sizeParam = revitElement.get_Parameter(FpSize.GUID);

                if (sizeParam != null && !sizeParam.IsReadOnly)
                    sizeParam.Set(string.Empty);

                var descriptionParam = revitElement.get_Parameter(FpDescription.GUID);

                if (descriptionParam != null && !descriptionParam.IsReadOnly)
                    descriptionParam.Set(string.Empty);

                var muterialNameParam = revitElement.get_Parameter(FpMaterialName.GUID);

                if (muterialNameParam != null && !muterialNameParam.IsReadOnly)
                    muterialNameParam.Set(string.Empty);

                var statusParam = revitElement.get_Parameter(FpStatus.GUID);

                if (statusParam != null && !statusParam.IsReadOnly)
                    statusParam.Set(string.Empty);

                var weightParam = revitElement.get_Parameter(m_weight.GUID);

                if (weightParam != null && !weightParam.IsReadOnly)
                    weightParam.Set(0.0);

                var serviceNameParam = revitElement.get_Parameter(FpServiceName.GUID);

                if (serviceNameParam != null && !serviceNameParam.IsReadOnly)
                    serviceNameParam.Set(string.Empty);

                var insulationNameParam = revitElement.get_Parameter(FpInsulationName.GUID);

                if (insulationNameParam != null && !insulationNameParam.IsReadOnly)
                    insulationNameParam.Set(string.Empty);

                var displayBomParam = revitElement.get_Parameter(FpDisplayBom.GUID);

                // The display flags (BOM, cut sheet, joint and hanger BOM) are integer parameters
                // set to 0. They are left alone when clearDisplay is false, so visibility chosen
                // by SetElementScheduleVisiblityParameters survives a data-only clear.
                if (clearDisplay && displayBomParam != null && !displayBomParam.IsReadOnly)
                    displayBomParam.Set(0);

                var lengthParam = revitElement.get_Parameter(FpLength.GUID);

                if (lengthParam != null && !lengthParam.IsReadOnly)
                    lengthParam.Set(0.0);

                var endPrep1Param = revitElement.get_Parameter(FpEndPrep1.GUID);

                if (endPrep1Param != null && !endPrep1Param.IsReadOnly)
                    endPrep1Param.Set(string.Empty);

                var endPrep2Param = revitElement.get_Parameter(FpEndPrep2.GUID);

                if (endPrep2Param != null && !endPrep2Param.IsReadOnly)
                    endPrep2Param.Set(string.Empty);

                var displayCutParam = revitElement.get_Parameter(FpDisplayCutsheet.GUID);

                if (clearDisplay && displayCutParam != null && !displayCutParam.IsReadOnly)
                    displayCutParam.Set(0);

                var endPrep3Param = revitElement.get_Parameter(FpEndPrep3.GUID);

                if (endPrep3Param != null && !endPrep3Param.IsReadOnly)
                    endPrep3Param.Set(string.Empty);

                var endPrep4Param = revitElement.get_Parameter(FpEndPrep4.GUID);

                if (endPrep4Param != null && !endPrep4Param.IsReadOnly)
                    endPrep4Param.Set(string.Empty);

                var jointGuidParam = revitElement.get_Parameter(FpJointGuid.GUID);

                if (jointGuidParam != null && !jointGuidParam.IsReadOnly)
                    jointGuidParam.Set(string.Empty);

                if(clearItemNumber)
                {
                    var jointTagParam = revitElement.get_Parameter(FpJointTag.GUID);

                    if (jointTagParam != null && !jointTagParam.IsReadOnly)
                        jointTagParam.Set(string.Empty);
                }

                var jointSizeParam = revitElement.get_Parameter(FpJointSize.GUID);

                if (jointSizeParam != null && !jointSizeParam.IsReadOnly)
                    jointSizeParam.Set(string.Empty);

                var jointDescriptionParam = revitElement.get_Parameter(FpJointDescription.GUID);

                if (jointDescriptionParam != null && !jointDescriptionParam.IsReadOnly)
                    jointDescriptionParam.Set(string.Empty);

                var jointMaterialNameParam = revitElement.get_Parameter(FpJointMaterialName.GUID);

                if (jointMaterialNameParam != null && !jointMaterialNameParam.IsReadOnly)
                    jointMaterialNameParam.Set(string.Empty);

                var jointDisplayBomParam = revitElement.get_Parameter(FpDisplayJoint.GUID);

                if (clearDisplay && jointDisplayBomParam != null && !jointDisplayBomParam.IsReadOnly)
                    jointDisplayBomParam.Set(0);

                var hangerDisplayBomParam = revitElement.get_Parameter(FpDisplayHangerBom.GUID);

                if (clearDisplay && hangerDisplayBomParam != null && !hangerDisplayBomParam.IsReadOnly)
                    hangerDisplayBomParam.Set(0);

                var hangerLength1 = revitElement.get_Parameter(FpHangerRodLength1.GUID);

                if (hangerLength1 != null && !hangerLength1.IsReadOnly)
                    hangerLength1.Set(0.0);

                var hangerLength2 = revitElement.get_Parameter(FpHangerRodLength2.GUID);

                if (hangerLength2 != null && !hangerLength2.IsReadOnly)
                    hangerLength2.Set(0.0);

                var hangerSize = revitElement.get_Parameter(FpHangerRodSize.GUID);

                if (hangerSize != null && !hangerSize.IsReadOnly)
                    hangerSize.Set(string.Empty);

                // This field is looked up through PropDefs.BIMPro rather than the statically
                // imported key definitions, and it is reset as a number, 0.0.
                var hangerRandomLength = revitElement.get_Parameter(PropDefs.BIMPro.m_random_length.Guid);

                if (hangerRandomLength != null && !hangerRandomLength.IsReadOnly)
                    hangerRandomLength.Set(0.0);

                // Electrical parameters are cleared only when either conduit-bend feature is
                // enabled on the REST client. This is the same condition under which
                // SetElementParameters writes them.
                if(BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithPreSpoolingData) || BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems))
                    ClearElectricalParameters(revitElement);
            }

        }

        /// <summary>
        /// Unpacks SpoolSheetSettings into the flag-based overload: GroupBom becomes
        /// concatMaterials and SortBom becomes sortMaterials. The arguments are reordered, so
        /// spoolElements is passed as the element list and newObjects as the set that numbering
        /// compares against. Returns the full list of objects the factory produced.
        /// </summary>
        internal static List<FabProObject> SetElementParameters(FabProObjectFactory factory, IEnumerable<FabProObject> newObjects, IEnumerable<BIMProElement_Revit> spoolElements
            , SpoolSheetSettings settings, NumberingApproach nodeTagNumberingApproach, bool overrideExistingValues)
        {

            return SetElementParameters(factory, spoolElements, newObjects
                , settings.GroupBom, settings.SortBom, settings.BomSortOrder,
                settings.ShowJointTracking, settings.JointsOnlyShowWelds,
                settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts,
                settings.TreatNonBoughtOutOLetsAsCuts, overrideExistingValues, settings.JointTagRule, nodeTagNumberingApproach);
        }

        /// <summary>
        /// Applies the visibility rules to the cut, material, joint and hanger lists held by this
        /// sheet instance.
        /// </summary>
        public void SetElementScheduleVisiblityParameters(SpoolSheetSettings settings)
        {
            SetElementScheduleVisiblityParameters(settings, FabProCuts, FabProMaterials, FabProJoints, FabProHangers);
        }

        /// <summary>
        /// Sets the BOM group text and the display flags that decide which schedule each object
        /// appears in. Flags are written only in the cases below. A cut that does not count as a
        /// FabPro cut is left untouched, so a stale flag on it stays unless ClearElementParameters
        /// ran first with clearDisplay.
        /// </summary>
        public static void SetElementScheduleVisiblityParameters(SpoolSheetSettings settings, List<FabProObject_Revit> fabProCuts, List<FabProObject_Revit> fabProMaterials, List<FabProObject_Revit> fabProJoints, List<FabProObject_Revit> fabProHangers)
        {
            //GROUP BOM
            if (settings.GroupBom)
            {
                // With GroupBom, straight cuts are grouped as "Piping" and every other entry in
                // the cut list as "Fittings, Equipment & Accessories". This loop does not filter
                // by ObjectType.
                foreach (var cut in fabProCuts)
                {
                    var bomParam = cut.BimProElement.Element.get_Parameter(m_bom_group.GUID);

                    if (bomParam == null || bomParam.IsReadOnly)
                        continue;

                    if (cut.BimProElement.IsStraight)
                    {
                        bomParam.Set("Piping");
                        continue;
                    }

                    bomParam.Set("Fittings, Equipment & Accessories");
                }

                foreach (var mat in fabProMaterials)
                {
                    if (mat.ObjectType != BradeLia.Common.Enumerations.ObjectType.Material)
                        continue;

                    var bomParam = mat.BimProElement.Element.get_Parameter(m_bom_group.GUID);

                    if (bomParam == null || bomParam.IsReadOnly)
                        continue;

                    // For materials the grouping test is IsFabProCut with the three non-bought-out
                    // flags. A non-bought-out cap, nipple or olet treated as a cut therefore lands
                    // in "Piping" even though it is a material.
                    if (mat.BimProElement.IsFabProCut(settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts))
                    {
                        bomParam.Set("Piping");
                        continue;
                    }

                    bomParam.Set("Fittings, Equipment & Accessories");
                }
            }

            // Only entries of type Cut are considered here. Each one gets the cut sheet flag when
            // ShowCutList is on, otherwise the BOM flag. Either flag is only ever raised to 1, and
            // only when IsFabProCut holds under the current non-bought-out flags.
            foreach (var cut in fabProCuts)
            {
                if (cut.ObjectType != ObjectType.Cut)
                    continue;

                var element = cut.BimProElement.Element;

                if (settings.ShowCutList)
                {
                    var displayCutParam = element.get_Parameter(FpDisplayCutsheet.GUID);

                    if (displayCutParam != null && !displayCutParam.IsReadOnly)
                    {
                        if (cut.BimProElement.IsFabProCut(settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts))
                            displayCutParam.Set(1);
                    }
                }

                else
                {
                    var displayBomParam = element.get_Parameter(FpDisplayBom.GUID);

                    if (displayBomParam != null && !displayBomParam.IsReadOnly)
                    {
                        if (cut.BimProElement.IsFabProCut(settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts))
                            displayBomParam.Set(1);
                    }
                }
            }
            // A material that counts as a cut gets BOM flag 0 only when the cut list is shown;
            // every other material gets 1. Example: a nipple with TreatNonBoughtOutNipplesAsCuts
            // and ShowCutList both true gets 0, but with ShowCutList false it gets 1.
            foreach (var mat in fabProMaterials)
            {
                if (mat.ObjectType != ObjectType.Material)
                {
                    continue;
                }

                var element = mat.BimProElement.Element;

                var displayBomParam = element.get_Parameter(FpDisplayBom.GUID);

                if (displayBomParam != null && !displayBomParam.IsReadOnly)
                {
                    if (mat.BimProElement.IsFabProCut(
                            settings.TreatNonBoughtOutCapsAsCuts,
                            settings.TreatNonBoughtOutNipplesAsCuts,
                            settings.TreatNonBoughtOutOLetsAsCuts)
                        &&
                        settings.ShowCutList)
                    {
                        displayBomParam.Set(0);
                        continue;
                    }

                    displayBomParam.Set(1);
                }
            }
            // Joints without a JointDataElement have no element to carry the display flag, so they
            // are logged and skipped. Any exception on one joint is logged and the loop moves on
            // to the next joint. This includes an exception raised while reading the primary or
            // secondary element for the log line.
            foreach (var joint in fabProJoints)
            {
                if (joint.ObjectType != BradeLia.Common.Enumerations.ObjectType.Joint)
                    continue;

                try
                {
                    if (joint.JointDataElement == null)
                    {
                        Log.Instance.Info($"Failed to add Joint: {joint.BimProElement.Element.Id},{joint.JointPrimaryElement.Element.Id},{joint.JointSecondaryElement.Element.Id}");
                        continue;
                    }

                    // Non-weld joints get 0 only when joint tracking is on and limited to welds.
                    // In every other case the joint display flag is set to 1.
                    if (!joint.IsFabProWeld && settings.JointsOnlyShowWelds && settings.ShowJointTracking)
                    {
                        var displayBomParam = joint.JointDataElement.Element.get_Parameter(FpDisplayJoint.GUID);

                        if (displayBomParam != null && !displayBomParam.IsReadOnly)
                            displayBomParam.Set(0);

                        continue;
                    }


                    var param = joint.JointDataElement.Element.get_Parameter(FpDisplayJoint.GUID);
                    if (param != null && !param.IsReadOnly)
                        param.Set(1);

                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }

            // Every entry of type Hanger gets its hanger BOM flag set to 1; no setting hides
            // hangers in this pass.
            foreach (var hanger in fabProHangers)
            {
                if (hanger.ObjectType != ObjectType.Hanger)
                {
                    continue;
                }

                var element = hanger.BimProElement.Element;

                var displayBomParam = element.get_Parameter(FpDisplayHangerBom.GUID);

                if (displayBomParam != null && !displayBomParam.IsReadOnly)
                    displayBomParam.Set(1);

            }
        }




        /// <summary>
        /// Sets spool status, then reads or creates FabPro objects and calculates their data. It
        /// then writes the per-type parameters, links joints to their data elements, and applies
        /// numbering last over the finished objects. Calculation runs before any setter, and
        /// numbering runs after all writes. Returns every object the factory produced, not only
        /// newObjects.
        /// </summary>
        internal static List<FabProObject> SetElementParameters(FabProObjectFactory factory, IEnumerable<ITraversable_Revit> elements, IEnumerable<FabProObject> newObjects,
            bool concatMaterials, bool sortMaterials, BomSortingOptions bomSortOrder,
             bool showJointTracking, bool jointsOnlyShowWelds,
            bool treatNonBoughtOutCapsAsCuts, bool treatNonBoughtOutNipplesAsCuts, bool treatNonBoughtOutOLetsAsCuts,
            bool overrideExistingValues, SpoolSheetTagRule jointTagRule, NumberingApproach numberingApproach)
        {
            var document = elements.FirstOrDefault()?.Element?.Document;

            // Status is "Spooled" when the element belongs to an assembly (its AssemblyInstanceId
            // is valid) and "Not Spooled" otherwise. This is set for every input, including inputs
            // that are not BIMProElement and so get no FabPro object.
            foreach (var element in elements)
            {
                var statusParam = element.Element.get_Parameter(FpStatus.GUID);

                if (element.Element.AssemblyInstanceId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                {
                    if (statusParam != null && !statusParam.IsReadOnly)
                        statusParam.Set("Spooled");
                }
                else
                {
                    if (statusParam != null && !statusParam.IsReadOnly)
                        statusParam.Set("Not Spooled");
                }

            }

            // Passed by ref to the material, cut, hanger and joint setters, so ids collected by
            // one call carry into the next.
            var paramReadOnlyIds = new List<ElementId>();

            // Only inputs that are BIMProElement are handed to the factory. Other
            // ITraversable_Revit entries receive the status above and the electrical pass, but
            // nothing else.
            var objects = factory.ReadOrCreateFabProObjects<FabProObject_Revit>(elements.OfType<Elements.BIMProElement>().ToList());

            // Each list holds the objects of one ObjectType that are also FabProObject_Revit;
            // objects of type None fall into none of them.
            var FabProMaterials = objects.Where(p => p.ObjectType == ObjectType.Material)
                .OfType<FabProObject_Revit>().ToList();
            var FabProCuts = objects.Where(p => p.ObjectType == ObjectType.Cut)
                .OfType<FabProObject_Revit>().ToList();
            var FabProHangers = objects.Where(p => p.ObjectType == ObjectType.Hanger)
                .OfType<FabProObject_Revit>().ToList();
            var FabProJoints = objects.Where(p => p.ObjectType == ObjectType.Joint)
                .OfType<FabProObject_Revit>().ToList();

            // Always false in this method, and passed as the last argument to each Calculate call.
            var internalSetting = false;

            // Each object's data is computed by type before any parameter is written. Cuts also
            // use the factory's element pool and its UseInterpretedEndPreps setting.
            foreach (var item in objects)
            {

                switch (item.ObjectType)
                {
                    case ObjectType.Cut:
                        FabProUploadableExtensions.CalculateCutFabProObjectData(item, factory.ElementPool, factory.Settings.UseInterpretedEndPreps, internalSetting);
                        break;
                    case ObjectType.Hanger:
                        FabProUploadableExtensions.CalculateHangerFabProObjectData(item, internalSetting);
                        break;
                    case ObjectType.Joint:
                        FabProUploadableExtensions.CalculateJointFabProObjectData(item, internalSetting);
                        break;
                    case ObjectType.Material:
                        FabProUploadableExtensions.CalculateMaterialFabProObjectData(item, internalSetting);
                        break;
                    case ObjectType.None:
                        break;
                    default:
                        break;
                }

            }

            // Materials, cuts and hangers are written here; joints wait until their data elements
            // are assigned below.
            SetMaterialParameters(FabProMaterials, overrideExistingValues, ref paramReadOnlyIds);
            SetCutParameters(FabProCuts, overrideExistingValues, ref paramReadOnlyIds);
            SetHangerParameters(FabProHangers, overrideExistingValues, ref paramReadOnlyIds);

            // Electrical parameters are written for the Revit element of every input, and only
            // when one of the two conduit-bend features is enabled.
            if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithPreSpoolingData) || BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems))
                SetElectricalParameters(elements.Select(new Func<ITraversable_Revit, Autodesk.Revit.DB.Element>(x => x.Element)).ToList());

            // With joint tracking limited to welds, non-weld joints are moved to the end of the
            // list. Except also drops duplicate joints by default equality. Example: [weld A,
            // non-weld B, weld C] becomes [weld A, weld C, non-weld B].
            if (showJointTracking && jointsOnlyShowWelds)
            {
                var fabProWelds = FabProJoints.Where(new Func<FabProObject_Revit, bool>(p => !p.IsFabProWeld)).ToList();
                FabProJoints = FabProJoints.Except(fabProWelds).ToList().Concat(fabProWelds).ToList();
            }

#pragma warning disable CS0618 // Type or member is obsolete
            // Assigns joint data elements from the input elements before joint parameters are
            // written. SetElementScheduleVisiblityParameters later skips any joint whose
            // JointDataElement is still null. The call is marked obsolete, hence the suppressed
            // warning.
            FabProObjectExtensions_Revit.SetJointDataElements(FabProJoints, elements);
#pragma warning restore CS0618 // Type or member is obsolete
            SetJointParameters(FabProJoints, overrideExistingValues, ref paramReadOnlyIds);


            // With DoNotSet, only SetItemNumbers is called and node tag numbers are not set. Its
            // third argument evaluates to false in this branch.
            switch (numberingApproach)
            {
                case NumberingApproach.DoNotSet:
                    SetItemNumbers(factory, objects, numberingApproach == NumberingApproach.SetAllAlways, false);
                    break;
                // SetAllAlways numbers every object the factory produced.
                case NumberingApproach.SetAllAlways:
                    var objectstoNumber = objects;
                    SetNodeTagNumbers(objectstoNumber, newObjects, concatMaterials, sortMaterials, bomSortOrder, treatNonBoughtOutCapsAsCuts, treatNonBoughtOutNipplesAsCuts, treatNonBoughtOutOLetsAsCuts,
                        overrideExistingValues, jointTagRule, numberingApproach);
                    break;
                // SetAllOnce, SetEmptyValuesOnly and any other value number only the objects not
                // contained in newObjects, compared by default equality; newObjects is still
                // passed in. Example: with objects [A, B, C] and newObjects [B], A and C are
                // numbered.
                case NumberingApproach.SetAllOnce:
                case NumberingApproach.SetEmptyValuesOnly:
                default:
                    var onlyNumberNewObjects = objects.Except(newObjects);
                    SetNodeTagNumbers(onlyNumberNewObjects, newObjects, concatMaterials, sortMaterials, bomSortOrder, treatNonBoughtOutCapsAsCuts, treatNonBoughtOutNipplesAsCuts, treatNonBoughtOutOLetsAsCuts,
                        overrideExistingValues, jointTagRule, numberingApproach);
                    break;
            }

            // The returned list includes objects that numbering skipped, so callers get every
            // FabPro object whichever branch ran.
            return objects;
        }

        /// <summary>
        /// Entry point for plain Revit elements. Status is set on all of them, and then they are
        /// grouped by GetObjectType. Cuts and materials go straight to element-based setters.
        /// Hangers and joints are resolved to BIMProElement_Revit and sent through the factory
        /// pipeline with DoNotSet numbering and overrideExistingValues true. Groups of any other
        /// type are skipped.
        /// </summary>
        internal static void SetElementParameters(IEnumerable<Element> elements, bool overrideExistingValues)
        {
            var paramReadOnlyIds = new List<ElementId>();
            var spoolSheetFunctions = new Creation.FabProObjectSettings();

            var document = elements.FirstOrDefault()?.Document;

            SetStatusParameter(elements);

            // GetObjectType is called with a fresh FabProObjectSettings, not with the document's
            // sheet settings.
            var elementGroups = elements.GroupBy(e => e.GetObjectType(spoolSheetFunctions));

            FabProObjectFactory factory = null;
            SpoolSheetSettings settingsSvSt = null;

            foreach (var elmGrp in elementGroups)
            {
                var elementsList = elmGrp.ToList();

                switch (elmGrp.Key)
                {
                    case BradeLia.Common.Enumerations.ObjectType.Cut:
                        SetCutParameters(elementsList, overrideExistingValues, ref paramReadOnlyIds);
                        break;
                    case BradeLia.Common.Enumerations.ObjectType.Material:
                        SetMaterialParameters(elementsList, overrideExistingValues, ref paramReadOnlyIds);
                        break;
                    case BradeLia.Common.Enumerations.ObjectType.Hanger:
                    case BradeLia.Common.Enumerations.ObjectType.Joint:
                        // The factory and sheet settings are created on the first hanger or joint
                        // group and reused for the other, so both groups share one element pool.
                        // When both groups exist, the full pipeline runs twice, once per group,
                        // and each run sets status again for its own elements.
                        factory = factory ?? new FabProObjectFactory(document, new Creation.FabProObjectSettings());
                        settingsSvSt = settingsSvSt ?? SpoolSheetSettingsCache.Instance(document);

                        var bimProElements = GetBIMProElements(elementsList, factory);
                        // An empty newObjects list is passed, so no object counts as new.
                        SetElementParameters(factory, new List<FabProObject>(), bimProElements, settingsSvSt, NumberingApproach.DoNotSet, true);
                        break;


                }
            }

        }

        /// <summary>
        /// Applies the same assembly-based status rule as the pipeline: "Spooled" when
        /// AssemblyInstanceId is valid, otherwise "Not Spooled".
        /// </summary>
        private static void SetStatusParameter(IEnumerable<Element> elements)
        {
            foreach (var element in elements)
            {
                var statusParam = element.get_Parameter(FpStatus.GUID);

                if (element.AssemblyInstanceId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                {
                    if (statusParam != null && !statusParam.IsReadOnly)
                        statusParam.Set("Spooled");
                }
                else
                {
                    if (statusParam != null && !statusParam.IsReadOnly)
                        statusParam.Set("Not Spooled");
                }

            }
        }

        /// <summary>
        /// Looks up each element in the factory's element pool. Results that are not
        /// BIMProElement_Revit, nulls included, are dropped by OfType, so the returned list can be
        /// shorter than the input.
        /// </summary>
        private static List<BIMProElement_Revit> GetBIMProElements(IEnumerable<Element> elements, FabProObjectFactory factory)
        {
            return elements
                .Select(element => factory.ElementPool[element])
                .OfType<BIMProElement_Revit>()
                .ToList();
        }
    }
}
