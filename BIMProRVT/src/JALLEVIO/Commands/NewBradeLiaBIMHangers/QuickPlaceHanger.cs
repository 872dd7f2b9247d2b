/*
 * Runs a repeated pick-and-place loop for hangers. The user picks a point on an MEP element, the
 * placement rules matching it are found, and DirectShape hangers are placed per rule until the
 * pick loop ends or a placement fails. RunMethod first collects a group of elements when the
 * assignment is MUlTIPLE. It then shows an options bar, disables the hanger updater and puts the
 * run update manager into creation mode before calling StartPlacement, and it restores all of
 * these in finally. StartPlacement runs the loop of SelectRules, GetRulesResult and RunPlacement
 * inside one TransactionGroup. Ids of placed hangers go into a static list so that a cancel from
 * the options bar can remove them.
 */
namespace JALLEVIO.Commands.NewBradeLiaBIMHangers
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using DirectShapeControl.DirectDockablePane;
    using DirectShapeControl.Geometry.Utils;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Enums;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeControl.Model.Rules;
    using DirectShapeControl.Static;
    using DirectShapeControl.Traverse;
    using DirectShapeControl.UI.Bars;
    using DirectShapeControl.Utils;
    using DirectShapeControl.Utils.Cache;
    using DirectShapeControl.Utils.HangerRunUpdate;
    using DirectShapeControl.Utils.Model;
    using DirectShapeControl.Utils.Updaters;
    using ObroLix.HELPERS;
    using HangerWorksPro_Revit.HangerPlacement;
    using Galrinix.Revit;
    using Galrinix.Revit.Filters;
    using BradeLia.Logging;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.Extensions;
    using BradeLia.Revit.Utilities;
    using BRADELIA.WPF.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Class to handle the quick place hanger
    /// </summary>
    internal class QuickPlaceHanger : PlaceHanger
    {
        /// <summary>
        /// Static, so it is shared by every instance. RunPlacement fills it with the id of each
        /// placed hanger, the cancel branch of RunMethod reads it, and the finally block of
        /// RunMethod empties it.
        /// </summary>
        private static List<ElementId> quickPlacedHangers = new List<ElementId>();
        /// <summary>
        /// Set through an out parameter of the pick in SelectRules. When a link instance was
        /// picked, RunPlacement maps this point into the linked model's coordinates with the
        /// inverse link transform.
        /// </summary>
        protected XYZ pickedPoint;
        /// <summary>
        /// The element the user picked, which may belong to a linked document; its Document becomes
        /// selectionDocument. Null after a pick means the pick loop ends.
        /// </summary>
        protected Element pickedMep;


        /// <summary>
        /// The elements that were selected when the command started, with link instances removed by
        /// SelectGalrinixGroup. SelectRules passes them as the pre-picked group only when groups
        /// yields no element ids.
        /// </summary>
        protected List<Element> prePickedGalrinixGroup= new List<Element>();

        /// <summary>
        /// The assignment type that filters candidate elements while groups are built. It defaults
        /// to the current hanger type, and subclasses may override it.
        /// </summary>
        protected virtual HangerRuleAssignment GalrinixGroupFilter => this.CurrentHangerType;

        public QuickPlaceHanger(IBIMProCommand bradeliaCommand_Revit, HangerRuleAssignment currentHangerType)
            : base(bradeliaCommand_Revit, currentHangerType)
        {
        }

        /// <inheritdoc/>
        public override Result RunMethod()
        {
            // BIM_Adhoc_2023_  Start
            Result result = Result.Succeeded;
            // For MUlTIPLE assignment a group must be chosen first. A Cancelled or Failed result
            // ends the command before the options bar, the updater or the update mode is touched.
            if (this.CurrentHangerType == HangerRuleAssignment.MUlTIPLE)
            {
                result = this.SelectGalrinixGroup();
                if (result != Result.Succeeded)
                {
                    return result;
                }
            }
            // BIM_Adhoc_2023_  End
            EditAssignmentOptionBar editAssignmentOptionBar = new EditAssignmentOptionBar(true, this.runPlaceHangers.Button.ToolTip, false, false, false, false);
            // The bar's State is read after placement to tell whether the user cancelled from the
            // bar.
            RibbonController.ShowOptionsBar(editAssignmentOptionBar);
            try
            {
                // Both switches stay in place for the whole session and are reversed in finally,
                // so they are restored even if placement throws.
                DirectShapeHangerUpdater.DisableUpdater();
                HangerRunUpdateManager.EnableCreationMode();
                result = this.StartPlacement();
                // A cancel from the bar overrides whatever StartPlacement returned and removes
                // every hanger placed in this run, using the ids in quickPlacedHangers.
                if (editAssignmentOptionBar.State == EditAssignmentOptionBarState.CANCEL)
                {
                    result = Result.Cancelled;
                    HangerManagerDockablePaneUtils.RemoveHangers(quickPlacedHangers);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and result keeps the last value assigned
                // before the throw.
                Log.Instance.Error(ex);
            }
            finally
            {
                HangerRunUpdateManager.EnableUpdateMode();
                RibbonController.HideOptionsBar();
                DirectShapeHangerUpdater.EnableUpdater();
                // Clearing the list here keeps the static list from carrying ids into the next
                // run.
                quickPlacedHangers.Clear();
            }

            return result;
        }

        /// <summary>
        /// Asks HangerUtils.QuickPlaceHanger for the rules that match the current selection, in the
        /// picked element's document or in the active document when none was set. The method is
        /// virtual so that subclasses can supply rules another way.
        /// </summary>
        protected virtual SelectPlacementRulesResult GetRulesResult()
        {
            Document currentDocument = this.selectionDocument ?? this.runPlaceHangers.ActiveUIDoc.Document;
            return HangerUtils.QuickPlaceHanger(this.runPlaceHangers.ActiveUIDoc, currentDocument, this.selection, this.CurrentHangerType, true);
        }

        /// <summary>
        /// Places hangers for one pick. Rules are handled in order, and each rule only receives
        /// elements not already taken by earlier rules. The matching elements are split into
        /// condition groups, and every non-empty group gets its own placement transaction.
        /// </summary>
        protected override Result RunPlacement(SelectPlacementRulesResult selectRulesResult)
        {
            // With no rule found, the user is told and Cancelled is returned. StartPlacement stops
            // only on Failed, so the pick loop continues.
            if (!selectRulesResult.Rules.Any())
            {
                MessageBox.Show(Constants.UI.NONE_AUTO_DETECTED_RULE, Constants.UI.INFO_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
                return Result.Cancelled;
            }

            PlacementRulesUtils rulesUtils = new PlacementRulesUtils(this.runPlaceHangers.ActiveUIDoc, this.selectionDocument ?? this.runPlaceHangers.ActiveUIDoc.Document, this.selection, true);
            // Collects elements already matched by earlier rules and passes them to GetGalrinixByRule
            // for each later rule.
            List<Element> processedGalrinix = new List<Element>();
            // Null when the picked element is in the host document; otherwise it is the transform
            // of the link instance.
            var transform = this.selectionDocumentInstance?.GetTransform();

            foreach (HangerPlacementRulesModel rule in selectRulesResult.Rules)
            {
                Dictionary<HangerRuleAssignment, IEnumerable<Element>> groupedGalrinixByRules = rulesUtils.GetGalrinixByRule(rule, selectRulesResult.RunMode, processedGalrinix);
                // GetGalrinixByRule must return an entry for the assignment type, or this indexer
                // throws.
                var validGalrinix = groupedGalrinixByRules[selectRulesResult.HangerAssignmentType];

                // HWP-288: Fix Place Hangers by processing each rules once
                if (validGalrinix.Count() == 0)
                {
                    continue;
                }

                // The elements are recorded before grouping, so later rules skip them even if no
                // hanger ends up placed on them.
                processedGalrinix.AddRange(validGalrinix);
                List<ConditionGroup> conditionByGalrinix = new();

                // Grouped path, used only for MUlTIPLE assignment when the picked element has a
                // location curve line. Otherwise the else branch places hangers on the picked
                // element or on the rule's matches.
                if (selectRulesResult.HangerAssignmentType == HangerRuleAssignment.MUlTIPLE && validGalrinix.Any() && this.pickedMep.GetLocationCurveLine() is not null)
                {
                    // The rule's conditions that apply to these elements are merged into one. The
                    // merged condition's multi-hanger rules and insulation flag drive the grouping
                    // below.
                    List<HangerPlacementRulesCondition> conditions = PlacementRulesUtils.GetConditionsByGalrinix(rule, validGalrinix);
                    HangerPlacementRulesCondition newCondition = PlacementRulesUtils.CombineConditions(conditions);

                    // Grouping works in the elements' own document coordinates, so a point picked
                    // through a link is mapped back with the inverse link transform.
                    XYZ xYZ = transform is not null ? transform.Inverse.OfPoint(this.pickedPoint) : this.pickedPoint;

                    // Filter only multi group that contains at least 1 hanger/rod connected to it
                    RuleGroup relatedGalrinix = TraverseGroupingUtils
                                                .GroupByRules(validGalrinix, newCondition.MultiHangersRules, newCondition.IncludeInsulation, xYZ)
                                                .FirstOrDefault(group =>
                                                                group.AllGalrinix
                                                                    .Select(m => m.Id.GetValue_Integer())
                                                                    .Contains(this.pickedMep.Id.GetValue_Integer()));
                    // If no group contains the picked element, conditionByGalrinix stays empty and
                    // nothing is placed for this rule.
                    if (relatedGalrinix is not null)
                    {
                        // Only the group that holds the picked element is kept, matched by integer
                        // id value. Its members replace the rule's matches.
                        validGalrinix = relatedGalrinix.AllGalrinix.ToList();

                        conditionByGalrinix = this.TryCombineConditions(rule, conditions, validGalrinix);
                        
                        // The split is applied three times in a row, and each pass takes the
                        // groups from the previous pass as input.
                        for(int i = 0; i < 3; i++)
                        {
                            conditionByGalrinix = this.SplitConditionsByDuplicatedGalrinix(conditionByGalrinix, rule);
                        }
                    }
                }
                else
                {
                    // HWP-288: Pick GalriNix nearest to the picked point only if ran in QUICK PLACE mode
                    if (selectRulesResult.HangerAssignmentType == HangerRuleAssignment.MUlTIPLE && this.pickedMep != null)
                    {
                        // Narrowing to the picked element means only that element gets a hanger
                        // for this rule, rather than every element the rule matched.
                        validGalrinix = new List<Element> { this.pickedMep };
                    }

                    // For other assignment types, all matched elements are grouped by condition.
                    conditionByGalrinix = this.GroupGalrinixByConditions(validGalrinix, rule, selectRulesResult.HangerAssignmentType);
                }

                // Each non-empty condition group gets its own hanger settings and its own
                // transaction within the session's TransactionGroup.
                foreach (ConditionGroup conditionGroup in conditionByGalrinix)
                {
                    if (conditionGroup.Galrinix.Any())
                    {
                        HangerSettings selectedHanger = GetHangerSettings(conditionGroup.Condition, selectRulesResult);
                        selectedHanger.Conditions = conditionGroup.SettingsConditions;
                        selectedHanger = HangerUtils.CleanMinNumberOfRuns(selectedHanger);
                        // Null when the picked element is in the host model; otherwise it holds
                        // the link instance's UniqueId, stored with the hanger settings.
                        selectedHanger.LinkedModel = this.selectionDocumentInstance?.UniqueId;

                        // HWP-326 All other Pipes  :    Set the rotation parameter
                        this.AssignRotation(selectedHanger, validGalrinix);

                        // Placement and all follow-up edits run in one wrapped transaction on the
                        // active document, which is the host even when the picked element is
                        // linked.
                        TransactionUtils.WrapInTransaction(this.runPlaceHangers.ActiveUIDoc.Document, () =>
                        {
                            List<IPlacedHanger> placedHangers = HangerPlacer_DirectShapeHanger.PlaceHanger(
                                this.runPlaceHangers.ActiveUIDoc.Document,
                                this.pickedPoint,
                                selectedHanger,
                                conditionGroup.Galrinix.ToList());

                            // After placing the hanger assign the parameters
                            this.AssignParameters(placedHangers);
                            // AI$_Summit_2024_  Start
                            // ER#3894517395 - Placement of last hanger cannot be undone
                            foreach (IPlacedHanger placedHanger in placedHangers)
                            {
                                DirectShape directShape = placedHanger.Hanger as DirectShape;
                                // These ids let a cancel from the options bar in RunMethod delete
                                // the hangers again.
                                quickPlacedHangers.Add(directShape.Id);
                                // AI$_Summit_2024_  End
                                if (directShape != null)
                                {
                                    HangerSettings hangerSettings = HangerParametersUtils.GetHangerProperties(directShape);
                                    // The stored settings are read back, flagged as needing a
                                    // snapping update, and written again, so the flag is saved on
                                    // each placed DirectShape.
                                    hangerSettings.SnappingRequireUpdate = true;
                                    _ = HangerParametersUtils.SetHangerProperties(directShape, hangerSettings);
                                }
                            }

                            // Runs once per condition group, after all of that group's hangers are
                            // handled.
                            HangerSettingsCache.Instance(this.runPlaceHangers.ActiveUIDoc.Document).ApplyCache();
                        }, Constants.Transactions.QUICK_PLACE_HANGER);
                    }
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Performs one pick and returns a single-element list. The entry is Cancelled when nothing
        /// was picked, Failed when anything throws, and otherwise the rules found for the picked
        /// element.
        /// </summary>
        protected override List<SelectPlacementRulesResult> SelectRules()
        {
            try
            {
                // Passes the first group's element ids, or the pre-selected elements when no group
                // exists, as the pre-picked group. The call also sets the clicked point and the
                // link instance, which is null for host elements.
                this.pickedMep = HangerUtils.PickMepPoint(
                                    this.runPlaceHangers.ActiveUIDoc,
                                    out this.pickedPoint,
                                    out this.selectionDocumentInstance,
                                    prePickedGalrinixGroup: this.groups?.FirstOrDefault()?.ElementIds?.Select(id => id.GetValue_Integer()).ToList() 
                                    ?? this.prePickedGalrinixGroup.Select(ppmg => ppmg.Id).Select(id => id.GetValue_Integer()).ToList()
                                    );

                if (this.pickedMep is null)
                {
                    return new List<SelectPlacementRulesResult> { SelectPlacementRulesResult.CreateCancelled() };
                }

                this.selection = new List<ElementId> { this.pickedMep.Id };
                // The selection becomes just the picked element, and that element's document (host
                // or link) becomes the document searched for rules.
                this.selectionDocument = this.pickedMep.Document;
                Document currentDocument = this.selectionDocument ?? this.runPlaceHangers.ActiveUIDoc.Document;

                // ToList hands the command object a separate copy, so the later widening of
                // this.selection does not change it.
                this.runPlaceHangers.UserSelection = this.selection.ToList();

                // BIM_Adhoc_2023_  Start
                if (this.CurrentHangerType == HangerRuleAssignment.MUlTIPLE)
                {
                    // For MUlTIPLE runs the selection widens to the whole group in the picked
                    // element's document. It falls back to the single pick when no group belongs
                    // to that document.
                    this.selection = this.groups?.FirstOrDefault(g => g.Document.Equals(currentDocument))?.ElementIds ?? this.selection;
                }
                // BIM_Adhoc_2023_  End

                return new List<SelectPlacementRulesResult> { this.GetRulesResult() };
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return new List<SelectPlacementRulesResult> { SelectPlacementRulesResult.CreateFailed() };
            }
        }

        /// <summary>
        /// Acts only when exactly one element is targeted. Rotation becomes DEFAULT in three cases:
        /// the picked point is at the center intersection of an element with more than two end
        /// connectors, the element is an angled elbow (which also sets IsRadius), or it is a
        /// fabrication rectangular elbow. No check resets a value, so with no match the settings
        /// keep their rotation.
        /// </summary>
        protected void AssignRotation(HangerSettings hangerSettings, IEnumerable<Element> validGalrinix)
        {
            if (validGalrinix.Count() == 1)
            {
                Element galrinix = validGalrinix.First();

                if (galrinix is null)
                {
                    return;
                }

                if (galrinix.GetConnectorsByType(ConnectorType.End).Count() > 2
                   && GeometryUtils.IsPointByCenterIntersection(galrinix.ExtractGeometryInstance(), this.pickedPoint, true))
                {
                    hangerSettings.Rotation = HangerFittingRotation.DEFAULT;
                }

                if (galrinix.IsElbow() && galrinix.IsAngled())
                {
                    hangerSettings.Rotation = HangerFittingRotation.DEFAULT;
                    hangerSettings.IsRadius = true;
                }

                if (galrinix.IsElbow() && galrinix.IsFabricationRectMep(true))
                {
                    hangerSettings.Rotation = HangerFittingRotation.DEFAULT;
                }
            }
        }

        /// <summary>
        /// Parameters are assigned only to placed items whose Hanger is a DirectShape; other items
        /// are skipped.
        /// </summary>
        protected void AssignParameters(List<IPlacedHanger> placedHangers)
        {
            foreach (IPlacedHanger placedHanger in placedHangers)
            {
                if (placedHanger.Hanger is DirectShape ds)
                {
                    ParametersAssignerManager.GetInstance().Assign(ds);
                }
            }
        }

        /// <summary>
        /// Keeps asking for picks until a pick is not Succeeded or a placement returns Failed. All
        /// placement transactions sit in one TransactionGroup. The group is assimilated at the end,
        /// or rolled back when RunPlacement throws, in which case the ghosting is reset and Failed
        /// is returned.
        /// </summary>
        protected Result StartPlacement()
        {
            Result result = Result.Succeeded;
            BradeLia.Revit.Controllers.ViewController viewController = null;
            using (TransactionGroup transactionGroup = new TransactionGroup(this.runPlaceHangers.ActiveUIDoc.Document, Constants.Transactions.QUICK_PLACE_HANGERS))
            {
                transactionGroup.Start();
                // For MUlTIPLE runs, the first group's elements are ghosted in the active view,
                // with the group's link instance passed along for linked models. The
                // ViewController is disposed after the loop.
                if (this.CurrentHangerType == HangerRuleAssignment.MUlTIPLE)
                {
                    SelectedGroup group = this.groups?.FirstOrDefault();
                    viewController = new BradeLia.Revit.Controllers.ViewController(this.runPlaceHangers.ActiveUIDoc, this.runPlaceHangers.ActiveUIDoc.ActiveGraphicalView, null, null, null);

                    if (group is not null)
                    {
                        viewController.VisibilityGhost(group.ElementIds.Select(eId=> group.Document.GetElement(eId)).ToList(), null, group.LinkInstance);
                    }
                }

                while (true)
                {
                    SelectPlacementRulesResult selectRulesResult = SelectRules().FirstOrDefault();
                    // Every path of SelectRules in this class returns a single-element list, so
                    // FirstOrDefault yields that entry.
                    if (selectRulesResult.Result != Result.Succeeded)
                    {
                        // A Cancelled pick maps to Succeeded, which makes ending the pick loop the
                        // normal way out; a Failed pick passes through as Failed.
                        result = selectRulesResult.Result == Result.Cancelled ? Result.Succeeded : selectRulesResult.Result;
                        break;
                    }

                    try
                    {
                        result = this.RunPlacement(selectRulesResult);
                        // A Cancelled placement (no rule found) does not stop the loop. When
                        // Failed stops it, the group is still assimilated, so hangers from earlier
                        // picks are kept.
                        if (result == Result.Failed)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                        viewController?.ResetGhost();
                        // Rolling back discards every transaction of the session, including
                        // hangers placed on earlier successful picks.
                        transactionGroup.RollBack();
                        return Result.Failed;
                    }
                }

                viewController?.Dispose();
                // Assimilate merges all transactions of the session into a single undo entry named
                // QUICK_PLACE_HANGERS.
                transactionGroup.Assimilate();
            }

            return result;
        }

        /// <summary>
        /// Method to select environment mode group
        /// </summary>
        /// <returns>Result</returns>
        protected Result SelectGalrinixGroup()
        {
            try
            {
                // A current selection becomes the group; with nothing selected, the user picks the
                // group through MepUtils.PickGalrinixLinked.
                this.prePickedGalrinixGroup =this.runPlaceHangers.ActiveUIDoc.GetSelectedElements(true);
                if (this.prePickedGalrinixGroup.Count == 0)
                {
                    this.groups = MepUtils.PickGalrinixLinked(this.runPlaceHangers.ActiveUIDoc, this.GalrinixGroupFilter);
                }
                else
                {
                    // Link instances are split off the selection. The remaining host elements are
                    // filtered into one host group, and each link adds its own group.
                    List<Element> linkedModels = this.prePickedGalrinixGroup.Where(e => e is RevitLinkInstance).ToList();

                    _= this.prePickedGalrinixGroup.RemoveAll(e => linkedModels.Contains(e));

                    MepFilter generalFilter = MepFilter.GetInstance(this.GalrinixGroupFilter);

                    List<ElementId> hostedGalrinixIds = this.prePickedGalrinixGroup.Where(e => generalFilter.AllowElement(e)).Select(e => e.Id).ToList();

                    // The message and the Cancelled return happen whenever no host element passes
                    // the filter, even when link instances were selected.
                    if (hostedGalrinixIds.Count == 0)
                    {
                        _ = BradeLiaMessageDlg.Show(
                                        Constants.UI.SBD_POPUP_TITLE,
                                        Constants.UI.NO_VALID_GALRINIX_PRIMARY_MESSAGE,
                                        Constants.UI.ERROR_TITLE,
                                        Constants.UI.NO_VALID_GALRINIX_SECONDARY_MESSAGE,
                                        null,
                                        Constants.UI.OK_TEXT,
                                        TextAlignment.Center);
                        return Result.Cancelled;
                    }

                    this.groups = new List<SelectedGroup>()
                    {
                        new SelectedGroup(
                            this.runPlaceHangers.ActiveUIDoc.Document,
                            null,
                            hostedGalrinixIds)
                    };

                    foreach (RevitLinkInstance linkedModel in linkedModels)
                    {
                        MepFilter filter = MepFilter.GetInstance(this.GalrinixGroupFilter, false);
                        Document document = linkedModel.GetLinkDocument();

                        // A selected link contributes every non-type element of its document that
                        // the filter allows, not only elements the user chose.
                        IEnumerable<Element> galrinixFiltered = new FilteredElementCollector(document)
                        .WhereElementIsNotElementType()
                        .Where(e => filter.AllowElement(e));

                        this.groups.Add(
                        new SelectedGroup(
                            document,
                            linkedModel,
                            galrinixFiltered.Select(e => e.Id).ToList())
                            );
                    }
                }

                // This is reached for example when PickGalrinixLinked returns an empty list; an
                // empty group list cancels the command.
                if (this.groups.Count == 0)
                {
                    return Result.Cancelled;
                }

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Any exception from selecting, filtering or picking is logged and reported as
                // Failed.
                Log.Instance.Error(ex);
                return Result.Failed;
            }
        }
    }
}
