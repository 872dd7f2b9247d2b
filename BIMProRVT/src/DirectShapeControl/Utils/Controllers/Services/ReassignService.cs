/*
 * Changes which MEP elements a hanger DirectShape is assigned to. Each implementation of the
 * abstract ReassignService is exported through MEF with its own assignment type. A caller sets
 * Hanger before calling Assign or Unassign with an MEP element. Both implementations read the
 * hanger settings and pick the MEP elements to keep. They then refresh conditions through
 * HangerUtils, rebuild snapping and placement through HangerBuilderManager, and save the settings
 * back on the hanger.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Traverse;
using DirectShapeControl.Utils;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Traversal.Revit;
using Rules;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace DirectShapeControl.Utils.Controllers.Services
{
    internal abstract class ReassignService
    {
        public abstract HangerAssignmentTypes AssignmentType { get; }

        public abstract ReassignResult Assign(Element mep);
        public abstract ReassignResult Unassign(Element mep);

        /// <summary>
        /// Messages build up across Assign and Unassign calls. They are emptied only by ClearCache
        /// or by the duct warning path.
        /// </summary>
        protected System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

        public System.Collections.Generic.IEnumerable<string> Errors => this.errors;
        /// <summary>
        /// Must be set before Assign or Unassign, since both read it at once.
        /// </summary>
        public DirectShape Hanger { get; set; }

        protected ReassignService() { }

        public virtual void ClearCache()
        {
            this.errors.Clear();
        }
    }

    [Export(typeof(ReassignService))]
    internal class SingleHanger_ReassignService : ReassignService
    {
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;

        public SingleHanger_ReassignService() { }

        public override ReassignResult Assign(Element mep)
        {
            var hangerProperties = this.Hanger.ExtractHangerTransform();
            var snappingPoint = hangerProperties.Origin;

            // The given element is swapped for the piece of its connected run that lies nearest
            // the hanger origin. Only pieces whose GetLocationCurveLine is not null are
            // considered.
            mep = mep.TraverseConnectedAlongRun().Where(p => p.GetLocationCurveLine() != null)
                .GetNearestByLocationCurve(snappingPoint, Transform.CreateTranslation(XYZ.Zero), false);

            HangerSettings properties = this.Hanger.GetHangerProperties();
            var info = this.Hanger.GetDocumentInfo(properties);
            // A single hanger keeps only this one MEP, replacing any earlier assignment.
            properties.MepIds = new System.Collections.Generic.List<string>() { mep.UniqueId };
            properties = HangerUtils.RefreshConditionsSettings(this.Hanger, properties, new System.Collections.Generic.List<Element> { mep });

            Geometry.Hangers.HangerBuilderManager manager = new Geometry.Hangers.HangerBuilderManager(info.HangerDocument, Hanger, properties);
            manager.RefreshSnappingProperties(snappingPoint, new System.Collections.Generic.List<Element> { mep });
            var transform = manager.GetNewAlignedDirectShapeTransform(snappingPoint);
            // A null transform leaves the hanger where it is; the settings are still saved and
            // Success is returned.
            if (transform != null) Hanger.UpdateHanger(transform);

            Hanger.SetHangerProperties(properties);

            return ReassignResult.Success;
        }

        public override ReassignResult Unassign(Element mep)
        {
            HangerSettings properties = this.Hanger.GetHangerProperties();
            // Any match clears the whole list. If the element is not assigned, nothing is written
            // and Success is still returned.
            if (properties.MepIds.Contains(mep.UniqueId))
            {
                properties.MepIds = new System.Collections.Generic.List<string>();
                this.Hanger.SetHangerProperties(properties);
            }

            return ReassignResult.Success;
        }
    }

    [Export(typeof(ReassignService))]   
    internal class MultipleHanger_ReassignService : ReassignService
    {
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.MUlTIPLE;
        /// <summary>
        /// Holds the answer to the last-MEP dialog. Null means the user has not been asked yet;
        /// once set, the answer is reused for later calls until ClearCache.
        /// </summary>
        private bool? toDeleteLastMep = null;

        public MultipleHanger_ReassignService() { }

        public override ReassignResult Assign(Element mep)
        {
            var snappingPoint = this.Hanger.ExtractHangerTransform().Origin;

            mep = mep.TraverseConnectedAlongRun().Where(p => p.GetLocationCurveLine() != null)
                .GetNearestByLocationCurve(snappingPoint, Transform.CreateTranslation(XYZ.Zero), false);

            HangerSettings hangerProperties = this.Hanger.GetHangerProperties();
            HangerDocumentInfo documentInfo = this.Hanger.GetDocumentInfo(hangerProperties);

            System.Collections.Generic.List<string> uniqueIds = hangerProperties.MepIds.ToList();
            uniqueIds.Add(mep.UniqueId);

            // Duplicate ids collapse, so assigning an element that is already on the hanger
            // regroups the same run.
            var existingGalrinixRun = uniqueIds.Distinct()
                .Select(id => documentInfo.MepDocument.GetElement(id)).ToList();

            // Settings that implement IMultiHangerSettings supply their own rule; all other
            // settings use a clone of the default rule.
            var rule = (hangerProperties as IMultiHangerSettings)?.Rule ?? HangerAlignUtils.DefaultRule.Clone();
            // Before grouping, the snapping point is mapped through the inverse link transform
            // into the MEP document's coordinates.
            var ruleGroups = existingGalrinixRun.GroupByRules(rule, hangerProperties.IncludeInsulation.Value,
                documentInfo.GetRevitLinkTransform().Inverse.OfPoint(snappingPoint));

            // The combined run must form exactly one rule group. Example: a hanger on ducts A and
            // B is given duct C. If the rule puts A, B and C in one group, the hanger takes all
            // three. If C lands in a second group, the call logs and records the error and returns
            // Error with nothing saved.
            if (!ruleGroups.Any() || ruleGroups.Count() > 1)
            {
                string error = $"Can not add MEP {mep.Id.GetValue_Integer()} to hanger {Hanger.Id.GetValue_Integer()} group";
                Log.Instance.Error(error);
                this.errors.Add(error);

                this.ProcessCustomErrors(existingGalrinixRun, mep);
                return ReassignResult.Error;
            }

            var ruleGroup = ruleGroups.FirstOrDefault();

            System.Collections.Generic.List<Element> newGalrinixRun = ruleGroup.AllGalrinix.ToList();
            // The saved list comes from the group's members rather than the raw ids.
            hangerProperties.MepIds = newGalrinixRun.Select(p => p.UniqueId).ToList();
            hangerProperties = HangerUtils.RefreshConditionsSettings(this.Hanger, hangerProperties, newGalrinixRun);

            Geometry.Hangers.HangerBuilderManager manager = new Geometry.Hangers.HangerBuilderManager(documentInfo.HangerDocument, Hanger, hangerProperties);
            manager.RefreshSnappingProperties(snappingPoint, ruleGroup.AllGalrinix);

            var transform = manager.GetNewAlignedDirectShapeTransform(snappingPoint);
            if (transform != null) Hanger.UpdateHanger(transform);

            this.Hanger.SetHangerProperties(hangerProperties);

            return ReassignResult.Success;
        }

        public override ReassignResult Unassign(Element mep)
        {
            var snappingPoint = this.Hanger.ExtractHangerTransform().Origin;
            HangerSettings hangerProperties = this.Hanger.GetHangerProperties();
            HangerDocumentInfo documentInfo = this.Hanger.GetDocumentInfo(hangerProperties);

            if (hangerProperties.MepIds.Contains(mep.UniqueId))
            {
                // The id is removed before the empty check. If that MEP was the last one,
                // ProcessLastMep decides the outcome and nothing is saved here.
                hangerProperties.MepIds.Remove(mep.UniqueId);

                if (!hangerProperties.MepIds.Any())
                    return this.ProcessLastMep(mep);

                var rule = (hangerProperties as IMultiHangerSettings)?.Rule ?? HangerAlignUtils.DefaultRule.Clone();
                var existingGalrinixRun = hangerProperties.MepIds.Distinct().Select(id => documentInfo.MepDocument.GetElement(id));

                var ruleGroups = existingGalrinixRun.GroupByRules(rule, hangerProperties.IncludeInsulation.Value,
                    documentInfo.GetRevitLinkTransform().Inverse.OfPoint(snappingPoint));

                if (!ruleGroups.Any() || ruleGroups.Count() > 1)
                {
                    string error = $"Can not remove MEP {mep.Id.GetValue_Integer()} from hanger {Hanger.Id.GetValue_Integer()} group";
                    Log.Instance.Error(error);
                    this.errors.Add(error);

                    return ReassignResult.Error;
                }

                var ruleGroup = ruleGroups.FirstOrDefault();

                System.Collections.Generic.List<Element> newGalrinixRun = ruleGroup.AllGalrinix.ToList();
                hangerProperties = HangerUtils.RefreshConditionsSettings(this.Hanger, hangerProperties, newGalrinixRun);

                Geometry.Hangers.HangerBuilderManager manager = new Geometry.Hangers.HangerBuilderManager(documentInfo.HangerDocument, Hanger, hangerProperties);
                // Snapping is rebuilt at the midpoint between the extreme edges of the remaining
                // group. The new transform is still computed from the hanger's current origin.
                manager.RefreshSnappingProperties(ruleGroup.ComputeMidpointBetweenExtremeEdges(hangerProperties.IncludeInsulation.GetValueOrDefault()), newGalrinixRun);

                var transform = manager.GetNewAlignedDirectShapeTransform(snappingPoint);
                if (transform != null) Hanger.UpdateHanger(transform);

                // MepIds keeps the remaining ids; only the conditions and the geometry come from
                // the group.
                this.Hanger.SetHangerProperties(hangerProperties);
            }

            return ReassignResult.Success;
        }

        public override void ClearCache()
        {
            base.ClearCache();
            // Reset so that the next batch of unassignments asks the user again.
            this.toDeleteLastMep = null;
        }

        /// <summary>
        /// When the added element, or any element already on the hanger, passes the duct filter,
        /// the recorded errors are dropped and the user sees a warning box instead. The caller
        /// still receives Error.
        /// </summary>
        private void ProcessCustomErrors(System.Collections.Generic.IEnumerable<Element> existingGalrinixRun, Element mepToAdd)
        {
            var mepFilter = Galrinix.Revit.Filters.MepFilter.GetInstance(HangerRuleAssignment.DUCTS, false);
            if (mepFilter.AllowElement(mepToAdd) || existingGalrinixRun.Any(mep => mepFilter.AllowElement(mep)))
            {
                this.errors.Clear();
                MessageBox.Show(Static.Constants.UI.DUCT_ASSIGN_WARNING_MESSAGE, Static.Constants.UI.DUCT_ASSIGN_WARNING_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private ReassignResult ProcessLastMep(Element mep)
        {
            // Returns Cancel at once for linked GalriNix: no dialog, and the hanger and its settings
            // stay as they were.
            if (mep.Document.IsLinked)
                //performance - do not show dialog for linked GalriNix
                return ReassignResult.Cancel;

            // Only the first last-MEP case in a batch shows the dialog. The OK or Cancel answer
            // then applies to every later case until ClearCache.
            if (!this.toDeleteLastMep.HasValue)
            {
                var result = MessageBox.Show(Static.Constants.UI.DISSOCIATE_LAST_MEP_CONFIRMATION, Static.Constants.UI.CONFIRMATION_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Question);

                this.toDeleteLastMep = result == MessageBoxResult.OK;
            }

            if (this.toDeleteLastMep.Value)
            {
                //disassociate hanger and MEP
                var property = HangerParametersUtils.GetAlignedProperties(mep, this.Hanger.GetDocumentInfo(null));
                // The hanger's unique id is taken out of the MEP's aligned list, and the list is
                // written back before the hanger element is deleted from the MEP's document.
                var ids = property.AlignedDirectShapesUniqueId;
                ids.Remove(this.Hanger.UniqueId);
                HangerParametersUtils.SetAlignedProperties(mep, new AlignedModel(ids));

                //delete hanger
                mep.Document.Delete(this.Hanger.Id);
                return ReassignResult.Success;
            }

            // On Cancel no settings were saved, so the hanger keeps this MEP in its list.
            return ReassignResult.Cancel;
        }
    }
}
