/*
 * Places and sizes hangers on MEP runs in a Revit document. Selected elements are wrapped as MEP
 * elements and spaceables, optionally re-oriented from picked direction data, split into runs, and
 * given insertion points according to the rule's offset mode. ExecuteHangerPlacement then places
 * hangers at those points, sizes each hanger and its rods, and names them inside one transaction.
 * ExecuteSinglePlacement skips the point calculation and uses one given point on the run that
 * holds the selected pipe. Doc and MEPElementPool, set by the constructors, are shared by every
 * step, and naming writes the next number back into the rule for the following call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HangerWorksPro.Settings;
using HangerWorksPro_Revit.Families;
using HangerWorksPro_Revit.HangerSizing;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.VectorMath;
using CydeVio.UserControls;
using CydeVio.UserControls.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using HangerWorksPro_Revit.AnchorPlacement;
using HangerWorksPro_Revit.HangerPlacement;
using HangerWorksPro.RunSplitting;
using HangerWorksPro_Revit.HangerRodSizing;
using HangerWorksPro_Revit.Spacing;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Data;
using HangerWorksPro.Spacing;
using HangerWorksPro.HangerSizing;
using BradeLia.Elements;
using Autodesk.Revit.DB.Mechanical;
using ObroLix.HELPERS;

namespace HangerWorksPro_Revit
{
    /// <summary>
    /// No placement state is kept between calls: each public method rebuilds its wrappers and runs
    /// from the element list passed in.
    /// </summary>
    internal class HangerPlacementOperator
    {
        /// <summary>
        /// Expression-bodied, so every read builds a new factory over a new AnchorSymbolDataPool
        /// for Doc; sizeHangers reads it once per hanger. Derived classes can override it to supply
        /// a different factory.
        /// </summary>
        protected virtual HangerSizableFactory sizableFactory => new HangerSizableFactory(
                new AnchorSymbolDataPool(Doc));
        /// <summary>
        /// Also rebuilt on each read; placeHangers reads it once per call and asks it for the
        /// placer that matches the hanger object.
        /// </summary>
        protected virtual HangerPlacerFactory placerFactory => new HangerPlacerFactory(Doc);

        internal UIDocument ActiveUIDoc { get; private set; }

        internal View ActiveView { get; private set; }

        internal Document Doc { get; private set; }

        /// <summary>
        /// SettingsFolderPath and HasUI are set only by the command constructor; the other two
        /// constructors leave them null and false.
        /// </summary>
        internal string SettingsFolderPath { get; private set; }
        internal bool HasUI { get; private set; }

        /// <summary>
        /// Pool used when wrapping Revit elements as MEP elements;
        /// applyDirectionForHangerSpaceables resolves picked ids through this pool's Doc rather
        /// than this class's Doc.
        /// </summary>
        protected MEPElementPool MEPElementPool { get; }

        /// <summary>
        /// Chains to the explicit constructor with the command's UI document, view and document,
        /// then copies the two command-only values.
        /// </summary>
        internal HangerPlacementOperator(IBradeliaCommand_Revit command, MEPElementPool mepElementPool) : this(command.ActiveUIDoc, command.ActiveView, command.Doc, mepElementPool)
        {
            SettingsFolderPath = command.SettingsFolderPath;
            HasUI = command.HasUI;
        }

        internal HangerPlacementOperator(
            UIDocument activeUIDoc,
            View activeView,
            Document doc, MEPElementPool mepElementPool)
        {

            ActiveUIDoc = activeUIDoc;
            ActiveView = activeView;
            Doc = doc;
            MEPElementPool = mepElementPool;            
        }


        /// <summary>
        /// The view comes from the main UI document, while elements are resolved against
        /// galrinixDocument.
        /// </summary>
        internal HangerPlacementOperator(
            UIDocument mainUIDocument,
            Document galrinixDocument, MEPElementPool mepElementPool)
        {            
            // Unlike the explicit constructor, the view is taken from mainUIDocument itself.
            ActiveUIDoc = mainUIDocument;
            ActiveView = mainUIDocument.ActiveView;
            Doc = galrinixDocument;
            MEPElementPool = mepElementPool;

        }

        /// <summary>
        /// Places hangers only on the single run that contains SelectedPipeId, at exactly
        /// singleHangerPoint, bypassing offsets, spacing and any direction data. Returns Succeded
        /// with null when there are no elements, no runs, or no run holding the selected pipe.
        /// </summary>
        internal HangerPlacementResult ExecuteSinglePlacement(List<Element> elements,
            object hanger,
            HangerRule_Settings rule, ElementId SelectedPipeId, XYZ singleHangerPoint)
        {
        
            if (hanger == null)
            {
                // The name uses null-conditional access, so a rule without a hanger selection
                // yields an empty name in the message rather than throwing.
                return HangerPlacementResult.Failed("The selected Hanger (" + rule.HangerSelection?.Hanger?.Name + ") could not be found.");
                
            }
            var mepElements = elements.Select(x => new Element_MEP_Revit(x, MEPElementPool)).ToList();
            var hangerSpaceables = mepElements.Select(x => new HangerSpaceable_Revit(x)).ToList();

            if (mepElements.Count == 0)
            {
                // this should not happen
                return HangerPlacementResult.Succeded(null);
            }

            var hangerRuns = getHangerRuns(hangerSpaceables, rule);
            if (hangerRuns.Count == 0)
            {
                return HangerPlacementResult.Succeded(null);
            }          

            var runsAndInsertionPoints = new List<(IHangerRun, List<XYZ>)>();
            // The point is used as given; no projection onto the run happens here.
            var InsertionPoint = new List<XYZ>();
            InsertionPoint.Add(singleHangerPoint);


            IHangerRun hangerRun = null;
            // Runs are scanned in order and the first whose RunElements include the selected pipe
            // is kept; the inner break leaves the element loop, and the outer else-break stops at
            // the next run once one has been found.
            foreach (var item in hangerRuns)
            {
                if (hangerRun == null)
                {
                    foreach (var runElements in item.RunElements)
                    {
                        if (runElements.Element_MEP is Element_MEP_Revit element_MEP_Revit)
                        {
                            if (element_MEP_Revit.Element.Id == SelectedPipeId)
                            {

                                hangerRun = item;
                                break;
                            }
                        }
                    }
                }
                else { break; }

            }

            // InsertionPoint is never null here, so only a missing run leaves
            // runsAndInsertionPoints empty.
            if (hangerRun != null && InsertionPoint != null)
            {
                runsAndInsertionPoints.Add((hangerRun, InsertionPoint));
            }

            if (runsAndInsertionPoints.Count == 0)
            {
                // Not sure how we got here.
                return HangerPlacementResult.Succeded(null);
            }

            return ExecuteHangerPlacement(hanger, runsAndInsertionPoints, rule);
        }

        /// <summary>
        /// Points come from GetInsertionPoints, then ExecuteHangerPlacement makes the model
        /// changes. Only a null hanger is reported as a failure; an empty point set is reported as
        /// success with no results.
        /// </summary>
        internal HangerPlacementResult ExecutePlacement(List<Element> elements,
            object hanger, 
            HangerRule_Settings rule,
            Dictionary<string, bool> directionData = null)
        {
            if (hanger == null)
            {
                return HangerPlacementResult.Failed("The selected Hanger ("+rule.HangerSelection?.Hanger?.Name+") could not be found.");
                    
            }

            var runsAndInsertionPoints = GetInsertionPoints(elements, rule, directionData);
            if (runsAndInsertionPoints.Count == 0)
            {
                // this should not happen
                return HangerPlacementResult.Succeded(null);
            }

            return ExecuteHangerPlacement(hanger, runsAndInsertionPoints, rule);
        }



        /// <summary>
        /// Applies the picked directions before splitting, so the splitter sees the corrected
        /// orientations, then splits into runs and computes points per run. Runs left with no
        /// points are dropped, so every returned pair has at least one point.
        /// </summary>
        internal List<(IHangerRun, List<XYZ>)> GetInsertionPoints(List<Element> elements,
            HangerRule_Settings rule,
            Dictionary<string, bool> directionData = null)
        {
            List <(IHangerRun, List<XYZ>)> runsAndInsertionPoints =
                 new List<(IHangerRun, List<XYZ>)>();
            var mepElements = elements.Select(x => new Element_MEP_Revit(x, MEPElementPool)).ToList();
            var hangerSpaceables = mepElements.Select(x => new HangerSpaceable_Revit(x)).ToList();

            // directionData maps element unique ids to a flag; a false flag reverses the picked
            // element's direction.
            if (directionData != null)
            {
                applyDirectionForHangerSpaceables(hangerSpaceables, directionData);
            }

            if (mepElements.Count == 0)
            {
                // this should not happen
                return runsAndInsertionPoints;
            }

            var hangerRuns = getHangerRuns(hangerSpaceables, rule);
            if (hangerRuns.Count == 0)
            {
                return runsAndInsertionPoints;
            }

            // A null point list counts as zero and is filtered out as well.
            runsAndInsertionPoints =
                getInsertionPoints(rule, hangerRuns).Where(x => (x.Item2?.Count ?? 0) > 0).ToList();

            return runsAndInsertionPoints;
        }

        /// <summary>
        /// Placement, sizing and naming share one transaction, so an exception in any of them rolls
        /// back every hanger placed in this call. A commit that does not end as Committed is
        /// reported as a failure even though no exception occurred.
        /// </summary>
        internal HangerPlacementResult ExecuteHangerPlacement(object hanger,
            List<(IHangerRun, List<XYZ>)> runsAndInsertionPoints,
            HangerRule_Settings rule)
        {
            using (var tr = new Transaction(Doc, "Place Hangers"))
            {
                tr.Start();
                try
                {
                    List<(IHangerRun, List<IPlacedHanger>)> runsAndTheirHangers = placeHangers(hanger, runsAndInsertionPoints);
                    List<HangerSizingResult<HangerSizable_Revit>> hangers = sizeHangers(runsAndTheirHangers, rule);

                    setHangerNames(rule, hangers);
                    
                    if (tr.Commit() != TransactionStatus.Committed) { return HangerPlacementResult.Failed("Hanger placement was not kept in the model."); }
                    return HangerPlacementResult.Succeded(hangers);
                }
                catch (Exception exc)
                {
                    // The exception is logged and only its message is returned to the caller.
                    Log.Instance.Error(exc);
                    tr.RollBack();
                    return HangerPlacementResult.Failed(exc.Message);
                }
            }
        }


        /// <summary>
        /// Returns null, not an empty list, when there are no runs or the first run's first placed
        /// hanger is missing, since the settings lookup needs that hanger's document. Per hanger,
        /// the attachment is sized from the span length SizingEngine returns and a multi-run hanger
        /// is recentred on the returned origin, so both must follow the sizing call.
        /// </summary>
        protected List<HangerSizingResult<HangerSizable_Revit>> sizeHangers(
            List<(IHangerRun, List<IPlacedHanger>)> runsAndTheirHangers,
            HangerRule_Settings rule)
        {
            if (!(runsAndTheirHangers?.Count > 0))
                return null;

            // Settings are looked up by the document that owns the first placed hanger, while
            // structure ids below come from Doc.
            var document = runsAndTheirHangers[0].Item2?.FirstOrDefault()?.Hanger.Document;
            if (document == null) return null;

            var hwpSettings = HWPSettingsPool.Instances[document].HWPSettings;
            var hangerSizingResults = new List<HangerSizingResult<HangerSizable_Revit>>();

            // When no valid structure exists, rod lengths are not adjusted.
            var validStructureIds = RodSizable_Base.GetValidStructureIds(Doc);

            var anchorSymbolDataPool = new AnchorSymbolDataPool(Doc);
            foreach (var (hangerRun, hangers) in runsAndTheirHangers)
            {
                // Each run's straights become the sizing candidates for every hanger on that run;
                // a straight that is not an Element_MEP_Revit reaches the wrapper as null through
                // the as-cast.
                var runElements = hangerRun.Straights.Select<IElement_MEP, ElementSizable_Revit>(x =>
                    new ElementSizable_Revit(x as Element_MEP_Revit)).ToList<IElementSizable>();

                foreach (var hvac_AutoHanger in hangers)
                {
                    var hangerSizable = sizableFactory.GetHangerSizable(hvac_AutoHanger);

                    // Every rod of the hanger is given the rod kit of the rule's support selection
                    // before sizing.
                    hangerSizable.RodSizables.ForEach(x => x.AssignRodKit(rule.HangerSelection.Support));

                    var hangerSizingResult = SizingEngine.GetHangerSizes(hangerSizable, hangerRun.Direction,
                        runElements, rule.SizeToInsulation);
                    hangerSizable.SetAttachmentSize(hangerSizingResult.ElementSpanLength, rule.RackHangerCuts,
                        rule.HangerSelection.Support, hwpSettings.GlobalSettings);

                    if (hangerSizable.CanSupportMultiRun)
                        hangerSizable.ReCenterHanger(hangerSizingResult.NewOrigin);

                    if (validStructureIds.Count > 0)
                        setHangerRodLengths(hangerSizable.RodSizables, validStructureIds);

                    hangerSizingResults.Add(hangerSizingResult);
                }
            }

            return hangerSizingResults;
        }


        /// <summary>
        /// One placer, chosen for the hanger object, places hangers run by run. If no placer
        /// matches, an empty list is returned and the later steps in ExecuteHangerPlacement see no
        /// hangers.
        /// </summary>
        protected List<(IHangerRun, List<IPlacedHanger>)> placeHangers(
            object hanger,
            List<(IHangerRun, List<XYZ>)> insertionPoints)
        {
            List<(IHangerRun, List<IPlacedHanger>)> runsAndTheirHangers =
                new List<(IHangerRun, List<IPlacedHanger>)>();
            // The local shadows the property: this.placerFactory is the general factory, and the
            // local is the placer specific to this hanger.
            var placerFactory = this.placerFactory.GetHangerPlacementFactory(hanger);
            if (placerFactory == null) return new List<(IHangerRun, List<IPlacedHanger>)>();


            foreach (var (hangerRun, insertionPointsList) in insertionPoints)
            {
                var hangerList = placerFactory.PlaceHangers((hangerRun, insertionPointsList));

                runsAndTheirHangers.Add((hangerRun, hangerList));
            }

            return runsAndTheirHangers;
        }

        /// <summary>
        /// The first key that resolves to an element in the pool's document is the seed; if that
        /// element is not among the selected spaceables, a fresh wrapper is made for it so the walk
        /// can still start there.
        /// </summary>
        protected void applyDirectionForHangerSpaceables(
            List<HangerSpaceable_Revit> hangerSpaceables,
            Dictionary<string, bool> directionData)
        {

            Element pickedMepDirection = null;
            foreach (string key in directionData.Keys)
            {
                // GetElement with a string resolves by unique id, which is why the same key later
                // indexes directionData through UniqueId.
                pickedMepDirection = MEPElementPool.Doc.GetElement(key);
                if (pickedMepDirection != null) break;
            }

            HangerSpaceable_Revit firstHangerSpaceable =
                hangerSpaceables.FirstOrDefault(hs => { return hs.Element_MEP.Id.Equals(pickedMepDirection.UniqueId); });
            if (firstHangerSpaceable == null) firstHangerSpaceable = new HangerSpaceable_Revit(new Element_MEP_Revit(pickedMepDirection, MEPElementPool));


            // A false flag flips the seed before any neighbour is aligned to it, so the whole
            // connected network follows the flip.
            if (!directionData[pickedMepDirection.UniqueId])
            {
                firstHangerSpaceable.ReverseDirection();
            }

            // The seed is marked first so the connector walk never flips it back. Elements reached
            // through connectors are aligned first; the remaining ones are then aligned by
            // parallelism.
            List<string> checkedGalrinix = new List<string> { firstHangerSpaceable.Element_MEP.Id };
            updateDirectionsByConnectors(hangerSpaceables,
                firstHangerSpaceable, checkedGalrinix);
            checkParallelHangerSpaceables(hangerSpaceables, checkedGalrinix, new List<string>());
            
        }

        /// <summary>
        /// Chooses offsets by the rule's OffsetSelectionType and returns one entry per run in input
        /// order; a value matched by no case leaves the list empty.
        /// </summary>
        protected List<(IHangerRun hangerRun, List<XYZ> insertionPoints)> getInsertionPoints(
            IHangerRule_Settings rule,
            List<IHangerRun> runs)
        {
            var insertionPoints = new List<(IHangerRun, List<XYZ>)>();

            switch (rule.Offsets.OffsetSelectionType)
            {
                // Both ends use zero offsets, and the spacing applies only when HasSpacing is set;
                // otherwise zero spacing is passed.
                case OffsetSelectionType.None:
                    OffsetAndSpacingRule<Length> sequenceRule;                    
                    var zeroLength = new Length("0'");
                    var spacing = rule.HasSpacing ? rule.Spacing : new Length("0'");
                    sequenceRule = new OffsetAndSpacingRule<Length>(zeroLength, zeroLength, spacing, rule.DistributionType);
                    insertionPoints.AddRange(runs.Select(x =>
                        getInsertionPointsForStartEndOfRun(rule, sequenceRule, x)).ToList());
                    break;
                case OffsetSelectionType.StartEndOfRun:
                    Length startOfRunOffset;
                    Length endOfRunOffset;
                    OffsetAndSpacingRule<Length> sequenceRuleSOR;

                    // Each end offset falls back to zero independently when its Has flag is off.
                    startOfRunOffset = rule.Offsets.StartEndOfRun_Settings.HasStartOffset ?
                         rule.Offsets.StartEndOfRun_Settings.StartOffset : new Length("0'");

                    endOfRunOffset = rule.Offsets.StartEndOfRun_Settings.HasEndOffset ?
                         rule.Offsets.StartEndOfRun_Settings.EndOffset : new Length("0'");
                    spacing = rule.HasSpacing ? rule.Spacing : new Length("0'");
                    sequenceRuleSOR = new OffsetAndSpacingRule<Length>(startOfRunOffset, endOfRunOffset, spacing, rule.DistributionType);
                    insertionPoints.AddRange(runs.Select(x =>
                        getInsertionPointsForStartEndOfRun(rule, sequenceRuleSOR, x)).ToList());
                    break;
                // Joints and Custom share one path: the base rule has zero end offsets and takes
                // rule.Spacing without checking HasSpacing, while the custom offsets are applied
                // by CustomOffsetAndSpacingSequencer.
                case OffsetSelectionType.Joints:
                case OffsetSelectionType.Custom:
                    OffsetAndSpacingRule<Length> customOffsetSequenceRule;
                    var zeroLengthForCustomOffsetSequenceRule = new Length("0'");
                    customOffsetSequenceRule = new OffsetAndSpacingRule<Length>(zeroLengthForCustomOffsetSequenceRule, zeroLengthForCustomOffsetSequenceRule, rule.Spacing, rule.DistributionType);

                    insertionPoints.AddRange(runs.Select(x =>
                        getInsertionPointsWithCustomOffsets(rule, customOffsetSequenceRule, x)).ToList());
                    break;
            }

            return insertionPoints;
        }

        /// <summary>
        /// Numbers hangers from the rule's StartingNumber. With AutoIncrement the first list entry
        /// keeps the starting number and each later named hanger adds one; without it every hanger
        /// gets the same number and the counter is left alone. Hangers whose first supported
        /// straight is not an Element_MEP_Revit are not renamed and do not advance the counter.
        /// </summary>
        private void setHangerNames(HangerRule_Settings rule,
            List<HangerSizingResult<HangerSizable_Revit>> hangers)
        {
            NameGenerator_Settings namingSettings = rule.NameGenerator;
            int hangerNumber = namingSettings.StartingNumber;
            foreach (var hanger in hangers)
            {
                var supportSizable = hanger?.SupportedStraights?.FirstOrDefault()?.Element_MEP;
                if (supportSizable is Element_MEP_Revit emr)
                {
                    var hangerBaseName = rule.GetHangerBaseName(emr.GetMaterialAbbreviation(), emr.GetServiceAbbreviation());

                    // The First() test is a reference comparison, so only the list's first entry
                    // is exempt from the increment.
                    if (namingSettings.AutoIncrement && hanger != hangers.First())
                        hangerNumber++;

                    // The "D" format pads with leading zeros: StartingNumber 7 with NumberOfDigits
                    // 3 gives 007, then 008 and 009 for the next two hangers.
                    var newHangerName = hangerBaseName + hangerNumber.ToString("D" + namingSettings.NumberOfDigits);
                    setHangerName(hanger.HangerSizable.Hanger, newHangerName);

                }
            }

            // Stores the next unused number back into the rule settings; after 007, 008 and 009 it
            // becomes 10, so the next call with the same rule continues the sequence.
            if (namingSettings.AutoIncrement)
                namingSettings.StartingNumber = hangerNumber + 1;
        }

        /// <summary>
        /// A rack rule is passed only when the selected hanger type supports multiple runs and the
        /// rule asks to place across them; otherwise the splitter receives null.
        /// </summary>
        private List<IHangerRun> getHangerRuns(List<HangerSpaceable_Revit> hangerSpaceables, HangerRule_Settings rule)
        {
            RackHanger_Settings hangerRackingRule =
                                        rule.HangerSelection?.Hanger?.HangerType?.CanSupportMultiRun == true ?
                                        rule.RackHanger.PlaceAcrossMultipleRuns ?
                                        rule.RackHanger : null : null;




            var hangerRunSplitter = new HangerRunSplitter(hangerRackingRule, true, double.MaxValue);
            return hangerRunSplitter.GetRuns(hangerSpaceables);
        }

        /// <summary>
        /// Depth-first walk over connected elements: each connected neighbour is resolved and
        /// handed on for alignment with the current element, and the walk then recurses from that
        /// neighbour. The shared checkedGalrinix list stops revisits, so each element is oriented
        /// at most once.
        /// </summary>
        private void updateDirectionsByConnectors(List<HangerSpaceable_Revit> hangerSpaceables, HangerSpaceable_Revit hangerSpaceable, List<string> checkedGalrinix)
        {

            if (checkedGalrinix == null) checkedGalrinix = new List<string>();
            foreach (var connector in hangerSpaceable.Element_MEP.Connectors)
            {
                if (connector.IsConnected)
                {

                    var connectedHangerSpaceable = getHangerSpaceableById(hangerSpaceables, connector.ConnectedId);
                    // The argument order is swapped relative to the callee's parameter names: the
                    // neighbour is passed as the element to adjust and the current element as the
                    // reference.
                    updateDirectionByConnectedHangerSpaceable(hangerSpaceables, connectedHangerSpaceable, hangerSpaceable,
                        checkedGalrinix);

                }
            }
        }

        /// <summary>
        /// Aligns hangerSpaceable to the already oriented connectedHangerSpaceable; a null or
        /// already checked element ends this branch. Elements without a valid length are not
        /// flipped but are still marked and traversed, so the walk can pass through them to
        /// straights beyond.
        /// </summary>
        private void updateDirectionByConnectedHangerSpaceable(List<HangerSpaceable_Revit> hangerSpaceables,
            HangerSpaceable_Revit hangerSpaceable, HangerSpaceable_Revit connectedHangerSpaceable,
            List<string> checkedGalrinix)
        {
            if (hangerSpaceable != null && !checkedGalrinix.Contains(hangerSpaceable.Element_MEP.Id))
            {

                if (hangerSpaceable.Element_MEP.HasValidLength())
                {
                    if (hangerSpaceable.Direction.IsParallelAndNotEqualTo(connectedHangerSpaceable.Direction) ||
                        hangerSpaceable.HasOppositeDirection(connectedHangerSpaceable))
                    {
                        hangerSpaceable.ReverseDirection();
                    }
                }

                // Marking before recursing stops the walk from coming back through the connector
                // it arrived on.
                checkedGalrinix.Add(hangerSpaceable.Element_MEP.Id);
                updateDirectionsByConnectors(hangerSpaceables, hangerSpaceable, checkedGalrinix);
            }
        }

        /// <summary>
        /// Looks among the selected spaceables first. An unselected element from Doc is wrapped,
        /// with a null pool, only if it is not a straight, so the walk crosses fittings but stops
        /// at straights outside the selection; an id with no element also yields null.
        /// </summary>
        private HangerSpaceable_Revit getHangerSpaceableById(List<HangerSpaceable_Revit> selectedHangerSpaceables,
            string id)
        {
            var hangerSpaceable = selectedHangerSpaceables.FirstOrDefault(hs =>
                hs.Element_MEP.Id.Equals(id));

            if (hangerSpaceable == null)
            {
                Element element = Doc.GetElement(id);
                if (element != null)
                {
                    Element_MEP_Revit em = new Element_MEP_Revit(element, null);
                    if (Elements.FormTypes.IsStraight(em.FormType)) return null;
                    hangerSpaceable = new HangerSpaceable_Revit(em);
                }
            }

            return hangerSpaceable;
        }

        /// <summary>
        /// Handles selected elements not reached through connectors by copying the direction of the
        /// nearest parallel element that is already oriented, then walking out from it by
        /// connectors. An element set aside as having no parallel is not revisited in this pass.
        /// </summary>
        private void checkParallelHangerSpaceables(List<HangerSpaceable_Revit> hangerSpaceables,
           List<string> checkedGalrinix, List<string> noParallelGalrinix)
        {

            //gets the first runElement not checked yet
            var hangerSpaceable = hangerSpaceables.FirstOrDefault(hs => !checkedGalrinix.Contains(hs.Element_MEP.Id)
            && !noParallelGalrinix.Contains(hs.Element_MEP.Id));


            // Each call either orients one element or moves it to noParallelGalrinix. The candidate
            // set shrinks on every call, so the recursion ends.
            if (hangerSpaceable != null)
            {
                //gets all directions in the same line of the hangerrun
                var checkedDirections = hangerSpaceables.Where(hs => checkedGalrinix.Contains(hs.Element_MEP.Id)).ToList();

                //gets the parallel element to the line
                var parallelHangerSpaceable = checkedDirections.GetNearestParallelSpaceable(hangerSpaceable);

                //if theres a parallel element, check if directions are the same
                if (parallelHangerSpaceable != null)
                {
                    if (!parallelHangerSpaceable.Direction.IsAlmostEqualTo_Direction(hangerSpaceable.Direction))
                    {
                        hangerSpaceable.ReverseDirection();
                    }
                    // Once marked, the element serves as a reference for later candidates, and its
                    // connected neighbours are aligned from it.
                    checkedGalrinix.Add(hangerSpaceable.Element_MEP.Id);
                    updateDirectionsByConnectors(hangerSpaceables, hangerSpaceable, checkedGalrinix);

                }
                else
                {
                    noParallelGalrinix.Add(hangerSpaceable.Element_MEP.Id);
                }

                checkParallelHangerSpaceables(hangerSpaceables, checkedGalrinix,
                    noParallelGalrinix);
            }


        }


        /// <summary>
        /// A run shorter than the rule's maximum length gets a single midpoint hanger; otherwise
        /// the sequence rule distributes points from StartCoord along the unit direction towards
        /// EndCoord over the run length.
        /// </summary>
        private (IHangerRun, List<XYZ>) getInsertionPointsForStartEndOfRun(IHangerRule_Settings rule,
            ISequenceRule sequenceRule,
            IHangerRun run)
        {
            var normalizedDirection = (run.StartCoord).DirectionTo(run.EndCoord);
            // The distance is wrapped as a Length in fractional foot-inch units so it can be
            // compared and sequenced with the rule's lengths.
            Length runLength = new Length((double)run.StartCoord.DistanceTo(run.EndCoord), LengthUnits.FractionalFootInches);
            var insertionPointList = new List<XYZ>();
            if (!tryGetInsertionPointsByMaxLength(rule, run, ref insertionPointList))
            {
                insertionPointList = sequenceRule.GetSequence(runLength,
                    run.StartCoord, normalizedDirection).Distribution
                    .Select(x => x.AsXYZ()).ToList();
            }

            return (run, insertionPointList);
        }

        /// <summary>
        /// Same midpoint shortcut first; otherwise the custom sequencer computes the points, and
        /// the run it returns is placed in the pair instead of the input run.
        /// </summary>
        private (IHangerRun, List<XYZ>) getInsertionPointsWithCustomOffsets(IHangerRule_Settings rule,
           ISequenceRule sequenceRule,
           IHangerRun run)
        {
            Length runLength = new Length((double)run.StartCoord.DistanceTo(run.EndCoord), LengthUnits.FractionalFootInches);
            var insertionPointList = new List<XYZ>();
            if (tryGetInsertionPointsByMaxLength(rule, run, ref insertionPointList))
                return (run, insertionPointList);

            var customOffsetSeq = new CustomOffsetAndSpacingSequencer(rule);

            var result = customOffsetSeq.GetInsertionPointsWithCustomOffsets(sequenceRule, run);

            return (result.Item1, result.Item2.Select(x => x.AsXYZ()).ToList());
        }

        /// <summary>
        /// Rack runs never take the shortcut. For any other run, a length strictly below MaxLength
        /// gives one point at the midpoint: a 3 ft run with MaxLength 4 ft gets a point 1.5 ft from
        /// its start, while a run exactly 4 ft long falls through to the sequence. points is
        /// replaced only when true is returned.
        /// </summary>
        private bool tryGetInsertionPointsByMaxLength(IHangerRule_Settings rule,
            IHangerRun run, ref List<XYZ> points)
        {
            if (run is HangerRackRun) return false;

            Length runLength = new Length((double)run.StartCoord.DistanceTo(run.EndCoord), LengthUnits.FractionalFootInches);
            if (rule.MaxLength > runLength)
            {
                points = new List<XYZ>
                {
                    (run.StartCoord.AsXYZ() + run.EndCoord.AsXYZ()).Divide(2)
                };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pairs each rod with its nearest structure in its direction and sets the rod length from
        /// that structure and the returned distance; pairs whose distance is exactly zero are not
        /// updated.
        /// </summary>
        private void setHangerRodLengths(List<RodSizable_Base> rodSizables,
            ICollection<ElementId> validStructureIds)
        {
            if (validStructureIds.Count == 0) return;
            foreach (var rodAndNearestStructure in rodSizables.Select(x =>
                         (x, x.GetNearestStructureInDirection(
                             validStructureIds, Doc)))
                         .Where(x => x.Item2.Item2 != 0))
            {
                var structure = rodAndNearestStructure.Item2.Item1;
                var vert_adjusted_distance = rodAndNearestStructure.Item2.Item2;
                rodAndNearestStructure.Item1.SetRodLengthAndData(structure, vert_adjusted_distance);
            }
        }

        /// <summary>
        /// Writes into the parameter identified by the HangerName GUID; an element without that
        /// parameter stays unnamed without any error.
        /// </summary>
        private void setHangerName(Element hanger, string name)
        {
            var hangerNameParam = hanger.get_Parameter(KeyDefs.HangerWorksPro.HangerName.GUID);
            hangerNameParam?.Set(name);
        }

        /// <summary>
        /// Collects the names of every hanger instance in Doc other than the given ones, times the
        /// scan and shows the count and elapsed seconds in a dialog; with AutoIncrement off only
        /// the fixed message is shown. Null or invalid ids are removed before the subtraction.
        /// </summary>
        private void getExistingHangerNames(NameGenerator_Settings namingSettings,
            List<HangerSizingResult<HangerSizable_Revit>> hangers)
        {
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            var hangerIds = hangers
                .Select(x => x?.HangerSizable?.Hanger.Id)
                .Where(x => x != null && x.IsValid()).ToList();
            var msg = "didn't Compute HangerName";
            if (namingSettings.AutoIncrement)
            {
                var hangerInstances = Doc.GetHangerInstanceIds().Except(hangerIds);


                var allExistingHangerInstanceNames = hangerInstances
                       .Select(x => getHangerName(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                stopWatch.Stop();
                // Milliseconds are divided as a double, so 2500 ms shows as 2.5 seconds.
                msg = $"Finished gathering hanger names for {hangerInstances.Count()} hangers." +
                    $"\nElapsed Time:{(double)stopWatch.ElapsedMilliseconds / 1000} seconds";


            }

            TaskDialog.Show("SetHangerNames()", msg);
        }

        /// <summary>
        /// Returns null when the element or its name parameter is missing; the caller drops null
        /// and blank names.
        /// </summary>
        private string getHangerName(ElementId hanger)
        {
            var hangerInstance = Doc.GetElement(hanger);
            var hangerNameParam = hangerInstance?.get_Parameter(KeyDefs.HangerWorksPro.HangerName.GUID);
            if (hangerNameParam == null) return null;
            return hangerNameParam.AsString();
        }

    }
}
