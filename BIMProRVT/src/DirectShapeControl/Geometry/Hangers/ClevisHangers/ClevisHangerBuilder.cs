/*
 * Builds clevis hangers. Assigning Settings selects the composed ClevisHanger whose Type matches
 * the settings and clears the snapped MEP. The rod center is raised by the take-out plus half the
 * gap between the clevis and the MEP.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.ClevisHangers
{
    [Export(typeof(HangerBuilder))]
    public class ClevisHangerBuilder : MonoRodHangerBuilder
    {
        private static readonly IEnumerable<ClevisHanger> _hangers = Composition.CompositionContainer.GetExportedValues<ClevisHanger>().ToList();
        protected ClevisHanger hanger;

        public override HangerTypes HangerShape => HangerTypes.CLEVIS;

        public override HangerSettings Settings
        {
            get => hanger.Properties;
            set
            {
                ClevisHangerSettings props = value as ClevisHangerSettings;
                hanger = _hangers.FirstOrDefault(h => h.Type == props.Type);
                hanger.Properties = props;
                snappedMep = null;
            }
        }

        protected override MonoRodHanger monoRodHanger => hanger;

        protected override XYZ getRodCenter(XYZ center)
        {
            ClevisHangerDimensions sizes = hanger.HangerDimensions as ClevisHangerDimensions;
            // width is the footer's inner diameter, 2·(C − B), minus the MEP size. For example, C
            // − B = 3 and MepSize 4 give width 2, so the rod center sits RodTakeOut + 1 above the
            // center.
            double width = (sizes.C - sizes.B).Value * 2 - hanger.Properties.MepSize;
            double height = sizes.RodTakeOut.Value;
            return center + XYZ.BasisZ.Multiply(height + width / 2);
        }
    }
}
