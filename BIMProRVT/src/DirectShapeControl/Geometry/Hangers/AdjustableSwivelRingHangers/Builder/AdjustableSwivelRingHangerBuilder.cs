/*
 * Builds adjustable swivel ring hangers. Assigning Settings picks the composed variant whose type
 * matches the settings, hands that variant the settings and clears the snapped MEP. Settings
 * therefore has to be assigned before the getter, monoRodHanger or getRodCenter are used, because
 * all three go through the selected hanger.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Settings;

namespace DirectShapeControl.Geometry.Hangers.AdjustableSwivelRingHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class AdjustableSwivelRingHangerBuilder : MonoRodHangerBuilder
    {
        /// <summary>
        /// As a static initializer, this runs once when the class is first used, and every builder
        /// instance shares the result. ToList queries the composition container only once.
        /// </summary>
        private static readonly IEnumerable<AdjustableSwivelRingHanger> _hangers = Composition.CompositionContainer.GetExportedValues<AdjustableSwivelRingHanger>().ToList();
        private AdjustableSwivelRingHanger hanger;

        public override HangerTypes HangerShape => HangerTypes.ADJUSTABLE_SWIVEL_RING;

        public override HangerSettings Settings
        {
            get => hanger.Properties;
            set
            {
                AdjustableSwivelRingHangerSettings props = value as AdjustableSwivelRingHangerSettings;
                hanger = _hangers.FirstOrDefault(h => h.AdjustableSwivelRingHangerType == props.AdjustableSwivelRingHangerType);
                hanger.Properties = props;
                // Cleared on every settings change so the base builder does not keep a snap made
                // under the previous variant or size.
                snappedMep = null;
            }
        }

        protected override MonoRodHanger monoRodHanger => hanger;


        protected override XYZ getRodCenter(XYZ center)
        {
            // The rod starts RodTakeOut above the hanger center. For example, a center at Z 10
            // with a take-out of 0.5 gives a rod center at Z 10.5.
            double rod = hanger.HangerDimensions.RodTakeOut.Value;
            return center + XYZ.BasisZ.Multiply(rod);
        }
    }
}
