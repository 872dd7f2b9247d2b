/*
 * Groups one placement-rules condition with its settings conditions and a set of elements;
 * subclasses can widen Conditions.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Model.Rules
{
    internal class ConditionGroup
    {
        /// <summary>
        /// condition to search for in the Galrinix
        /// </summary>
        internal HangerPlacementRulesCondition Condition { get; private set; }

        /// <summary>
        /// gets the main condition and any combined conditions
        /// </summary>
        public virtual List<HangerPlacementRulesCondition> Conditions
        {
            get
            {
                // A new single-item list is built on each get, so edits to it are lost.
                return new List<HangerPlacementRulesCondition> { Condition };
            }
        }

        internal List<HangerSettingsConditions> SettingsConditions { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one can be replaced after construction.
        /// </summary>
        internal IEnumerable<Element> Galrinix { get; set; }

        public ConditionGroup(HangerPlacementRulesCondition condition, List<HangerSettingsConditions> settingsConditions, IEnumerable<Element> galrinix)
        {
            // Calls TrySetValuesForEmptyProperties on the caller's condition before storing it, so
            // that object may change. A null condition fails here with NullReferenceException.
            condition.TrySetValuesForEmptyProperties();

            Condition = condition;
            Galrinix = galrinix;
            SettingsConditions = settingsConditions;
        }
    }
}
