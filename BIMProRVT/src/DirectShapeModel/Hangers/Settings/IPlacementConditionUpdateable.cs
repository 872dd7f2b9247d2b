/*
 * Settings that can update themselves from a hanger placement rules condition.
 */
using DirectShapeControl.Model.Rules;

namespace DirectShapeModel.Hangers.Settings;

public interface IPlacementConditionUpdateable
{
    public void UpdateByCondition(HangerPlacementRulesCondition condition);
}
