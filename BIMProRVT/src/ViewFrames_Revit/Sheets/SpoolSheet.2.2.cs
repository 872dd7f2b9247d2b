/*
 * Reads a spool sheet's assembly, sheet, titleblock, views and schedules into this model, and
 * writes the shared parameters that drive spool schedules on model elements. Read fills the
 * instance in a fixed order: the assembly and its objects first, then the sheet and its layout,
 * then views and their annotations, and finally the joint, material and cut tables.
 * ClearElementParameters blanks the same parameters that the SetElementParameters overloads fill.
 * The core SetElementParameters overload classifies elements into cuts, materials, hangers and
 * joints, computes their data, writes parameters and then numbers them.
 * SetElementScheduleVisiblityParameters decides which schedule each object appears in through
 * display flags and BOM group names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using ObroLix.Spools.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.Traversal.Selections;
using Revit_Core.Cache;
using Revit_Core.Data;
using Tags.Model;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// A model for all the data in a spool sheet
    /// </summary>
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Fills this sheet model from a Revit sheet and assembly. The assembly and its objects are
        /// read first because later readers take this instance and work from what it already holds.
        /// </summary>
        public void Read(
            FabProObjectFactory            factory,
            ViewSheet                      sheet,
            AssemblyInstance               assembly,
            SpoolSheetSettings             settings
        ) {
            // Both reads use the factory's element pool, and the second receives SpoolAssembly,
            // which is why they keep this order.
            ReadSpoolSheetAssembly( factory.ElementPool, assembly, this );
            ReadFabProObjects( factory, SpoolAssembly, this );

            Sheet = sheet;

            // A missing or deleted sheet is looked up again from the assembly, so Sheet may differ
            // from the argument afterwards.
            if( Sheet == null || !Sheet.IsValidObject )
                ReadSheet( assembly, this );

            // The titleblock bounds come straight from the settings as minimum and maximum X and Y
            // values.
            ReadTitleblock(
                Sheet,
                this,
                settings.TitleblockMinX,
                settings.TitleblockMaxX,
                settings.TitleblockMinY,
                settings.TitleblockMaxY
            );

            ReadLogo(
                Sheet,
                this
            );

            // All three view lists are assigned before any annotation loop runs, because each loop
            // walks one of these lists.
            PlanViews      = ReadPlanViews( Sheet, SheetGrid, this );
            IsometricViews = ReadIsoViews( Sheet, SheetGrid, this );
            ElevationViews = ReadElevViews( Sheet, SheetGrid, this );

            // Annotations are read per view, so an empty view list just skips its loop.
            foreach( Views.BIMProViewPlan view in PlanViews )
                ReadPlanViewAnnotations( Sheet, view );

            foreach( Views.BIMProViewElevation view in ElevationViews )
                ReadElevViewAnnotations( Sheet, view );

            foreach( Views.BIMProViewIsometric view in IsometricViews )
                ReadIsoViewAnnotations( Sheet, view );

            // The joint table, bill of materials and cut list are read last, once the views and
            // annotations are in place.
            ReadJointTracking( Sheet, this );
            ReadBillOfMaterials( Sheet, this );
            ReadCutList( Sheet, this );
        }

        /// <summary>
        /// Resets schedule parameters on each element to blank text or zero. Each one is written
        /// only if the element has it and it is writable, so missing parameters are skipped without
        /// error. Item and joint tag numbers are kept unless clearItemNumber is true, and display
        /// flags are kept unless clearDisplay is true.
        /// </summary>
        internal static void ClearElementParameters(
            IEnumerable<Elements.BIMProElement> elements,
            bool clearItemNumber,
            bool clearDisplay = true
        ) {
            foreach( var bimProElement in elements ) {
                // Every element must be a BIMProElement_Revit, because the cast throws on any
                // other type.
                var element = ( (BIMProElement_Revit)bimProElement ).Element;

                // The item number is cleared only on request, so a caller can keep existing
                // numbering while wiping the other data.
                if( clearItemNumber ) {
                    var psMarkNumber = element.get_Parameter( KeyDefs.BIMPro.FpTagNumber.GUID );

                    if( psMarkNumber != null && !psMarkNumber.IsReadOnly )
                        psMarkNumber.Set( string.Empty );
                }

                var bomGroup = element.get_Parameter( KeyDefs.BIMPro.m_bom_group.GUID );

                if( bomGroup != null && !bomGroup.IsReadOnly )
                    bomGroup.Set( string.Empty );

                var fpSize = element.get_Parameter( KeyDefs.BIMPro.FpSize.GUID );

                if( fpSize != null && !fpSize.IsReadOnly )
                    fpSize.Set( string.Empty );

                var fpDesc = element.get_Parameter( KeyDefs.BIMPro.FpDescription.GUID );

                if( fpDesc != null && !fpDesc.IsReadOnly )
                    fpDesc.Set( string.Empty );

                var fpMaterialName = element.get_Parameter( KeyDefs.BIMPro.FpMaterialName.GUID );

                if( fpMaterialName != null && !fpMaterialName.IsReadOnly )
                    fpMaterialName.Set( string.Empty );

                var fpStatus = element.get_Parameter( KeyDefs.BIMPro.FpStatus.GUID );

                if( fpStatus != null && !fpStatus.IsReadOnly )
                    fpStatus.Set( string.Empty );

                // Numeric parameters such as weight, lengths and rod lengths are reset to 0.0
                // instead of an empty string.
                var fpWeight = element.get_Parameter( KeyDefs.BIMPro.m_weight.GUID );

                if( fpWeight != null && !fpWeight.IsReadOnly )
                    fpWeight.Set( 0.0 );

                var fpServiceName = element.get_Parameter( KeyDefs.BIMPro.FpServiceName.GUID );

                if( fpServiceName != null && !fpServiceName.IsReadOnly )
                    fpServiceName.Set( string.Empty );

                var fpInsulationName = element.get_Parameter( KeyDefs.BIMPro.FpInsulationName.GUID );

                if( fpInsulationName != null && !fpInsulationName.IsReadOnly )
                    fpInsulationName.Set( string.Empty );

                // Display flags are integer switches, and 0 hides the element from its schedule.
                // The same pattern is used for the cut sheet, joint and hanger flags below.
                var display = element.get_Parameter( KeyDefs.BIMPro.FpDisplayBom.GUID );

                if( clearDisplay && display != null && !display.IsReadOnly )
                    display.Set( 0 );

                var fpLength = element.get_Parameter( KeyDefs.BIMPro.FpLength.GUID );

                if( fpLength != null && !fpLength.IsReadOnly )
                    fpLength.Set( 0.0 );

                var fpEndPrep1 = element.get_Parameter( KeyDefs.BIMPro.FpEndPrep1.GUID );

                if( fpEndPrep1 != null && !fpEndPrep1.IsReadOnly )
                    fpEndPrep1.Set( string.Empty );

                var fpEndPrep2 = element.get_Parameter( KeyDefs.BIMPro.FpEndPrep2.GUID );

                if( fpEndPrep2 != null && !fpEndPrep2.IsReadOnly )
                    fpEndPrep2.Set( string.Empty );

                var fpDisplayCutsheet = element.get_Parameter( KeyDefs.BIMPro.FpDisplayCutsheet.GUID );

                if( clearDisplay && fpDisplayCutsheet != null && !fpDisplayCutsheet.IsReadOnly )
                    fpDisplayCutsheet.Set( 0 );

                var fpEndPrep3 = element.get_Parameter( KeyDefs.BIMPro.FpEndPrep3.GUID );

                if( fpEndPrep3 != null && !fpEndPrep3.IsReadOnly )
                    fpEndPrep3.Set( string.Empty );

                var fpEndPrep4 = element.get_Parameter( KeyDefs.BIMPro.FpEndPrep4.GUID );

                if( fpEndPrep4 != null && !fpEndPrep4.IsReadOnly )
                    fpEndPrep4.Set( string.Empty );

                var fpJointGUID = element.get_Parameter( KeyDefs.BIMPro.FpJointGuid.GUID );

                if( fpJointGUID != null && !fpJointGUID.IsReadOnly )
                    fpJointGUID.Set( string.Empty );

                // The joint tag counts as a number, so like the item number it is cleared only
                // when clearItemNumber is true.
                if( clearItemNumber ) {
                    var fpJointTag = element.get_Parameter( KeyDefs.BIMPro.FpJointTag.GUID );

                    if( fpJointTag != null && !fpJointTag.IsReadOnly )
                        fpJointTag.Set( string.Empty );
                }

                var fpJointSize = element.get_Parameter( KeyDefs.BIMPro.FpJointSize.GUID );

                if( fpJointSize != null && !fpJointSize.IsReadOnly )
                    fpJointSize.Set( string.Empty );

                var fpJointDescription = element.get_Parameter( KeyDefs.BIMPro.FpJointDescription.GUID );

                if( fpJointDescription != null && !fpJointDescription.IsReadOnly )
                    fpJointDescription.Set( string.Empty );

                var fpJointMaterialName = element.get_Parameter( KeyDefs.BIMPro.FpJointMaterialName.GUID );

                if( fpJointMaterialName != null && !fpJointMaterialName.IsReadOnly )
                    fpJointMaterialName.Set( string.Empty );

                var fpDisplayJoint = element.get_Parameter( KeyDefs.BIMPro.FpDisplayJoint.GUID );

                if( clearDisplay && fpDisplayJoint != null && !fpDisplayJoint.IsReadOnly )
                    fpDisplayJoint.Set( 0 );

                var fpDisplayHangerBom = element.get_Parameter( KeyDefs.BIMPro.FpDisplayHangerBom.GUID );

                if( clearDisplay && fpDisplayHangerBom != null && !fpDisplayHangerBom.IsReadOnly )
                    fpDisplayHangerBom.Set( 0 );

                var fpHangerRodLength1 = element.get_Parameter( KeyDefs.BIMPro.FpHangerRodLength1.GUID );

                if( fpHangerRodLength1 != null && !fpHangerRodLength1.IsReadOnly )
                    fpHangerRodLength1.Set( 0.0 );

                var fpHangerRodLength2 = element.get_Parameter( KeyDefs.BIMPro.FpHangerRodLength2.GUID );

                if( fpHangerRodLength2 != null && !fpHangerRodLength2.IsReadOnly )
                    fpHangerRodLength2.Set( 0.0 );

                var fpHangerRodSize = element.get_Parameter( KeyDefs.BIMPro.FpHangerRodSize.GUID );

                if( fpHangerRodSize != null && !fpHangerRodSize.IsReadOnly )
                    fpHangerRodSize.Set( string.Empty );

                var randomLengthParameter =
                    element.get_Parameter( PropDefs.BIMPro.m_random_length.Guid );

                if( randomLengthParameter != null && !randomLengthParameter.IsReadOnly )
                    randomLengthParameter.Set( 0.0 );
            
                // Send Conduit bends with Spool data || What's in the model
                if( BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithPreSpoolingData)
                    || BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems))
                {
                    // Electrical parameters are cleared only when either conduit-bend feature is
                    // enabled, matching the condition under which SetElementParameters writes
                    // them.
                    ClearElectricalParameters(element);
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        internal static List<BradeLia.Controllers.FabProObject> SetElementParameters(
            FabProObjectFactory               factory,
            IEnumerable<FabProObject>         newObjects,
            IEnumerable<BIMProElement_Revit>  spoolElements,
            SpoolSheetSettings                settings,
            NumberingApproach                 nodeTagNumberingApproach,
            bool                              overrideExistingValues
        ) => SetElementParameters(
            factory,
            spoolElements,
            newObjects,
            settings.GroupBom,
            settings.SortBom,
            settings.BomSortOrder,
            settings.ShowJointTracking,
            settings.JointsOnlyShowWelds,
            settings.TreatNonBoughtOutCapsAsCuts,
            settings.TreatNonBoughtOutNipplesAsCuts,
            settings.TreatNonBoughtOutOLetsAsCuts,
            overrideExistingValues,
            settings.JointTagRule,
            nodeTagNumberingApproach
        );

        /// <summary>
        /// Applies the schedule flags to this sheet's own cut, material, joint and hanger lists, so
        /// those lists should already be filled by Read.
        /// </summary>
        public void SetElementScheduleVisiblityParameters( SpoolSheetSettings settings ) {
            SetElementScheduleVisiblityParameters(
                settings,
                FabProCuts,
                FabProMaterials,
                FabProJoints,
                FabProHangers
            );
        }

        /// <summary>
        /// Sets the BOM group and display flags that decide where each object is listed. An object
        /// is hidden only where a branch explicitly writes 0. Any branch that writes nothing leaves
        /// the earlier value in place, which is what ClearElementParameters resets.
        /// </summary>
        public static void SetElementScheduleVisiblityParameters(
            SpoolSheetSettings    settings,
            List<FabProObject_Revit>       fabProCuts,
            List<FabProObject_Revit>       fabProMaterials,
            List<FabProObject_Revit>       fabProJoints,
            List<FabProObject_Revit>       fabProHangers
        ) {
            //If Group BOM is true, then set bom group of all objects for sorting
            if( settings.GroupBom ) {
                // In the grouping pass, cuts are not filtered by ObjectType. Straight elements go
                // to "Piping" and everything else goes to "Fittings, Equipment & Accessories".
                foreach( var fabProObject in fabProCuts ) {
                    BIMProElement_Revit bimProElement = fabProObject.BimProElement;
                    Parameter bomGroup = bimProElement.Element.get_Parameter( KeyDefs.BIMPro.m_bom_group.GUID );

                    if( bomGroup == null || bomGroup.IsReadOnly )
                        continue;

                    if( bimProElement.IsStraight )
                        bomGroup.Set( "Piping" );
                    else
                        bomGroup.Set( "Fittings, Equipment & Accessories" );
                }

                // Materials are grouped by IsFabProCut instead of IsStraight, so a material
                // treated as a cut under the three TreatNonBoughtOut settings also lands in
                // "Piping".
                foreach( var fabProObject in fabProMaterials ) {
                    if( fabProObject.ObjectType != ObjectType.Material )
                        continue;

                    BIMProElement_Revit bimProElement = fabProObject.BimProElement;
                    Parameter bomGroup = bimProElement.Element.get_Parameter( KeyDefs.BIMPro.m_bom_group.GUID );

                    if( bomGroup == null || bomGroup.IsReadOnly )
                        continue;

                    if( bimProElement.IsFabProCut(
                        settings.TreatNonBoughtOutCapsAsCuts,
                        settings.TreatNonBoughtOutNipplesAsCuts,
                        settings.TreatNonBoughtOutOLetsAsCuts ) )
                        bomGroup.Set( "Piping" );
                    else
                        bomGroup.Set( "Fittings, Equipment & Accessories" );
                }
            }

            // A cut is flagged on the cut sheet when the cut list is shown, and on the BOM
            // otherwise. In both cases the flag is set to 1 only when IsFabProCut agrees and is
            // never set to 0 here.
            foreach( var fabProObject in fabProCuts ) {
                if( fabProObject.ObjectType != ObjectType.Cut )
                    continue;

                Element element = fabProObject.BimProElement.Element;

                if( settings.ShowCutList ) {
                    Parameter display = element.get_Parameter( KeyDefs.BIMPro.FpDisplayCutsheet.GUID );

                    // This continue ends the work for this object only, moving on to the next cut.
                    if( display == null || display.IsReadOnly )
                        continue;

                    if(
                        fabProObject.BimProElement.IsFabProCut(
                            settings.TreatNonBoughtOutCapsAsCuts,
                            settings.TreatNonBoughtOutNipplesAsCuts,
                            settings.TreatNonBoughtOutOLetsAsCuts ) )
                        display.Set( 1 );
                }
                else {
                    Parameter display = element.get_Parameter( KeyDefs.BIMPro.FpDisplayBom.GUID );

                    if( display == null || display.IsReadOnly )
                        continue;

                    if(
                        fabProObject.BimProElement.IsFabProCut(
                            settings.TreatNonBoughtOutCapsAsCuts,
                            settings.TreatNonBoughtOutNipplesAsCuts,
                            settings.TreatNonBoughtOutOLetsAsCuts ) )
                        display.Set( 1 );
                }
            }

            // A material counted as a cut is hidden from the BOM (0) only when the cut list is
            // shown, since it then appears there instead. For example, with ShowCutList false,
            // even cut-like materials get 1.
            foreach( var fabProObject in fabProMaterials ) {
                if( fabProObject.ObjectType != ObjectType.Material )
                    continue;

                Parameter display = fabProObject.BimProElement.Element.get_Parameter(
                    KeyDefs.BIMPro.FpDisplayBom.GUID );

                if( display == null || display.IsReadOnly )
                    continue;

                if(
                    fabProObject.BimProElement.IsFabProCut(
                        settings.TreatNonBoughtOutCapsAsCuts,
                        settings.TreatNonBoughtOutNipplesAsCuts,
                        settings.TreatNonBoughtOutOLetsAsCuts )
                    && settings.ShowCutList )
                    display.Set( 0 );
                else display.Set( 1 );
            }

            // Joint flags are written on the joint's data element, not on the graphical element.
            // Any exception is logged per joint so the loop continues with the rest.
            foreach( FabProObject_Revit fabProObject in fabProJoints ) {
                if( fabProObject.ObjectType != ObjectType.Joint )
                    continue;

                try {
                    // A joint without a data element cannot carry the flag, so its element ids are
                    // logged and the joint is skipped.
                    if( fabProObject.JointDataElement == null ) {
                        Log.Instance.Info(
                            "Failed to add Joint: "
                            + fabProObject.BimProElement.Element.Id + ","
                            + fabProObject.JointPrimaryElement.Element.Id + ","
                            + fabProObject.JointSecondaryElement.Element.Id
                        );

                        continue;
                    }

                    // Non-weld joints are hidden only when joint tracking is on and only welds are
                    // shown. In every other case the joint is shown. For example, with
                    // ShowJointTracking false, a bolted joint still gets 1.
                    if( !fabProObject.IsFabProWeld
                        && settings.JointsOnlyShowWelds
                        && settings.ShowJointTracking ) {
                        Parameter display = fabProObject.JointDataElement.Element.get_Parameter(
                            KeyDefs.BIMPro.FpDisplayJoint.GUID );

                        if( display == null || display.IsReadOnly )
                            continue;

                        display.Set( 0 );
                    }
                    else {
                        Parameter display = fabProObject.JointDataElement.Element.get_Parameter(
                            KeyDefs.BIMPro.FpDisplayJoint.GUID );

                        if( display == null || display.IsReadOnly )
                            continue;

                        display.Set( 1 );
                    }
                }
                catch (Exception e) {
                    Log.Instance.Error( e );
                }
            }

            // Every hanger whose parameter is present and writable is shown on the hanger BOM.
            // Nothing in this method hides a hanger.
            foreach( var fabProObject in fabProHangers ) {
                if( fabProObject.ObjectType != ObjectType.Hanger )
                    continue;

                Parameter display = fabProObject.BimProElement.Element.get_Parameter(
                    KeyDefs.BIMPro.FpDisplayHangerBom.GUID );

                if( display == null || display.IsReadOnly )
                    continue;

                display.Set( 1 );
            }
        }

        /// <summary>
        /// Main pipeline for writing spool data onto elements. It marks spool status, builds or
        /// reuses FabPro objects through the factory, calculates data per object type, and writes
        /// material, cut, hanger and joint parameters. It then numbers the objects and returns the
        /// full object list it built.
        /// </summary>
        internal static List<BradeLia.Controllers.FabProObject> SetElementParameters(
            FabProObjectFactory                 factory,
            IEnumerable<ITraversable_Revit>     elements,
            IEnumerable<BradeLia.Controllers.FabProObject>           newObjects,
            bool                                concatMaterials,
            bool                                sortMaterials,
            BomSortingOptions                   bomSortOrder,
            bool                                showJointTracking,
            bool                                jointsOnlyShowWelds,
            bool                                treatNonBoughtOutCapsAsCuts,
            bool                                treatNonBoughtOutNipplesAsCuts,
            bool                                treatNonBoughtOutOLetsAsCuts,
            bool                                overrideExistingValues,
            SpoolSheetTagRule                   jointTagRule,
            NumberingApproach                   numberingApproach
        ) {
            // Status depends only on assembly membership. An element in any assembly becomes
            // "Spooled" and all others become "Not Spooled".
            foreach( ITraversable_Revit traversableElement in elements ) {
                Element element = traversableElement.Element;
                Parameter psStatusParam = element.get_Parameter( KeyDefs.BIMPro.FpStatus.GUID );

                if( element.AssemblyInstanceId != ElementId.InvalidElementId ) {
                    if( psStatusParam != null && !psStatusParam.IsReadOnly )
                        psStatusParam.Set( "Spooled" );
                }
                else {
                    if( psStatusParam != null && !psStatusParam.IsReadOnly )
                        psStatusParam.Set( "Not Spooled" );
                }
            }

            // This single list is passed by ref through every Set*Parameters call below, so each
            // call sees what the earlier ones added.
            List<ElementId> trussMarks = new List<ElementId>();
            // Only inputs that are BIMProElement are handed to the factory. Other traversables
            // still received a status above but produce no object.
            List<FabProObject> objects = factory.ReadOrCreateFabProObjects<FabProObject_Revit>(
                elements.OfType<Elements.BIMProElement>().ToList() );

            // The objects are split into four lists by ObjectType. ObjectType.None objects belong
            // to none of them but stay in the returned list.
            List<FabProObject_Revit> mainMaterials =
                objects.Where( p => p.ObjectType == ObjectType.Material ).OfType<FabProObject_Revit>().ToList();

            List<FabProObject_Revit> pipeCuts =
                objects.Where( p => p.ObjectType == ObjectType.Cut ).OfType<FabProObject_Revit>().ToList();

            List<FabProObject_Revit> hangers =
                objects.Where( p => p.ObjectType == ObjectType.Hanger ).OfType<FabProObject_Revit>().ToList();

            List<FabProObject_Revit> joints =
                objects.Where( p => p.ObjectType == ObjectType.Joint ).OfType<FabProObject_Revit>().ToList();

            // This value is false for every Calculate call below.
            bool useRevitGuid = false;
            
            // Data is calculated before any parameters are written, since the Set*Parameters calls
            // that follow work on these objects. Only cut calculation uses the pool and the
            // interpreted end-prep setting.
            foreach( var fabProObject in objects ) {
                switch( fabProObject.ObjectType ) {
                    case ObjectType.Cut:
                        FabProUploadableExtensions.CalculateCutFabProObjectData(fabProObject, factory.ElementPool, factory.Settings.UseInterpretedEndPreps, useRevitGuid);
                        break;
                    case ObjectType.Hanger:
                        FabProUploadableExtensions.CalculateHangerFabProObjectData( fabProObject, useRevitGuid );
                        break;
                    case ObjectType.Joint:
                        FabProUploadableExtensions.CalculateJointFabProObjectData( fabProObject, useRevitGuid );
                        break;
                    case ObjectType.Material:
                        FabProUploadableExtensions.CalculateMaterialFabProObjectData( fabProObject, useRevitGuid );
                        break;
                    case ObjectType.None:
                        break;
                }
            }

            // Materials, cuts and hangers are written in this order, sharing trussMarks.
            SetMaterialParameters( mainMaterials, overrideExistingValues, ref trussMarks );
            SetCutParameters( pipeCuts, overrideExistingValues, ref trussMarks );
            SetHangerParameters( hangers, overrideExistingValues, ref trussMarks );
            
            // Send conduit bends with spool data || What's in the model
            if( BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithPreSpoolingData)
                || BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems))
            {
                // Electrical parameters go on the raw elements of every input, not only those that
                // became objects, under the same feature check as the clearing code.
                SetElectricalParameters(elements.Select(x => x.Element).ToList());
            }

            // The list is reordered so welds come first and non-welds after, each group keeping
            // its relative order. For example, [W1, N1, W2, N2] becomes [W1, W2, N1, N2]. Except
            // also drops duplicate entries.
            if( showJointTracking && jointsOnlyShowWelds ) {
                List<FabProObject_Revit> jointsToExcludeFromTags = joints.Where( p => !p.IsFabProWeld ).ToList();

                joints = joints.Except( jointsToExcludeFromTags ).ToList().Concat( jointsToExcludeFromTags ).ToList();
            }

            // Joint data elements are resolved before joint parameters are written, because the
            // parameters and the visibility flags are written to those data elements.
            FabProObjectExtensions_Revit.SetJointDataElements( joints, elements );
            SetJointParameters( joints, overrideExistingValues, ref trussMarks );

            // DoNotSet still calls SetItemNumbers, with both flags false, because the SetAllAlways
            // comparison cannot hold inside this case. Every other approach goes to node tag
            // numbering.
            switch( numberingApproach ) {
                case NumberingApproach.DoNotSet:
                    SetItemNumbers( factory, objects, numberingApproach == NumberingApproach.SetAllAlways, false);
                    break;
                default:
                    // With SetAllAlways, every object is renumbered. Otherwise the first argument
                    // excludes newObjects, which are passed separately as the second argument.
                    SetNodeTagNumbers(
                        numberingApproach == NumberingApproach.SetAllAlways
                            ? (IEnumerable<BradeLia.Controllers.FabProObject>)objects
                            : objects.Except( newObjects ),
                        newObjects,
                        concatMaterials,
                        sortMaterials,
                        bomSortOrder,
                        treatNonBoughtOutCapsAsCuts,
                        treatNonBoughtOutNipplesAsCuts,
                        treatNonBoughtOutOLetsAsCuts,
                        overrideExistingValues,
                        jointTagRule,
                        numberingApproach );

                    break;
            }

            return objects;
        }

        // ReSharper disable once InconsistentNaming
        internal static void SetElementParameters(
            IEnumerable<Element> elements,
            bool overrideExistingValues
        ) {
            List<ElementId> trussMarks = new List<ElementId>();
            Creation.FabProObjectSettings fabProSettings = new Creation.FabProObjectSettings();
            Document doc = elements.FirstOrDefault()?.Document;

            SetStatusParameter( elements );

            // Each element's type is computed once here, so each type is handled in a single
            // switch case.
            IEnumerable<IGrouping<ObjectType, Element>> groupedByType =
                elements.GroupBy( e => FabProObjectUtilities.GetObjectType( e, fabProSettings ) );

            // The factory and settings are built lazily and at most once. The hanger and joint
            // groups share them, and cut-only or material-only input never creates them.
            FabProObjectFactory fabProObjectFactory = null;
            SpoolSheetSettings spoolSheetSettings = null;

            foreach( IGrouping<ObjectType, Element> elementGroup in groupedByType ) {
                List<Element> graphicalElements = elementGroup.ToList();

                switch( elementGroup.Key ) {
                    case ObjectType.Cut:
                        // Cuts and materials are written directly from the elements, without
                        // FabPro objects or numbering.
                        SetCutParameters( graphicalElements, overrideExistingValues, ref trussMarks );

                        break;
                    case ObjectType.Material:
                        SetMaterialParameters( graphicalElements, overrideExistingValues, ref trussMarks );

                        break;
                    case ObjectType.Hanger:
                    // Hangers and joints go through the full pipeline, because joints need data
                    // elements and hangers need calculated data. That pipeline runs once for each
                    // of these two groups.
                    case ObjectType.Joint:
                        fabProObjectFactory = fabProObjectFactory
                            ?? new FabProObjectFactory(doc, new Creation.FabProObjectSettings());

                        spoolSheetSettings = spoolSheetSettings
                            ?? SpoolSheetSettingsCache.Instance(doc);

                        var bimProElements = GetBIMProElements(
                            graphicalElements,
                            fabProObjectFactory );

                        // These groups always pass an empty newObjects list and DoNotSet, and
                        // always pass true for overriding, whatever overrideExistingValues holds.
                        SetElementParameters(
                            fabProObjectFactory,
                            new List<FabProObject>(),
                            bimProElements,
                            spoolSheetSettings,
                            NumberingApproach.DoNotSet,
                            true );

                        break;
                    case ObjectType.None:
                        break;
                }
            }
        }

        /// <summary>
        /// Marks each element "Spooled" when it belongs to an assembly and "Not Spooled" otherwise,
        /// skipping missing or read-only parameters. This is the same rule the core overload
        /// applies inline.
        /// </summary>
        private static void SetStatusParameter(
            IEnumerable<Element> elements
        ) {
            foreach( Element element in elements ) {
                Parameter psStatusParam = element.get_Parameter( KeyDefs.BIMPro.FpStatus.GUID );

                if( element.AssemblyInstanceId != ElementId.InvalidElementId ) {
                    if( psStatusParam != null && !psStatusParam.IsReadOnly )
                        psStatusParam.Set( "Spooled" );
                }
                else {
                    if( psStatusParam != null && !psStatusParam.IsReadOnly )
                        psStatusParam.Set( "Not Spooled" );
                }
            }
        }

        /// <summary>
        /// Maps elements to their pool entries. Entries that are null or not BIMProElement_Revit
        /// are dropped by OfType, so the result can be shorter than the input.
        /// </summary>
        private static List<BIMProElement_Revit> GetBIMProElements(
            IEnumerable<Element> elements,
            FabProObjectFactory factory
        ) {
            return elements
                .Select( element => factory.ElementPool[ element ] )
                .OfType<BIMProElement_Revit>()
                .ToList();
        }
    }
}
