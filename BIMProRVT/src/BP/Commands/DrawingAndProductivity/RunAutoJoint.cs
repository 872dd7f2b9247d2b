/*
 * Splits long straight runs of pipe, duct or conduit into shorter pieces and rejoins the pieces
 * with joint or coupling fittings inside one Revit command. runAutoJoint() takes the selection or,
 * when nothing is selected, the active view's elements, drops any named in fabrication
 * optimize-connection warnings, and getValidElts sorts the rest into fabrication straights and
 * MEPCurve straights. A dialog then supplies the length rules and allowed services. One
 * transaction runs the per-straight pipeline: read routing data, record and break connections, cut
 * at positions from calculateCutPositions, trim, insert fittings, reconnect. The lazily built
 * ElementPool is shared by every routing-data read and connected-part lookup, and the static
 * _newVersion flag selects between two cut and insert paths for family straights and decides
 * whether getValidElts validates the document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.DrawingAndProductivity;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.DrawingAndProductivity.UI;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Creation;
using BradeLia.Revit;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.ElementDistillation;
using Pipe = Autodesk.Revit.DB.Plumbing.Pipe;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Documents;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using ObroLix.HELPERS.FabParts;
using Microsoft.Win32;
using BradeLia.Logging;
using BradeLia.UI.Extensions;

namespace BP.Commands.DrawingAndProductivity
{
    /// <summary>
    /// Manual transaction mode lets runAutoJoint() open its own Transaction and commit or roll back
    /// all edits together.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunAutoJoint : IBIMProCommand
    {
        /// <summary>
        /// Backing field for ElementPool; it stays null until the property is first read while Doc
        /// is set.
        /// </summary>
        private BIMProElementPool _elementPool;

        /// <summary>
        /// Used as the ribbon button's tooltip through the Button property.
        /// </summary>
        internal static string ToolTipDes = "The Auto Joint command allows you to optimize the" +
                                            " lengths of selected runs of Pipe, Conduit, or Duct by " +
                                            "dividing them into specified maximum and minimum lengths." +
                                            " This command automatically inserts the appropriate Welds " +
                                            "or Couplings to make the connections. It works seamlessly with " +
                                            "both Revit Fabrication ITMs and native Revit system families " +
                                            "for Pipe, Duct, and Conduits.\n\n" +
                                            "How to Use:\n" +
                                            "1.   Select the runs of Pipe, Conduit, or Duct you want to optimize.\n" +
                                            "2.   Define the maximum and minimum lengths that the runs should be divided into.\n" +
                                            "3.   The tool will automatically divide the runs and insert the necessary Welds or Couplings to make the connections.";

        /// <summary>
        /// All three requirement flags return false for this command.
        /// </summary>
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// Builds a new stacked-button description on every read, with light and dark icon pairs
        /// and this class's Name as the button id.
        /// </summary>
        internal override BradeLiaButton Button { 
            get
            {
                return new BradeLiaStackedButton
                {
                    ButtonName = "Auto\nJoint",
                    ButtonID = Name,
                    GroupName = "Productivity Tools",
                    Order = 4,
                    SmallIcon = EmbeddedResource.AutoJoint_16.IntPtr,
                    LargeIcon = EmbeddedResource.AutoJoint_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.AutoJoint_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.AutoJoint_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
                };
            }
        }

        /// <summary>
        /// When false, getValidElts excludes five more categories and checks the document's
        /// fabrication configuration and storage schemas, and autoJointFamilies uses
        /// CutStraights_OLD and insertAndAlignElements_OLD. When true, those checks are skipped and
        /// the newer helpers are used. Fabrication parts go through CutStraights and
        /// insertAndAlignElements either way.
        /// </summary>
        private static bool _newVersion = false;

        /// <summary>
        /// Created once per command instance from Doc with a null element list, then reused by
        /// every ReadByTraverseExisting and GetConnectedParts call in the run; returns null while
        /// Doc is null.
        /// </summary>
        internal BIMProElementPool ElementPool
        {
            get
            {
                if (_elementPool == null && Doc != null)
                {
                    _elementPool = new BIMProElementPool(Doc, (List<Element>)null);
                }
                return _elementPool;
            }
        }

        /// <summary>
        /// Entry point called by the command base; all work is delegated to runAutoJoint().
        /// </summary>
        protected private override Result RunMethod()
        {
            return runAutoJoint();
        }

        /// <summary>
        /// Every early exit returns Succeeded and leaves the model unchanged: an empty input, a
        /// cancelled dialog, missing settings or no eligible straights. Result.Failed is returned
        /// only from the catch around the transaction.
        /// </summary>
        private Result runAutoJoint()
        {
            // An explicit selection takes precedence; the view-wide fallback below runs only when
            // nothing is selected.
            List<Element> tempElements = new List<Element>();
            foreach (var elementId in ActiveUIDoc.Selection.GetElementIds())
            {
                tempElements.Add(ActiveUIDoc.Document.GetElement(elementId));
            }

            if (tempElements.Count == 0)
            {
                // Collects every element visible in the active view, not just MEP curves;
                // getValidElts filters them later.
                tempElements = new FilteredElementCollector(ActiveUIDoc.Document, ActiveUIDoc.ActiveView.Id).ToElements().ToList();
            }

            // Ids named in FabricationPartOptimizeInvalidConnection warnings are gathered so those
            // elements are excluded before any cutting.
            HashSet<ElementId> _unsupportedFailureElts = new HashSet<ElementId>();
            var warnings = ActiveUIDoc.Document.GetWarnings();
            foreach (FailureMessage warning in warnings)
            {
                if (warning.GetFailureDefinitionId() == BuiltInFailures.MEPFabricationFailures.FabricationPartOptimizeInvalidConnection)
                {
                    foreach (ElementId eltId in warning.GetFailingElements())
                    {
                        if (_unsupportedFailureElts.Contains(eltId)) continue;
                        
                        _unsupportedFailureElts.Add(eltId);
                    }
                }
            }

            // Example: if the candidates are elements 10, 11 and 12 and a warning lists 11, only
            // 10 and 12 continue.
            tempElements = tempElements.Where(p => !_unsupportedFailureElts.Contains(p.Id)).ToList();

            // This one check covers an empty view as well as a list emptied by the filter above.
            if (tempElements.Count == 0)
            {
                TaskDialog.Show("Error", @"No Elements available - select elements or navigate to a view with valid elements and try again.");
                return Result.Succeeded;
            }

            List<FabricationPart> fabParts;
            List<MEPCurve> genericStraights;

            // tempElements is non-empty here, which getValidElts needs because it reads the
            // document from the first element.
            getValidElts(tempElements, out fabParts, out genericStraights);

            // Both lists are null only when the document fails the checks in getValidElts, which
            // has already shown its own dialog, so this exits quietly. Empty lists mean nothing
            // passed the eligibility filters.
            if (fabParts == null || genericStraights == null || (fabParts.Count == 0 && genericStraights.Count == 0)) 
            {
                Log.Instance.Info($"RunAutoJoint end");
                return Result.Succeeded;
            }

            // If there were valid eligible fabparts and generic families present
            // above, continue processing them together

            var serviceNameElementLists = ElementUtils.GetServiceMappings(fabParts.Cast<Element>().Concat(genericStraights));

            // The dialog is given the service names found among the eligible straights; the same
            // name-to-ids mapping later limits cutting to the services the user allowed.
            var ui = new RunAutoJointDlg(serviceNameElementLists.Keys.ToList());

            ui.ShowDialog();

            // DialogResult is nullable; a cancel gives false and a window closed without a result
            // gives null, and either ends the command with no changes.
            if (!ui.DialogResult.GetValueOrDefault())
            {
                return Result.Succeeded;
            }

            // Handles a dialog that closed with true but produced no settings; the command ends
            // without edits.
            if (ui.Settings == null)
            {
                TaskDialog.Show("Error", "Settings invalid - please try again.");
                return Result.Succeeded; // This should never be null
            }

            // rules holds the max and min lengths in feet, the allowed service names and the
            // coupling flag; it is logged before any edit so a run can be traced.
            var rules = ui.Settings;
            Log.Instance.Info($"Settings: {rules.Serialize()}");
            Log.Instance.Info($"View: {ActiveUIDoc.ActiveView.Id}");
            Log.Instance.Info($"Fab ElementIds: {string.Join(",", fabParts)}");
            Log.Instance.Info($"Gen ElementIds: {string.Join(",", genericStraights)}");

            // Every cut, insertion and reconnection for all straights happens inside this single
            // transaction. Per-straight failures are caught and logged inside the helpers and undo
            // nothing, so only an exception raised outside those loops reaches the catch below and
            // discards the whole run.
            using (Transaction transaction = new Transaction(ActiveUIDoc.Document, "Auto Joint"))
            {
                transaction.Start();

                try
                {
                    runAutoJoint(ActiveUIDoc, rules, fabParts, genericStraights, serviceNameElementLists);

                    transaction.Commit();
                }
                catch (Exception exception)
                {
                    // Rolling back discards every straight already cut in this run, leaving the
                    // model as it was before the command.
                    transaction.RollBack();
                    Log.Instance.Error(exception);
                    return Result.Failed;
                }
            }

            return Result.Succeeded;
        }


        /// <summary>
        /// Expects a non-empty list, since the document comes from its first element. Returns null
        /// for both lists when the document check fails. Otherwise both lists hold only elements
        /// that are unpinned, outside any assembly or group, and not in an excluded category.
        /// </summary>
        private static void getValidElts(List<Element> elements, out List<FabricationPart> fabStraights,
            out List<MEPCurve> genericStraights)
        {
            Document doc = elements.First().Document;
            bool isValidRbsDocument = false;
            bool isValidFabDocument = false;

            // Integer category ids excluded from both lists; each element's category id is
            // compared against this set.
            HashSet<int> _disallowedCategoryIds = new HashSet<int>
            {
                -2008123,
                -2008122,
                -2008198,
                -2008221,
                -2008015,
                -2008043,
            };

            // The extra exclusions and the document validation below run only on the path where
            // _newVersion is false.
            if (!_newVersion)
            {
                _disallowedCategoryIds.Add(-2008130);
                _disallowedCategoryIds.Add(-2008132);
                _disallowedCategoryIds.Add(-2008000);
                _disallowedCategoryIds.Add(-2008193);
                _disallowedCategoryIds.Add(-2008212);

                // Validate the fabrication configuration of the document
                FabricationConfiguration fabricationConfiguration =
                    FabricationConfiguration.GetFabricationConfiguration(doc);
                // The configuration counts as valid only if it exists, reports a valid
                // configuration and uses at least one service.
                if (fabricationConfiguration != null &&
                    fabricationConfiguration.HasValidConfiguration() &&
                    fabricationConfiguration.GetAllUsedServices().Count > 0)
                {
                    isValidRbsDocument = true;
                }

                // Check for known data schemas
                foreach (Schema schema in Schema.ListSchemas()
                )
                {
                    // If any one of these schema names is among the schemas Revit lists, the
                    // document is accepted on this path; the names are compared ignoring case.
                    if (schema.SchemaName.Equals("AddBdCopywrite", StringComparison.InvariantCultureIgnoreCase)
                        || schema.SchemaName.Equals("SysQueSpoolDefs", StringComparison.InvariantCultureIgnoreCase)
                        || schema.SchemaName.Equals("SysQueSpools", StringComparison.InvariantCultureIgnoreCase)
                        || schema.SchemaName.Equals("SysQueProjLocation", StringComparison.InvariantCultureIgnoreCase)
                        || schema.SchemaName.Equals("SysQuePoints", StringComparison.InvariantCultureIgnoreCase))
                    {
                        isValidFabDocument = true;
                        break; // If a known schema is found, end the search
                    }
                }

                // If we found neither a valid fabrication configuration nor a known data schema, complain accordingly
                if (!isValidRbsDocument && !isValidFabDocument)
                {
                    // With both outputs null, the caller returns Succeeded without opening the
                    // settings dialog.
                    TaskDialog.Show("Invalid Elements", "The model does not contain valid elements.");
                    fabStraights = null;
                    genericStraights = null;
                    return;
                }
            }
            

            // A fabrication part also has to pass IsAStraight, so fittings in the input are never
            // cut.
            fabStraights = elements.Where(elt => 
                elt is FabricationPart &&
                !((Element)elt).Pinned &&
                ((Element)elt).AssemblyInstanceId == ElementId.InvalidElementId &&
                ((Element)elt).GroupId == ElementId.InvalidElementId && 
                ((FabricationPart)elt).IsAStraight() &&
                !_disallowedCategoryIds.Contains(((Element)elt).Category.Id.GetValue_Integer())
                )
                .Cast<FabricationPart>()
                .ToList();

            // MEPCurves get the same pin, assembly, group and category filters but no straight
            // test, so any MEPCurve that passes those checks is kept.
            genericStraights = elements.Where(elt => 
                    elt is MEPCurve &&
                    !((Element)elt).Pinned &&
                    ((Element)elt).AssemblyInstanceId == ElementId.InvalidElementId &&
                    ((Element)elt).GroupId == ElementId.InvalidElementId &&
                    !_disallowedCategoryIds.Contains(((Element)elt).Category.Id.GetValue_Integer())
                )
                .Cast<MEPCurve>()
                .ToList();



            // Get all family mep curves instead
            if (elements.Count == 0 && genericStraights.Count == 0 & isValidFabDocument && fabStraights.Count == 0 & isValidRbsDocument)
            {
                genericStraights = new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .OfClass(typeof(MEPCurve))
                    .Cast<MEPCurve>().ToList();

                fabStraights = new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .OfClass(typeof(FabricationPart))
                    .OfCategory(BuiltInCategory.OST_FabricationPipework)
                    .Cast<FabricationPart>()
                    .Where(p => p.IsAStraight())
                    .ToList();
            }
        }

        /// <summary>
        /// Narrows both lists to elements in allowed services whose Length parameter exceeds the
        /// max length, then processes family straights before fabrication straights.
        /// </summary>
        private void runAutoJoint(UIDocument uiDoc, AutoJointRules rules, List<FabricationPart> fabStraights, List<MEPCurve> genericStraights, Dictionary<string, List<ElementId>> serviceNameElementLists)
        {
            // Combine allowed services into an ElementId list for quick lookup
            List<ElementId> _allowedElementIds = serviceNameElementLists.Where(p => rules.AllowedServiceNames.Contains(p.Key)).SelectMany(p => p.Value).ToList();
            
            if (genericStraights.Count > 0)
            {
                // A missing Length parameter yields null, and null compared with > is false, so
                // such curves are dropped. Example: with a max of 20 ft, a 20 ft curve is dropped
                // and a 20.5 ft curve is kept.
                genericStraights = genericStraights.Where(mepCurve => mepCurve.LookupParameter("Length")?.AsDouble() > rules.MaxLengthInFeet && _allowedElementIds.Contains(mepCurve.Id)).ToList();

                if (genericStraights.Count > 0)
                    autoJointFamilies(rules, genericStraights);
            }

            if (fabStraights.Count > 0)
            {
                // Uses the same length and service test as the family straights, so a fabrication
                // straight exactly at max length is left uncut.
                fabStraights = fabStraights.Where(part => part.LookupParameter("Length")?.AsDouble() > rules.MaxLengthInFeet && _allowedElementIds.Contains(part.Id)).ToList();

                if (fabStraights.Count > 0)
                    autoJointFabParts(rules, fabStraights);
            }
        }
        /// <summary>
        /// Handles each family straight on its own. A failure on one is logged and the loop moves
        /// on, while the edits already made for that straight stay in the open transaction.
        /// </summary>
        private void autoJointFamilies(AutoJointRules rules, List<MEPCurve> familyStraights)
        {
            Document doc = familyStraights.First().Document;

            // Maps each host element's integer id to the insulation and lining models read from
            // it, so each cut run can receive its coverings again afterwards.
            Dictionary<int, List<InsulationLiningBaseModel>> insulationMapping = new Dictionary<int, List<InsulationLiningBaseModel>>();

            // Scans the whole document once, before any straight is cut, so the models describe
            // the coverings as they were on the uncut straights.
            foreach (InsulationLiningBase insulation in new FilteredElementCollector(doc).OfClass(typeof(InsulationLiningBase)).Cast<InsulationLiningBase>())
            {
                InsulationLiningBaseModel model = new InsulationLiningBaseModel(insulation);

                // Several coverings can share one host, so models are appended to an existing list
                // rather than replacing it.
                if (insulationMapping.ContainsKey(insulation.HostElementId.GetValue_Integer()))
                {
                    insulationMapping[insulation.HostElementId.GetValue_Integer()].Add(model);
                }
                else
                {
                    insulationMapping.Add(insulation.HostElementId.GetValue_Integer(), new List<InsulationLiningBaseModel> { model });
                }
            }

            foreach (MEPCurve family in familyStraights)
            {
                try
                {
                    // A straight with no covering keeps this empty list, so
                    // AppendInsulationOrLining has nothing to add for it.
                    List<InsulationLiningBaseModel> insulations = new List<InsulationLiningBaseModel>();

                    if (insulationMapping.ContainsKey(((Element)family).Id.GetValue_Integer()))
                    {
                        insulations = insulationMapping[((Element)family).Id.GetValue_Integer()];
                    }

                    // Regenerates before reading so connector and geometry data reflect the
                    // previous straight's edits.
                    doc.Regenerate();

                    // Connector sizes are read while the straight is still whole and are handed to
                    // the insert step later.
                    ConnectorSizeData connectorSizeData = ConnectorSizeData.Read(family);

                    FamilyRoutingData familyData = new FamilyRoutingData();

                    // Reads routing data by traversing from this straight through the shared
                    // ElementPool, passing the coupling flag. SetCutThickness then sets
                    // CutThickness, which calculateCutPositions and ReconnectStraightEnds both
                    // use.
                    familyData.ReadByTraverseExisting(rules.InsertCouplings, family, ElementPool);

                    familyData.SetCutThickness(rules.InsertCouplings);

                    // Get list of connected after we've read the family properties
                    Dictionary<ElementId, double> _connectedParts = ModelCreationUtils.GetConnectedParts(family, ElementPool);
                    // The connected parts must be captured, as on the line above, before this
                    // call; once it runs, the straight has no connections left to report.
                    ElementUtils.BreakConnections(family);

                    doc.Regenerate();

                    // Cut points lie on the line between the straight's end connectors;
                    // calculateCutPositions explains how they are spaced.
                    List<XYZ> cutLengths = calculateCutLengths(rules, familyData, family);

                    var cutParts = _newVersion
                                   ? ModelCreationUtils.CutStraights(familyData, family, cutLengths)
                                   : ModelCreationUtils.CutStraights_OLD(familyData, family, cutLengths);

                    // The pieces are passed as plain Elements, so the same trim helper serves
                    // family and fabrication straights.
                    ModelCreationUtils.TrimCutStraights(familyData, cutParts.Cast<Element>().ToList());

                    // The cast expects a straight location line. A curved location throws here,
                    // and the catch below logs it and skips this straight. Fittings are placed
                    // along the reverse of the line's direction.
                    XYZ placementDirection = ((Line)((LocationCurve)family.Location).Curve).Direction.Negate();
                    // Returns the aligned elements. The three calls below connect them to each
                    // other, restore coverings and reconnect the outer ends to the original
                    // neighbours, in that order.
                    var alignedParts = _newVersion 
                        ? insertAndAlignElements(rules, familyData, connectorSizeData, cutParts, placementDirection)
                        : insertAndAlignElements_OLD(rules, familyData, connectorSizeData, cutParts, placementDirection);

                    // Attempt to connect any existing elements before reconnecting the original connections
                    ModelCreationUtils.ConnectAlignedFamilyParts(alignedParts);
                    // Reapplies the coverings recorded for the original straight to the aligned
                    // elements.
                    ModelCreationUtils.AppendInsulationOrLining(alignedParts, insulations);
                    // Uses the neighbours recorded before BreakConnections and the cut thickness
                    // to join the outer ends back to the rest of the run.
                    ModelCreationUtils.ReconnectStraightEnds(alignedParts, _connectedParts, familyData.CutThickness);
                }
                catch (Exception exception)
                {
                    Log.Instance.Error(exception);
                }
            }
        }
        /// <summary>
        /// Groups straights by service, so routing data, including the joint and coupling buttons,
        /// is read once per service from its first part and reused for every straight in that
        /// group.
        /// </summary>
        private void autoJointFabParts(AutoJointRules rules, List<FabricationPart> fabPartStraights)
        {
            Document doc = fabPartStraights.First().Document;

            // Gives each group its service; services without palette buttons are skipped and
            // reported together at the end.
            FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(doc);

            // all selected straights grouped by service
            var serviceFabPartTemp =
                from part in fabPartStraights
                group part by part.ServiceId;

            List<string> missingButtonServiceNames = new List<string>();

            foreach (var group in serviceFabPartTemp)
            {
                // Example: if group key 7 matches no service, service is null, the row count
                // defaults to 0, and the key's text "7" is recorded as the service name.
                FabricationService service = fabricationConfiguration.GetService(group.Key);

                // Get the number of Parts (Row Count) for the service
                int serviceRowCount = service?.PaletteCount ?? 0;

                // Check for invalid/missing properties on the service button
                if (service == null || serviceRowCount == 0)
                {
                    string serviceName = service?.Name ?? group.Key.ToString();
                    Log.Instance.Error($"Service Has No Buttons: {serviceName}");
                    missingButtonServiceNames.Add(serviceName);
                    continue;
                }

                // Built once per service, so all parts in the group share the same buttons and cut
                // thickness.
                FabricationRoutingData fabData = new FabricationRoutingData();

                fabData.ReadByTraverseExisting(rules.InsertCouplings, group.First(), ElementPool);

                // When the traversal finds no joint button, or couplings are wanted but no
                // coupling button was found, the buttons are read again through the
                // optimize-lengths route.
                if (fabData.JointButton == null || (rules.InsertCouplings && fabData.CouplingButton == null))
                {
                    fabData.ReadByOptimizeLengths(rules.InsertCouplings, group.First(), ElementPool);
                }

                fabData.SetCutThickness(rules.InsertCouplings);

                // Each part is cut and rejoined on its own; an exception is logged and the loop
                // continues without undoing earlier parts.
                foreach (FabricationPart fabPart in group)
                {
                    try
                    {
                        ConnectorSizeData connectorSizeData = ConnectorSizeData.Read(fabPart);
                        // Regenerates so connected parts are gathered from current geometry after
                        // the previous part's edits.
                        doc.Regenerate();

                        // Get list of connected after we've read the fabpart properties
                        Dictionary<ElementId, double> _connectedParts = ModelCreationUtils.GetConnectedParts(fabPart, ElementPool);

                        // The connected parts captured above are what ReconnectStraightEnds later
                        // restores.
                        ElementUtils.BreakConnections(fabPart);

                        List<XYZ> cutLengths = calculateCutLengths(rules, fabData, fabPart);

                        // Fabrication parts use CutStraights whatever _newVersion holds.
                        var cutStraights = ModelCreationUtils.CutStraights(fabData, fabPart, cutLengths);

                        ModelCreationUtils.TrimCutStraights(fabData, cutStraights.Cast<Element>().ToList());

                        // Regenerates after trimming so the insert step reads the trimmed
                        // geometry.
                        doc.Regenerate();

                        var alignedParts = insertAndAlignElements(rules, fabData, connectorSizeData, cutStraights);

                        doc.Regenerate();

                        // Attempt to connect any existing elements before reconnecting the original connections
                        ModelCreationUtils.ConnectAlignedFabParts(alignedParts);

                        // Regenerates after the aligned parts are connected, so the reconnect step
                        // sees their new connections.
                        doc.Regenerate();

                        // The aligned list holds FabricationParts, but ReconnectStraightEnds takes
                        // Elements, so it is cast.
                        ModelCreationUtils.ReconnectStraightEnds(alignedParts.Cast<Element>().ToList(), _connectedParts,
                            fabData.CutThickness);
                    }
                    catch (Exception exception)
                    {
                        Log.Instance.Error(exception);
                    }
                }
            }

            // Shown once after all groups, listing each service that had no buttons.
            if (missingButtonServiceNames.Count > 0)
            {
                TaskDialog.Show("Error", "Auto-Joint could not be completed due to missing Fabrication Buttons on the following services: " + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, missingButtonServiceNames));
            }
        }

        /// <summary>
        /// Passes the rule's max and min lengths to calculateCutPositions.
        /// </summary>
        private static List<XYZ> calculateCutLengths(AutoJointRules rules, ElementRoutingData elementData,
            Element straightToCut)
        {
            return calculateCutPositions(rules.MaxLengthInFeet, rules.MinLengthInFeet, elementData, straightToCut);
        }

        /// <summary>
        /// Returns cut points measured from the first sorted connector. Full max-length pieces are
        /// cut while more than twice the max remains. The tail is then cut once more at max length,
        /// or cut so that the last piece is the min length. Pieces after the first are spaced by
        /// max length plus the cut thickness.
        /// </summary>
        private static List<XYZ> calculateCutPositions(double maxLengthInFeet, double minLengthInFeet, ElementRoutingData elementData, Element straightToCut)
        {
            List<XYZ> cutPositions = new List<XYZ>();

            // The cut direction runs from the first connector in id order to the last; the Length
            // parameter is not used here.
            List<Connector> connectors = Connectors.GetConnectorsSortedById(straightToCut, true);
            // The line runs between connector origins, so its length can differ from the Length
            // parameter tested in runAutoJoint.
            Line fullLine = Line.CreateBound(connectors.First().Origin, connectors.Last().Origin);
            double fullLineLength = fullLine.Length;

            // The first cut happens at the max length
            double firstCutPiecePipeAdjustment = maxLengthInFeet;

            // If straightToCut is not fabpart, add additional length to fuse with the coupling
            if (!(straightToCut is FabricationPart))
            {
                // For family straights the first offset grows by CutThickness; fabrication parts
                // are first cut exactly at max length.
                firstCutPiecePipeAdjustment += elementData.CutThickness;
            }

            // Each later cut advances by max length plus the cut thickness, leaving that gap
            // between pieces.
            double segmentLength = maxLengthInFeet + elementData.CutThickness;
            // Stays 0 when the loop below is skipped, so the remainder is then the full line
            // length.
            double distanceFromEnd = 0.0;

            // 1. Check to see if the line is longer than twice the Max Length as we need space for the initial cut
            if (fullLineLength > (2 * maxLengthInFeet))
            {
                // Example with a fabrication part, max 20 ft, min 5 ft, cut thickness 0 and a 50
                // ft line: the first pass cuts at 20, then 50 − 20 = 30 is not above 40, so the
                // loop stops.
                do
                {
                    // The offset is computed from the number of cuts so far, so the n-th cut lands
                    // at firstCutPiecePipeAdjustment + (n − 1) × segmentLength.
                    distanceFromEnd = firstCutPiecePipeAdjustment + cutPositions.Count * segmentLength;

                    // Evaluate with normalized false takes the raw parameter, which on this bound
                    // line is the distance from its start point.
                    XYZ point = fullLine.Evaluate(distanceFromEnd, false);
                    cutPositions.Add(point);
                }
                // 2. Continue to divide up the line by the Segment Length while more than twice the Max Length remains
                while (fullLineLength - distanceFromEnd > (2 * maxLengthInFeet));
            }

            // In the 50 ft example the remainder is 30 ft; for a 22 ft line, where the loop never
            // runs, it is 22 ft.
            double remainingLengthFromLastCut = fullLineLength - distanceFromEnd;

            // 3. IF there is LESS than the maximum left, we can exit
            if (remainingLengthFromLastCut < maxLengthInFeet)
            {
                // A remainder under max length needs no further cut; with max 20, a remainder of
                // 15 becomes the final piece.
                return cutPositions;
            }

            // 4. IF there is MORE than the Max Length plus the Min Length left, we can divide it up normally
            if (remainingLengthFromLastCut > (maxLengthInFeet + minLengthInFeet + elementData.CutThickness))
            {
                // In the 50 ft example, 30 > 20 + 5 + 0, so a cut goes at 20 + 1 × 20 = 40, giving
                // pieces of 20, 20 and 10 ft.
                distanceFromEnd = firstCutPiecePipeAdjustment + cutPositions.Count * segmentLength;

                XYZ point = fullLine.Evaluate(distanceFromEnd, false);
                cutPositions.Add(point);
            }

            // 5. Otherwise place the last cut so that the Min Length remains at the end
            else
            {
                // Example: a 42 ft line is cut at 20, leaving 22, which is not above 25. The
                // difference is 22 − 5 = 17, so the cut lands at 20 + 0 × 20 + 17 = 37, giving
                // pieces of 20, 17 and 5 ft.
                double difference = Math.Abs(remainingLengthFromLastCut - minLengthInFeet);
                // With no earlier cuts the count term is −1: a 22 ft line gives 20 − 20 + 17 = 17,
                // so the pieces are 17 and 5 ft.
                distanceFromEnd = firstCutPiecePipeAdjustment + (cutPositions.Count - 1) * segmentLength + difference;

                XYZ point = fullLine.Evaluate(distanceFromEnd, false);
                cutPositions.Add(point);
            }

            // The list may be empty or hold one or more cuts; every point lies on the line between
            // the end connectors.
            return cutPositions;
        }

        /// <summary>
        /// Fabrication overload: forwards the coupling flag, routing data and connector sizes to
        /// ModelCreationUtils without a placement direction.
        /// </summary>
        private static List<FabricationPart> insertAndAlignElements(AutoJointRules rules, FabricationRoutingData fabData, ConnectorSizeData connectorSizeData, List<FabricationPart> cutStraights)
        {
            return ModelCreationUtils.InsertAndAlignElements(rules.InsertCouplings, fabData, connectorSizeData, cutStraights);
        }

        /// <summary>
        /// Family overload: also forwards the placement direction computed in autoJointFamilies.
        /// </summary>
        private static List<Element> insertAndAlignElements(AutoJointRules rules, FamilyRoutingData familyData, ConnectorSizeData connectorSizeData, 
            List<MEPCurve> cutStraights, XYZ placementDirection)
        {
            return ModelCreationUtils.InsertAndAlignElements(rules.InsertCouplings, familyData, connectorSizeData, cutStraights, placementDirection);
        }

        /// <summary>
        /// Called from autoJointFamilies when _newVersion is false.
        /// </summary>
        [Obsolete("To Be Replaced By insertAndAlignElements which is family type agnostic")]
        private static List<Element> insertAndAlignElements_OLD(AutoJointRules rules, FamilyRoutingData familyData, ConnectorSizeData connectorSizeData,
    List<MEPCurve> cutStraights, XYZ placementDirection)
        {
            return ModelCreationUtils.InsertAndAlignElements_OLD(rules.InsertCouplings, familyData, connectorSizeData, cutStraights, placementDirection);
        }

        /// <summary>
        /// Works on both outer ends of the aligned parts. Where an end belongs to a fabrication
        /// part that is not already at its nearest existing connector, it is rebuilt with
        /// StretchAndFit so it reaches that connector. alignedParts is changed in place, and the
        /// ids to remove are returned through idsToDelete.
        /// </summary>
        private static void stretchStraightEnds(List<Element> alignedParts, List<Element> existingConnections, out List<ElementId> idsToDelete)
        {
            // Assigned before any check, so the early return below still hands back an empty list.
            idsToDelete = new List<ElementId>();

            if (alignedParts.Count == 0 || existingConnections.Count == 0)
            {
                return; // No parts were aligned or no existing connections
            }

            Document doc = alignedParts.First().Document;

            Element firstAlignedPart = alignedParts.First();
            Element lastAlignedPart = alignedParts.Last();


            // Grab the connectors for the first aligned part (can be Fabpart or generic family)
            ConnectorManager firstAlignedPartConnectorManager = Connectors.GetConnectorManager(alignedParts.First());

            // Grab the FIRST connector on the first aligned part and check the closest distance against
            // the ExistingConnections - this will tell us if another element is already connected
            Connector firstConnectorOnFirstAlignedPart = Connectors.GetConnectorsSortedById(firstAlignedPartConnectorManager, true).First();

            // Finds the existing connector nearest the first aligned part's first connector, then
            // the connector on that part nearest to it.
            Connector closestExistingConnectorToFirstCutPart = ElementUtils.GetClosestConnector(firstConnectorOnFirstAlignedPart.Origin, existingConnections);

            Connector closestConnectorOnAlignedPartToExistingConnection = ElementUtils.GetClosestConnector(closestExistingConnectorToFirstCutPart.Origin, firstAlignedPartConnectorManager);


            // Check that we're not swapping a straight for a straight or trying to connect to the same spot we're already at
            if (closestConnectorOnAlignedPartToExistingConnection.Owner is FabricationPart && !closestConnectorOnAlignedPartToExistingConnection.Origin.IsAlmostEqualTo(closestExistingConnectorToFirstCutPart.Origin))
            {
                // Convert the aligned connector into an object we can alter the length with
                FabricationPartRouteEnd closestFirstAlignedPartRouteEnd = FabricationPartRouteEnd.CreateFromConnector(closestConnectorOnAlignedPartToExistingConnection);

                // Rebuild the pipe on this end to make up the difference
                ISet<ElementId> outIDs;
                // StretchAndFit rebuilds the part from the route end to the existing connector and
                // returns new ids. The element with the first returned id replaces the original at
                // the head of alignedParts. The last aligned part, as it was before any change, is
                // queued in idsToDelete.
                FabricationPart.StretchAndFit(doc, closestExistingConnectorToFirstCutPart, closestFirstAlignedPartRouteEnd, out outIDs);

                // Remove the original aligned element from the list and insert the stretched one at the front
                alignedParts.Remove(firstAlignedPart);
                Element stretchedAlignedElement = doc.GetElement(outIDs.First());
                alignedParts.Insert(0, stretchedAlignedElement);

                // Ensure that the leftover element from the aligned parts is set for deletion
                idsToDelete.Add(lastAlignedPart.Id);

            }

            // DO THIS AGAIN FOR THE LAST ELEMENT IN THE ALIGNED PARTS

            // Reobtain the lastAlignedPartConnectorManager so it's not pointing to the original fabpart that was replaced
            ConnectorManager lastAlignedPartConnectorManager = Connectors.GetConnectorManager(alignedParts.Last());

            // Go through the connectors of the last part to find the existing connector closest to it
            List<Connector> lastPartConnectors = Connectors.GetConnectorsSortedById(lastAlignedPartConnectorManager, true);
            Connector lastPartConnectorNotConnectedToCutPart = null;

            // When the owner ids match, the last sorted connector is used to find the nearest
            // existing connector; otherwise the first sorted connector is used.
            if (firstAlignedPartConnectorManager.Owner.Id == lastAlignedPartConnectorManager.Owner.Id)
            {
                lastPartConnectorNotConnectedToCutPart = ElementUtils.GetClosestConnector(lastPartConnectors.Last().Origin, existingConnections);
            }
            else
            {
                lastPartConnectorNotConnectedToCutPart = ElementUtils.GetClosestConnector(lastPartConnectors.First().Origin, existingConnections);
            }

            

            // Use the above to find the corresponding Connector on the Last and make it into a RouteEnd
            Connector closestConnectorOnLastAlignedPartToConnectorNotCutPart =
                ElementUtils.GetClosestConnector(lastPartConnectorNotConnectedToCutPart.Origin, lastAlignedPartConnectorManager);

            // Check that we're not swapping a straight for a straight or trying to connect to the same spot we're already at
            if (closestConnectorOnLastAlignedPartToConnectorNotCutPart.Owner is FabricationPart
             && !closestConnectorOnLastAlignedPartToConnectorNotCutPart.Origin.IsAlmostEqualTo(lastPartConnectorNotConnectedToCutPart.Origin))
            {

                // Repeats the stretch for the far end. The stretched element is appended to
                // alignedParts, and the first aligned part, as it was before any change, is queued
                // in idsToDelete.
                FabricationPartRouteEnd closestLastAlignedPartRouteEnd = FabricationPartRouteEnd.CreateFromConnector(closestConnectorOnLastAlignedPartToConnectorNotCutPart);

                // Rebuild the pipe on this end to make up the difference
                ISet<ElementId> outIDs;
                FabricationPart.StretchAndFit(doc, lastPartConnectorNotConnectedToCutPart, closestLastAlignedPartRouteEnd, out outIDs);

                alignedParts.Remove(lastAlignedPart);
                Element stretchedAlignedElement = doc.GetElement(outIDs.First());
                alignedParts.Add(stretchedAlignedElement);

                // Ensure that the leftover element from the aligned parts is set for deletion
                idsToDelete.Add(firstAlignedPart.Id);

            }
        }
    }
}
