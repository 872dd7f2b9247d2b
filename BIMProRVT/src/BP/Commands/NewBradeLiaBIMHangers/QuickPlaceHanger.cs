/*
 * Lets the user place hangers one pick at a time. Each pick on an MEP element looks up the
 * placement rules that match it and groups the elements by the rules' conditions. It then places
 * DirectShape hangers at the picked point inside a transaction. RunMethod first collects a run
 * group when in MULTIPLE mode, then shows an options bar, suspends the hanger updater and calls
 * StartPlacement. StartPlacement repeats SelectRules and RunPlacement inside one transaction group
 * until the user stops picking. The calls share state through fields: SelectRules sets pickedMep,
 * pickedPoint, selection, selectionDocument and selectionDocumentInstance, and GetRulesResult,
 * RunPlacement and AssignRotation then read them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BP.Commands.NewBradeLiaBIMHangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Traverse;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.HangerRunUpdate;
using DirectShapeControl.Utils.Model;
using DirectShapeControl.Utils.Updaters;
using DirectShapeParameters;
using ObroLix.HELPERS;
using BRADELIA.WPF.Dialogs;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using HangerUtils = DirectShapeControl.Utils.HangerUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DirectShapeControl.Static;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Extends PlaceHanger by replacing its rule selection with a single point pick, so each pick
    /// places hangers only for the runs tied to the picked element.
    /// </summary>
    internal class QuickPlaceHanger : PlaceHanger
    {
        /// <summary>
        /// Point picked in active-document coordinates, set by SelectRules through PickMepPoint;
        /// hangers are placed at this point, while rule grouping uses an inverse-transformed copy
        /// when the pick was in a linked model.
        /// </summary>
        protected XYZ pickedPoint;
        /// <summary>
        /// Element under the last pick; it may belong to a linked document, in which case its
        /// Document becomes selectionDocument.
        /// </summary>
        protected Element pickedMep;

        /// <summary>
        /// Filter used when choosing the run group; subclasses may override it, otherwise it
        /// follows the command's hanger type.
        /// </summary>
        protected virtual Rules.HangerRuleAssignment GalrinixGroupFilter => CurrentHangerType;

        /// <summary>
        /// Elements already selected when the command started, with link instances removed;
        /// SelectRules falls back to their ids when groups has no first group.
        /// </summary>
        protected List<Element> prePickedGalrinixGroup = new List<Element>();

        public QuickPlaceHanger(IBIMProCommand bradeliaCommand_Revit, Rules.HangerRuleAssignment currentHangerType) : base(bradeliaCommand_Revit, currentHangerType)
        {
        }

        public override Result RunMethod()
        {
            Result result = Result.Succeeded;

            // Only MULTIPLE mode needs a run group up front; a cancelled or failed group pick ends
            // the command before the options bar or updater state is touched.
            if (CurrentHangerType == Rules.HangerRuleAssignment.MUlTIPLE)
            {
                result = SelectGalrinixGroup();

                if (result != Result.Succeeded)
                {
                    return result;
                }
            }

            // Put pop up
            EditAssignmentOptionBar optionBar = new EditAssignmentOptionBar(true, runPlaceHangers.Button.ToolTip);

            RibbonController.ShowOptionsBar(optionBar);

            try
            {
                // The updater stays off and creation mode stays on while the picks run; the
                // finally block restores update mode, re-enables the updater and hides the bar
                // even when StartPlacement throws.
                DirectShapeHangerUpdater.DisableUpdater();
                HangerRunUpdateManager.EnableCreationMode();
                result = StartPlacement();

                // A cancel on the options bar overrides whatever StartPlacement returned.
                if (optionBar.State == EditAssignmentOptionBarState.CANCEL)
                {
                    result = Result.Cancelled;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so result keeps the value it held
                // before the throw.
                Log.Instance.Error(e);
            }
            finally
            {
                HangerRunUpdateManager.EnableUpdateMode();
                RibbonController.HideOptionsBar();
                DirectShapeHangerUpdater.EnableUpdater();
            }

            return result;
        }

        protected virtual SelectPlacementRulesResult GetRulesResult()
        {
            // Rules are looked up in the picked element's document, which is the linked document
            // when the pick was in a link; the active document is used only when no pick document
            // is set.
            Document doc = selectionDocument ?? runPlaceHangers.ActiveUIDoc.Document;

            return HangerUtils.QuickPlaceHanger(
                runPlaceHangers.ActiveUIDoc,
                doc,
                selection,
                CurrentHangerType
            );
        }

        protected override Result RunPlacement(SelectPlacementRulesResult selectRulesResult)
        {
            // When no rule matched the pick, the user is told and Cancelled is returned;
            // StartPlacement treats that as a non-failure and asks for the next pick.
            if (!selectRulesResult.Rules.Any())
            {
                MessageBox.Show(Constants.UI.NONE_AUTO_DETECTED_RULE, Constants.UI.INFO_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);

                return Result.Cancelled;
            }

            PlacementRulesUtils placementRulesUtils = new PlacementRulesUtils(
                runPlaceHangers.ActiveUIDoc,
                selectionDocument ?? runPlaceHangers.ActiveUIDoc.Document,
                selection,
                true
            );

            //<alignHangers>
            List<Element> visitedGalrinix = new List<Element>();
            // Non-null only when the pick was in a linked instance; it maps pickedPoint into the
            // link's coordinates for grouping.
            Transform transform = (selectionDocumentInstance as Instance)?.GetTransform();
            foreach (HangerPlacementRulesModel rule in selectRulesResult.Rules)
            {
                // visitedGalrinix collects the elements already claimed by earlier rules and is
                // passed to GetGalrinixByRule for each later rule.
                Dictionary<Rules.HangerRuleAssignment, IEnumerable<Element>> validTaggedLinks = placementRulesUtils.GetGalrinixByRule(rule, selectRulesResult.RunMode, visitedGalrinix);
                // Only the entry for the result's assignment type is used; the other assignment
                // types returned for the rule are ignored.
                IEnumerable<Element> validGalrinix = validTaggedLinks[selectRulesResult.HangerAssignmentType];
                if (validGalrinix.Count() == 0)
                {
                    continue;
                }
                visitedGalrinix.AddRange(validGalrinix);

                // <Start> QuickPlaceHanger
                List<ConditionGroup> conditionGroups = new List<ConditionGroup>();
                // The grouped path runs only for MULTIPLE assignments whose picked element has a
                // location line; a picked element without one falls to the else branch, which
                // places against that element alone.
                if (selectRulesResult.HangerAssignmentType == Rules.HangerRuleAssignment.MUlTIPLE && validGalrinix.Any() && ElementLocation.GetLocationCurveLine(pickedMep) != null)
                {
                    List<HangerPlacementRulesCondition> conditions = PlacementRulesUtils.GetConditionsByGalrinix(rule, validGalrinix);
                    HangerPlacementRulesCondition combineConditions = PlacementRulesUtils.CombineConditions(conditions);
                    XYZ selectedPoint = transform != null ? transform.Inverse.OfPoint(pickedPoint) : pickedPoint;

                    // Elements are split into rule groups around the picked point, and only the
                    // group that contains the picked element, matched by integer id, is kept; if
                    // none contains it, conditionGroups stays empty and this rule places nothing.
                    RuleGroup ruleGroup = TraverseGroupingUtils.GroupByRules(
                            validGalrinix,
                            combineConditions.MultiHangersRules,
                            combineConditions.IncludeInsulation,
                            selectedPoint
                        )
                        .FirstOrDefault(group => group.AllGalrinix.Select(m => m.Id.GetValue_Integer()).Contains(pickedMep.Id.GetValue_Integer()));

                    if (ruleGroup != null)
                    {
                        validGalrinix = ruleGroup.AllGalrinix.ToList();
                        // The run list is narrowed to that group before conditions are combined,
                        // so both the hangers and the later rotation check only see runs grouped
                        // with the pick.
                        conditionGroups = TryCombineConditions(rule, conditions, validGalrinix, 10);

                        // The split step is applied three times in a row, each pass taking the
                        // previous pass's groups as input.
                        for (int i = 0; i < 3; i++)
                        {
                            conditionGroups = SplitConditionsByDuplicatedGalrinix(conditionGroups, rule);
                        }
                    }
                }
                else
                {
                    if (selectRulesResult.HangerAssignmentType == Rules.HangerRuleAssignment.MUlTIPLE && pickedMep != null)
                    {
                        validGalrinix = new List<Element> { pickedMep };
                    }
                    // Outside MULTIPLE mode, validGalrinix is whatever GetGalrinixByRule returned
                    // for this rule.
                    conditionGroups = GroupGalrinixByConditions(validGalrinix, rule, selectRulesResult.HangerAssignmentType);
                }
                // <End> QuickPlaceHanger

                foreach (ConditionGroup group in conditionGroups)
                {
                    // Empty groups are skipped, so no hanger and no transaction are created for
                    // them.
                    if (group.Galrinix.Any())
                    {
                        HangerSettings selectedHanger = GetHangerSettings(group.Condition, selectRulesResult);
                        selectedHanger.Conditions = group.SettingsConditions;
                        selectedHanger = HangerUtils.CleanMinNumberOfRuns(selectedHanger);
                        // Holds the link instance's UniqueId when the pick came from a linked
                        // model, and null otherwise.
                        selectedHanger.LinkedModel = (selectionDocumentInstance as Element)?.UniqueId;
                        // Rotation is checked against validGalrinix, the full run list, so group.Galrinix
                        // is not passed here.
                        AssignRotation(selectedHanger, validGalrinix);

                        // Each condition group gets its own transaction; StartPlacement's
                        // transaction group later merges them into one undo step.
                        TransactionUtils.WrapInTransaction(runPlaceHangers.ActiveUIDoc.Document, () =>
                        {
                            // <Start> QuickPlaceHanger
                            List<HangerWorksPro_Revit.HangerPlacement.IPlacedHanger> placedHangers = HangerWorksPro_Revit.HangerPlacement.HangerPlacer_DirectShapeHanger.PlaceHanger(runPlaceHangers.ActiveUIDoc.Document, pickedPoint, selectedHanger, group.Galrinix.ToList());
                            // <End> QuickPlaceHanger

                            AssignParameters(placedHangers);

                            // Set SnappingRequireUpdate to true
                            foreach (HangerWorksPro_Revit.HangerPlacement.IPlacedHanger placedHanger in placedHangers)
                            {
                                // Only DirectShape hangers get the flag; their properties are
                                // read, changed and written back as a whole.
                                DirectShape placedHangerDirectShape = placedHanger.Hanger as DirectShape;
                                if (placedHangerDirectShape != null)
                                {
                                    HangerSettings hangerProperitiesCurrent = HangerParametersUtils.GetHangerProperties(placedHangerDirectShape);

                                    hangerProperitiesCurrent.SnappingRequireUpdate = true;
                                    HangerParametersUtils.SetHangerProperties(placedHangerDirectShape, hangerProperitiesCurrent);
                                }

                            }


                            // Apply the cache for new hangers
                            HangerSettingsCache.Instance(runPlaceHangers.ActiveUIDoc.Document).ApplyCache();
                        }, Transactions.QUICK_PLACE_HANGER);
                    }
                }
            }
            //</alignHangers>
            return Result.Succeeded;
        }

        /// <summary>
        /// Performs one pick and turns it into a single rules result; a missed pick yields a
        /// cancelled result and any exception a failed one, and either ends StartPlacement's loop.
        /// </summary>
        protected override List<SelectPlacementRulesResult> SelectRules()
        {
            try
            {
                // <Start> QuickPlaceHanger: there is no first group actually, as we first select a Pipe.
                IEnumerable<ElementId> prePickedGalrinixGroupElementIds = groups?.FirstOrDefault()?.ElementIds
                                                                ?? prePickedGalrinixGroup.Select(ppmg => ppmg.Id);

                // pickedMep should be a single pipe
                pickedMep = HangerUtils.PickMepPoint(runPlaceHangers.ActiveUIDoc, out pickedPoint, out selectionDocumentInstance, prePickedGalrinixGroupElementIds.Select(id => id.GetValue_Integer()).ToList());
                // <End> QuickPlaceHanger

                if (pickedMep == null)
                {
                    return new List<SelectPlacementRulesResult> { SelectPlacementRulesResult.CreateCancelled() };
                }

                // At this point selection holds only the picked element, and UserSelection gets
                // this single-element copy, so UserSelection never includes the wider group.
                selection = new List<ElementId> { pickedMep.Id };

                // user selection can only be one element
                selectionDocument = pickedMep.Document;
                // pickedMep is non-null here, so this resolves to the picked element's document.
                Document currentDocument = selectionDocument ?? runPlaceHangers.ActiveUIDoc.Document;
                // <Start> QuickPlaceHanger
                runPlaceHangers.UserSelection = selection.ToList();

                if (CurrentHangerType == Rules.HangerRuleAssignment.MUlTIPLE)
                {
                    // In MULTIPLE mode the selection is widened to the chosen group from the same
                    // document as the pick; if no group matches, it stays the single picked
                    // element.
                    selection = groups?.FirstOrDefault(g => g.Document.Equals(currentDocument))?.ElementIds ?? selection;
                }
                // <End> QuickPlaceHanger

                return new List<SelectPlacementRulesResult> { GetRulesResult() };
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);

                return new List<SelectPlacementRulesResult> { SelectPlacementRulesResult.CreateFailed() };
            }
        }

        /// <summary>
        /// Acts only when exactly one run is in play. It resets the rotation to DEFAULT when that
        /// run has more than two end connectors and the pick hits its center intersection, or when
        /// it is a fabrication rectangular elbow; otherwise the rotation from the settings is left
        /// as is.
        /// </summary>
        protected void AssignRotation(HangerSettings hangerSettings, IEnumerable<Element> validGalrinix)
        {
            if (validGalrinix.Count() == 1)
            {

                Element validMep = validGalrinix.First();

                if (validMep == null)
                {
                    return;
                }

                if (Connectors.GetConnectorsByType(validMep, ConnectorType.End).Count() > 2 && GeometryUtils.IsPointByCenterIntersection(GeometryUtils.ExtractGeometryInstance(validMep), pickedPoint, true))
                {
                    hangerSettings.Rotation = HangerFittingRotation.DEFAULT;
                }
                //<RotateWithElbow>
                if (FormTypeExtensions_Revit.IsElbow(validMep) && Galrinix.Revit.Filters.MepFilter.IsFabricationRectMep(validMep))
                {
                    hangerSettings.Rotation = HangerFittingRotation.DEFAULT;
                }
                //</RotateWithElbow>
            }
        }

        // Assign Parameters for each of the placed hangers
        protected void AssignParameters(List<HangerWorksPro_Revit.HangerPlacement.IPlacedHanger> placedHangers)
        {
            // Non-DirectShape hangers are skipped; each DirectShape gets its parameters from the
            // shared assigner manager instance.
            foreach (HangerWorksPro_Revit.HangerPlacement.IPlacedHanger placedHanger in placedHangers)
            {
                DirectShape placedHangerDirectShape = placedHanger.Hanger as DirectShape;
                if (placedHangerDirectShape != null)
                {

                    DirectShapeParameters.ParametersAssignerManager parametersManager = DirectShapeParameters.ParametersAssignerManager.GetInstance();

                    parametersManager.Assign(placedHangerDirectShape);
                }
            }
        }

        protected Result StartPlacement()
        {
            Result result = Result.Succeeded;
            ViewController viewController = null;

            // All placement transactions of the session go into one transaction group, so the
            // whole pick session becomes a single undo step on Assimilate, or is discarded on
            // RollBack.
            using (TransactionGroup transactionGroup = new TransactionGroup(runPlaceHangers.ActiveUIDoc.Document, Transactions.QUICK_PLACE_HANGERS))
            {
                transactionGroup.Start();
                // In MULTIPLE mode the first chosen group is ghosted in the active view while
                // picking; ResetGhost undoes this on both the normal and the exception exit.
                if (CurrentHangerType == Rules.HangerRuleAssignment.MUlTIPLE)
                {
                    SelectedGroup group = groups.FirstOrDefault();
                    viewController = new ViewController(runPlaceHangers.ActiveUIDoc, runPlaceHangers.ActiveUIDoc.ActiveGraphicalView);
                    if (group != null)
                    {
                        viewController.VisibilityGhost(group.ElementIds.Select(eId => group.Document.GetElement(eId)).ToList(), revitLinkInstance: group.LinkInstance);
                    }
                }

                while (true)
                {
                    // Each iteration is one pick; the loop ends only when rule selection does not
                    // succeed or placement fails.
                    SelectPlacementRulesResult selectRulesResult = SelectRules().FirstOrDefault();
                    if (selectRulesResult.Result != Result.Succeeded)
                    {
                        // A cancelled pick is the normal way to stop picking, so it maps to
                        // Succeeded; Failed passes through unchanged.
                        result = selectRulesResult.Result == Result.Cancelled ? Result.Succeeded : selectRulesResult.Result;
                        break;
                    }

                    try
                    {
                        // A Cancelled result from RunPlacement, such as when no rule matched,
                        // keeps the loop going for another pick.
                        result = RunPlacement(selectRulesResult);

                        // Stop when the placement failed
                        if (result == Result.Failed)
                        {
                            break;
                        }
                        // it will continue to work if current selecion is not valid

                    }
                    catch (Exception e)
                    {
                        // Any exception rolls back the whole group, discarding every hanger placed
                        // in this session, and returns Failed.
                        Log.Instance.Error(e);
                        viewController?.ResetGhost();
                        transactionGroup.RollBack();
                        return Result.Failed;
                    }
                }

                viewController?.ResetGhost();
                // Reached after a cancel or a failed placement; hangers placed by earlier picks
                // are kept in either case.
                transactionGroup.Assimilate();
            }

            return result;
        }

        /// <summary>
        /// Fills groups for MULTIPLE mode, from the current selection when there is one and
        /// otherwise through an interactive pick that can include linked elements.
        /// </summary>
        protected Result SelectGalrinixGroup()
        {
            try
            {
                prePickedGalrinixGroup = ElementSelections.GetSelectedElements(runPlaceHangers.ActiveUIDoc, true);

                if (prePickedGalrinixGroup.Count == 0)
                {
                    groups = Galrinix.Revit.MepUtils.PickGalrinixLinked(runPlaceHangers.ActiveUIDoc, GalrinixGroupFilter, true);
                }
                else
                {
                    // Selected link instances are taken out of the element list; each one instead
                    // contributes every non-type element in its linked document that passes the
                    // filter.
                    List<Element> linkedModels = prePickedGalrinixGroup.Where(e => e is RevitLinkInstance).ToList();
                    prePickedGalrinixGroup.RemoveAll(linkedModels.Contains);

                    Galrinix.Revit.Filters.MepFilter generalFilter = Galrinix.Revit.Filters.MepFilter.GetInstance(GalrinixGroupFilter);

                    List<ElementId> selection = prePickedGalrinixGroup.Where(e => generalFilter.AllowElement(e)).Select(e => e.Id).ToList();
                    // Only the non-link elements are checked here, so a selection made only of
                    // link instances also ends here with Cancelled.
                    if (selection.Count == 0)
                    {
                        BradeLiaMessageDlg.Show(Constants.UI.DALRONO_POPUP_TITLE, Constants.UI.NO_VALID_GALRINIX_PRIMARY_MESSAGE, Constants.UI.ERROR_TITLE,
                        Constants.UI.NO_VALID_GALRINIX_SECONDARY_MESSAGE, null, Constants.UI.OK_TEXT, TextAlignment.Center);

                        return Result.Cancelled;
                    }

                    // The host group is added first, so it is the group StartPlacement ghosts and
                    // SelectRules uses first.
                    groups = new List<SelectedGroup> { new SelectedGroup(runPlaceHangers.ActiveUIDoc.Document, null, selection) };

                    foreach (RevitLinkInstance linkInstance in linkedModels)
                    {
                        Galrinix.Revit.Filters.MepFilter filter = Galrinix.Revit.Filters.MepFilter.GetInstance(GalrinixGroupFilter, false);

                        // linkInstance should be NULL when target document == runHangerPlacementRules.ActiveUIDoc.Document    
                        Document targetDocument = linkInstance.GetLinkDocument();
                        // If QuickPlaceHanger is called, linkInstance will not be NULL
                        IEnumerable<Element> galrinix = new FilteredElementCollector(targetDocument).WhereElementIsNotElementType().Where(e => filter.AllowElement(e));

                        groups.Add(new SelectedGroup(targetDocument, linkInstance, galrinix.Select(e => e.Id).ToList()));
                    }
                }
                // An empty result from the interactive pick cancels the command.
                if (groups.Count == 0)
                {
                    return Result.Cancelled;
                }

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                // Errors are logged and reported as Failed, which makes RunMethod return before
                // any placement starts.
                return Result.Failed;
            }
        }
    }
}
