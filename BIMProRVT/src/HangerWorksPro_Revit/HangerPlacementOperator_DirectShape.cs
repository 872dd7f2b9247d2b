/*
 * Turns Revit MEP elements into hanger runs, computes insertion points along each run, moves the
 * points through a transform, and then places direct-shape hangers inside a single transaction.
 * ExecutePlacement chains GetInsertionPoints into ExecuteHangerPlacement. Both of those are
 * internal and can also be called separately, as long as the points handed to
 * ExecuteHangerPlacement are already transformed. The document the work runs against is the Doc
 * supplied by the base operator.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using ObroLix.HELPERS;
using HangerWorksPro.HangerSizing;
using HangerWorksPro.RunSplitting;
using HangerWorksPro.Settings;
using HangerWorksPro.Spacing;
using HangerWorksPro_Revit.HangerPlacement;
using HangerWorksPro_Revit.Spacing;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit
{
    internal class HangerPlacementOperator_DirectShape : HangerPlacementOperator
    {
        /// <summary>
        /// Each read builds a new factory bound to the current Doc; nothing is cached.
        /// </summary>
        protected override HangerPlacerFactory placerFactory => new HangerPlacerFactory_DirectShape(Doc);

        internal HangerPlacementOperator_DirectShape(IBradeliaCommand_Revit command, MEPElementPool mepElementPool)
            : base(command, mepElementPool)
        { }

        /// <summary>
        /// Passes both documents straight to the base class, which decides what Doc refers to.
        /// </summary>
        internal HangerPlacementOperator_DirectShape(UIDocument mainUIDocument, Document galrinixDocument, MEPElementPool mepElementPool)
            : base(mainUIDocument, galrinixDocument, mepElementPool)
        { }

        /// <summary>
        /// Computes points, then places every hanger in one transaction. With no points it returns
        /// success without opening a transaction; PlacedHangers is then null and UsedGalrinixIds is
        /// empty.
        /// </summary>
        internal DirectShapeHangerPlacementResult ExecutePlacement(List<Element> elements, HangerSettings hangerSettings, Transform transform)
        {
            var runsAndInsertionPoints = GetInsertionPoints(elements, hangerSettings, transform);

            if (runsAndInsertionPoints.Count == 0) { return DirectShapeHangerPlacementResult.Succeded(); }

            return ExecuteHangerPlacement(runsAndInsertionPoints, hangerSettings);
        }

        /// <summary>
        /// Wraps each element for spacing and applies direction data if any is set. It then splits
        /// the wrapped elements into runs and asks for points per run. It returns an empty list
        /// when there are no elements or no runs. Points are computed in the elements' own
        /// coordinates, and only those that survive filtering are mapped through transform.
        /// </summary>
        internal List<(IHangerRun hangerRun, List<XYZ> insertionPoints)> GetInsertionPoints(List<Element> elements, HangerSettings hangerSettings, Transform transform)
        {
            List<(IHangerRun hangerRun, List<XYZ> insertionPoints)> runsAndInsertionPoints = new List<(IHangerRun hangerRun, List<XYZ> insertionPoints)>();

            var mepElements = elements.Select(x => new Element_MEP_Revit(x, MEPElementPool)).ToList();

            var hangerSpaceables_revit = mepElements.Select(x => new HangerSpaceable_Revit(x)).ToList();

            if (hangerSettings.SpacingAndOffsets.DirectionData.Any())
            {
                // This runs before the element-count check, so with no elements it is handed an
                // empty list.
                applyDirectionForHangerSpaceables(hangerSpaceables_revit, hangerSettings.SpacingAndOffsets.DirectionData);
            }

            if (mepElements.Count == 0) { return runsAndInsertionPoints; }

            var runs = getHangerRuns(hangerSpaceables_revit, hangerSettings);

            if (runs.Count == 0) { return runsAndInsertionPoints; }

            // A run whose point list is null or empty fails the `?.Count > 0` test and is dropped,
            // so it gets no hangers and its Ids are not reported. For example, runs with 3, 0 and
            // null points leave one entry.
            runsAndInsertionPoints = getInsertionPoints(hangerSettings.SpacingAndOffsets, runs).Where(x => x.insertionPoints?.Count > 0)
                .Select(rip =>
                    (rip.hangerRun,
                    rip.insertionPoints.Select(p => transform.OfPoint(p)).ToList()
                    )
                ).ToList();

            return runsAndInsertionPoints;
        }

        /// <summary>
        /// All hangers go into one transaction, so they are either all kept or none are. Used Ids
        /// are read from every run passed in, not from placedHangers, so the elements of a run
        /// still count even if its placer returned nothing for it.
        /// </summary>
        internal DirectShapeHangerPlacementResult ExecuteHangerPlacement(List<(IHangerRun hangerRun, List<XYZ> insertionPoints)> runsAndInsertionPoints, HangerSettings hangerSettings)
        {
            using (var tran = new Transaction(Doc, "Place Hangers"))
            {
                tran.Start();

                try
                {
                    var placedHangers = placeHangers(hangerSettings, runsAndInsertionPoints);

                    // A commit that does not end as Committed is reported as a failure, and in
                    // that case no Ids are gathered.
                    if (tran.Commit() != TransactionStatus.Committed) { return DirectShapeHangerPlacementResult.Failed("Hanger placement was not kept in the model."); }

                    var usedGalrinixIds = runsAndInsertionPoints.SelectMany(runObj => runObj.hangerRun.RunElements.Select(e => e.Element_MEP.Id)).ToList();

                    return DirectShapeHangerPlacementResult.Succeded(placedHangers, usedGalrinixIds);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                    // Rolls back so that hangers placed before the exception are not left in the
                    // model. The using block then disposes the transaction.
                    tran.RollBack();
                    return DirectShapeHangerPlacementResult.Failed(ex.Message);
                }
            }
        }

        /// <summary>
        /// A single placer serves every run, and its hangers are flattened in run order.
        /// </summary>
        private List<IPlacedHanger> placeHangers(HangerSettings hangerSettings, List<(IHangerRun hangerRun, List<XYZ> insertionPoints)> insertionPoints)
        {
            HangerPlacer_DirectShapeHanger hangerPlacer = new HangerPlacer_DirectShapeHanger(hangerSettings, Doc);

            return insertionPoints.SelectMany(runAndPoints => hangerPlacer.PlaceHangers(runAndPoints)).ToList();
        }

        /// <summary>
        /// Builds the splitter inputs from the settings. A placement rule is used only when the
        /// settings are multi-hanger and the first condition is a round duct; otherwise layoutType
        /// stays null.
        /// </summary>
        private List<IHangerRun> getHangerRuns(List<HangerSpaceable_Revit> hangerSpaceables, HangerSettings hangerSettings)
        {
            DirectHangerPlacementRuleModel layoutType = null;

            if (hangerSettings is IMultiHangerSettings multiHangerSettings)
            {
                // Only the first condition is inspected, and a null or empty Conditions list
                // leaves layoutType null.
                if (hangerSettings.Conditions?.Any() == true && hangerSettings.Conditions.FirstOrDefault().DuctShapeType == global::Rules.DuctShapeType.ROUND)
                {
                    layoutType = multiHangerSettings.Rule;
                }
            }

            var offsetSettings = hangerSettings.SpacingAndOffsets.Offsets;

            bool isOffsetElbowCapOuter = false;
            
            // The elbow-cap group flag is read only when the offsets are Custom and elbow caps are
            // enabled; in every other case it stays false.
            if (offsetSettings.OffsetSelectionType == OffsetSelectionType.Custom && offsetSettings.Custom_Settings.Enabled_ElbowCap)
            {
                isOffsetElbowCapOuter = offsetSettings.Custom_Settings.ElbowCap_GroupType == ElbowCapGroupTypes.OUTER;
            } 

            // The larger of the spacing and the rule's maximum overall width, both in decimal
            // feet. For example, spacing 8 ft with a rule width of 10 ft gives 10, and with no
            // rule it gives 8.
            var maxWidthTrigger = Math.Max(hangerSettings.SpacingAndOffsets.Spacing[LengthUnits.DecimalFeet], layoutType?.MaxOverallWidth[LengthUnits.DecimalFeet] ?? 0);

            var hangerRunSplitter = new HangerRunSplitter(layoutType, isOffsetElbowCapOuter, maxWidthTrigger);

            var hangerRuns = hangerRunSplitter.GetRuns(hangerSpaceables);

            return hangerRuns;
        }
    }
}
