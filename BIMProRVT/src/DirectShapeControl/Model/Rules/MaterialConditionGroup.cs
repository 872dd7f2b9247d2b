/*
 * Pairs a list of placement-rules conditions with a list of elements. Both references are kept as
 * passed and can't be replaced, though the lists themselves stay mutable.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Model.Rules
{
    public class MaterialConditionGroup
    {
        public List<HangerPlacementRulesCondition> Conditions { get; }

        public List<Element> Galrinix { get; }

        public MaterialConditionGroup(List<HangerPlacementRulesCondition> conditions, List<Element> galrinix)
        {
            Conditions = conditions;
            Galrinix = galrinix;
        }
    }
}
