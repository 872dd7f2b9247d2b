/*
 * Internal settings for placing multiple hangers: a placement rule, a list of trapezes, a strut
 * value and MEP grouping settings.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using System.Collections.Generic;

namespace DirectShapeControl.Model.Hangers
{
    internal interface IMultiHangerSettings
    {
        #region Properties
        DirectHangerPlacementRuleModel Rule { get; set; }
        List<TrapezeModel> Trapezes { get; set; }
        double Strut { get; set; }
        MepGroupSettings MepGroupSettings { get; set; }
        #endregion
    }
}
