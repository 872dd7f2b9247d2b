/*
 * A condition group whose Conditions come from a list supplied by the caller. The base constructor
 * still prepares and stores the main condition, settings and elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Model.Rules
{
    internal class CombinedConditionGroup : ConditionGroup
    {
        /// <summary>
        /// Returns the stored list itself, not a copy. The main condition appears in it only if the
        /// caller included it.
        /// </summary>
        public override List<HangerPlacementRulesCondition> Conditions => CombinedConditions;

        internal List<HangerPlacementRulesCondition> CombinedConditions { get; private set; }

        public CombinedConditionGroup(
            HangerPlacementRulesCondition condition,
            List<HangerSettingsConditions> settingsConditions,
            IEnumerable<Element> galrinix,
            List<HangerPlacementRulesCondition> combinedConditions) :
            base(condition, settingsConditions, galrinix)
        {
            CombinedConditions = combinedConditions;
        }
    }
}
