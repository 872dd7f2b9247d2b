/*
 * Adds or removes one MEP element on a hanger that holds several elements, then recomputes the
 * hanger's conditions, snapping and aligned position. Both directions rebuild the full element set
 * and group it with GroupByRules, using the hanger's rule or a clone of the default rule. The
 * change is accepted only if the set forms exactly one rule group; otherwise it is logged and
 * added to errors. Removing the last element instead asks the user whether to delete the hanger,
 * remembering the answer in toDeleteLastMep until ClearCache.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Traverse;
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Traversal.Revit;
using Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DirectShapeControl.Static;
using System.Windows;

namespace DirectShapeControl.Utils.Controllers.Services
{
    [Export(typeof(ReassignService))]
    internal class MultipleHanger_ReassignService : ReassignService
    {
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.MUlTIPLE;

        /// <summary>
        /// Null until the user answers the last-element prompt, then true to delete the hanger or
        /// false to cancel. The answer persists across calls, so a batch of unassignments prompts
        /// only once.
        /// </summary>
        private bool? toDeleteLastMep;

        public override ReassignResult Assign(Element mep)
        {
            var hangerPoint = HangerUtils.ExtractHangerTransform(Hanger).Origin;
            // Replaces the picked element with the element of its connected run, among those with
            // a location line, that lies nearest the hanger origin; the zero translation applies
            // no offset.
            mep = Traversal.TraverseConnectedAlongRun(mep)
                .Where(p => p.GetLocationCurveLine() != null)
                .GetNearestByLocationCurve(hangerPoint, Transform.CreateTranslation(XYZ.Zero));
            var hangerSettings = Hanger.GetHangerProperties();
            var documentInfo = Hanger.GetDocumentInfo(hangerSettings);

            // A copy of the stored ids, so the loaded settings are only changed after grouping
            // succeeds.
            var mepIds = hangerSettings.MepIds.ToList();
            mepIds.Add(mep.UniqueId);
            // Distinct keeps an element already on the hanger from being counted twice when the
            // picked element is one of its existing GalriNix.
            var currentElementsToProcess = mepIds.Distinct()
                .Select(id => documentInfo.MepDocument.GetElement(id))
                .ToList();

            var currentRule = (hangerSettings as IMultiHangerSettings)?.Rule ?? HangerAlignUtils.DefaultRule.Clone();
            // The hanger origin is mapped into the MEP document's coordinates with the inverse
            // link transform before grouping.
            var ruleGroups = TraverseGroupingUtils.GroupByRules(
                currentElementsToProcess,
                currentRule,
                hangerSettings.IncludeInsulation.Value,
                documentInfo.GetRevitLinkTransform().Inverse.OfPoint(hangerPoint));

            // The new set must form exactly one rule group; none or several means these GalriNix
            // cannot share one hanger, and the settings are left unchanged.
            if (ruleGroups.Any() == false
                || ruleGroups.Count() > 1)
            {
                var message = $"Can not add MEP {mep.Id.GetValue_Integer()} to hanger {Hanger.Id.GetValue_Integer()} group";
                BradeLia.Logging.Log.Instance.Error(message);
                errors.Add(message);

                // When ducts are involved, the logged errors are replaced by a warning dialog.
                ProcessCustomErrors(currentElementsToProcess, mep);
                return ReassignResult.Error;
            }

            var ruleGroup = ruleGroups.FirstOrDefault();
            var toProcess = ruleGroup.AllGalrinix.ToList();

            // The stored ids become the group's own elements rather than the mepIds list built
            // above.
            hangerSettings.MepIds = toProcess.Select(p => p.UniqueId).ToList();
            hangerSettings = HangerUtils.RefreshConditionsSettings(Hanger, hangerSettings, toProcess);

            var manager = new HangerBuilderManager(
                documentInfo.HangerDocument,
                Hanger,
                hangerSettings
            );
            // Snapping is refreshed around the current hanger origin; when no aligned transform is
            // returned, the hanger keeps its placement but the new settings are still saved.
            manager.RefreshSnappingProperties(hangerPoint, ruleGroup.AllGalrinix);
            var alignedTransform = manager.GetNewAlignedDirectShapeTransform(hangerPoint);
            if(alignedTransform != null)
            {
                HangerUtils.UpdateHanger(Hanger, alignedTransform);
            }

            Hanger.SetHangerProperties(hangerSettings);

            return ReassignResult.Success;
        }

        public override ReassignResult Unassign(Element mep)
        {
            var hangerPoint = HangerUtils.ExtractHangerTransform(Hanger).Origin;
            var hangerSettings = Hanger.GetHangerProperties();
            var documentInfo = Hanger.GetDocumentInfo(hangerSettings);

            // An element not on the hanger counts as already removed.
            if (hangerSettings.MepIds.Contains(mep.UniqueId) == false)
            {
                return ReassignResult.Success;
            }

            // Only the loaded copy changes, and nothing is saved until SetHangerProperties at the
            // end, so an error return leaves the stored settings as they were.
            hangerSettings.MepIds.Remove(mep.UniqueId);

            if (hangerSettings.MepIds.Any() == false)
            {
                // With no elements left, ProcessLastMep either deletes the hanger or cancels.
                return ProcessLastMep(mep);
            }

            var currentRule = (hangerSettings as IMultiHangerSettings)?.Rule ?? HangerAlignUtils.DefaultRule.Clone();
            var currentElementsToProcess = hangerSettings.MepIds.Distinct()
                .Select(id => documentInfo.MepDocument.GetElement(id));

            var ruleGroups = TraverseGroupingUtils.GroupByRules(
                currentElementsToProcess,
                currentRule,
                hangerSettings.IncludeInsulation.Value,
                documentInfo.GetRevitLinkTransform().Inverse.OfPoint(hangerPoint));

            if (ruleGroups.Any() == false
                || ruleGroups.Count() > 1)
            {
                var message = $"Can not remove MEP {mep.Id.GetValue_Integer()} from hanger {Hanger.Id.GetValue_Integer()} group";
                BradeLia.Logging.Log.Instance.Error(message);
                errors.Add(message);
                return ReassignResult.Error;
            }

            var ruleGroup = ruleGroups.FirstOrDefault();
            var toProcess = ruleGroup.AllGalrinix.ToList();

            hangerSettings = HangerUtils.RefreshConditionsSettings(Hanger, hangerSettings, toProcess);
            
            var manager = new HangerBuilderManager(
                documentInfo.HangerDocument,
                Hanger,
                hangerSettings
            );
            // Unlike Assign, snapping is centred on the midpoint between the remaining group's
            // extreme edges, with insulation counted when it is enabled.
            manager.RefreshSnappingProperties(ruleGroup.ComputeMidpointBetweenExtremeEdges(hangerSettings.IncludeInsulation.GetValueOrDefault()), toProcess);
            var alignedTransform = manager.GetNewAlignedDirectShapeTransform(hangerPoint);
            if (alignedTransform != null)
            {
                HangerUtils.UpdateHanger(Hanger, alignedTransform);
            }

            Hanger.SetHangerProperties(hangerSettings);
            return ReassignResult.Success;
        }

        public override void ClearCache()
        {
            base.ClearCache();
            // Also forgets the last-element answer, so the next removal of a last element asks
            // again.
            toDeleteLastMep = null;
        }

        private void ProcessCustomErrors(IEnumerable<Element> existingGalrinixRun, Element mepToAdd)
        {
            // Clears the collected errors and shows the duct warning when the added element or any
            // element in the run passes the duct MEP filter.
            var filter = Galrinix.Revit.Filters.MepFilter.GetInstance(HangerRuleAssignment.DUCTS, false);
            if (filter.AllowElement(mepToAdd) || existingGalrinixRun.Any(mep => filter.AllowElement(mep)))
            {
                errors.Clear();
                MessageBox.Show(
                      Constants.UI.DUCT_ASSIGN_WARNING_MESSAGE,
                      Constants.UI.DUCT_ASSIGN_WARNING_TITLE,
                      MessageBoxButton.OK,
                      MessageBoxImage.Warning
                      );
            }
        }

        private ReassignResult ProcessLastMep(Element mep)
        {
            // An element from a linked document cancels the operation without prompting.
            if (mep.Document.IsLinked)
            {
                return ReassignResult.Cancel;
            }

            // Ask only once if dettach hanger from mep or delete hanger
            if (toDeleteLastMep == null)
            {
                var res = MessageBox.Show(
                        Constants.UI.DISSOCIATE_LAST_MEP_CONFIRMATION,
                        Constants.UI.CONFIRMATION_TITLE,
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Question);
                toDeleteLastMep = res == MessageBoxResult.OK;
            }

            // Perform action
            if (toDeleteLastMep.Value)
            {
                // Removes this hanger's UniqueId from the element's aligned-hanger list before
                // deleting the hanger, so the element keeps no reference to it.
                var mepHangerProps = mep.GetAlignedProperties(Hanger.GetDocumentInfo(null));
                var ids = mepHangerProps.AlignedDirectShapesUniqueId;
                ids.Remove(Hanger.UniqueId);

                mep.SetAlignedProperties(new AlignedModel(ids));
                mep.Document.Delete(Hanger.Id);
            }
            else
            {
                return ReassignResult.Cancel;
            }

            return ReassignResult.Success;
        }
    }
}
