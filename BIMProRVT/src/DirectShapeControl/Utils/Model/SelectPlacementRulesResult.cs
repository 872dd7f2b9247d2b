/*
 * Carries the outcome of choosing hanger placement rules: the selected rules, run mode, spacing,
 * assignment type, tier strut and rod attachment settings, and a Revit Result. The public
 * constructors derive Result from whether rules is null. The factory methods build results with no
 * rules that are marked succeeded, cancelled or failed.
 */
using Autodesk.Revit.UI;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using Rules;
using System.Collections.Generic;

namespace DirectShapeControl.Utils.Model
{
    internal class SelectPlacementRulesResult
    {
        public IEnumerable<HangerPlacementRulesModel> Rules { get; private set; }

        public PlacementMethods RunMode { get; private set; }

        public SpacingOptions SpacingOptions { get; private set; }

        public HangerRuleAssignment HangerAssignmentType { get; private set; }

        public TierStrutAttachmentSettings TierStrutAttachmentSettings { get; private set; }

        /// <summary>
        /// Cancelled is the default, so the private parameterless constructor, and CreateCancelled
        /// through it, yield a cancelled result unless an initializer overrides it.
        /// </summary>
        public Result Result { get; private set; } = Result.Cancelled;

        public RodAttachmentSettings RodAttachmentSettings { get; private set; }

        /// <summary>
        /// Shorthand constructor: no spacing, default tier strut settings, and rods attached to the
        /// nearest structure with the constants' INVALID_GUID.
        /// </summary>
        public SelectPlacementRulesResult(IEnumerable<HangerPlacementRulesModel> rules, PlacementMethods runMode, HangerRuleAssignment hangerAssignmentType)
            : this(rules, runMode, SpacingOptions.None, hangerAssignmentType, new TierStrutAttachmentSettings(), new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, DirectShapeControl.Static.Constants.INVALID_GUID))
        {

        }

        public SelectPlacementRulesResult(
            IEnumerable<HangerPlacementRulesModel> rules, PlacementMethods runMode, SpacingOptions spacingOptions, HangerRuleAssignment hangerAssignmentType,
            TierStrutAttachmentSettings tierStrutAttachmentSettings, RodAttachmentSettings rodAttachmentSettings)
        {
            Rules = rules;

            RunMode = runMode;

            SpacingOptions = spacingOptions;

            HangerAssignmentType = hangerAssignmentType;

            TierStrutAttachmentSettings = tierStrutAttachmentSettings;

            // A null rules collection marks the result Failed; any non-null collection, even an
            // empty one, marks it Succeeded.
            Result = rules != null ? Result.Succeeded : Result.Failed;

            RodAttachmentSettings = rodAttachmentSettings;
        }


        private SelectPlacementRulesResult()
        {
        }

        /// <summary>
        /// Succeeded with Rules left null, which a caller can tell apart from CreateFailed only by
        /// Result.
        /// </summary>
        public static SelectPlacementRulesResult CreateEmpty()
        {
            return new SelectPlacementRulesResult() { Result = Result.Succeeded, SpacingOptions = SpacingOptions.None };
        }

        /// <summary>
        /// Relies on the Cancelled default of the Result property; every other property keeps its
        /// type default.
        /// </summary>
        public static SelectPlacementRulesResult CreateCancelled()
        {
            return new SelectPlacementRulesResult();
        }

        public static SelectPlacementRulesResult CreateFailed()
        {
            return new SelectPlacementRulesResult() { Result = Result.Failed };
        }
    }
}
