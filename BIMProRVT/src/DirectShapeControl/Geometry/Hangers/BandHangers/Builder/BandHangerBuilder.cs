/*
 * Builds band hangers. Assigning Settings selects the composed BandHanger variant whose
 * BandHangerType matches the settings, passes it the settings and resets the snapped MEP. The
 * selected variant then supplies the dimensions and geometry to the mono-rod base builder.
 */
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

namespace DirectShapeControl.Geometry.Hangers.BandHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class BandHangerBuilder : MonoRodHangerBuilder
    {
        /// <summary>
        /// Filled once per process at type initialization and shared by all builders.
        /// </summary>
        private static readonly IEnumerable<BandHanger> _hangers = Composition.CompositionContainer.GetExportedValues<BandHanger>().ToList();
        private BandHanger hanger;

        public override HangerTypes HangerShape => HangerTypes.BAND;

        public override HangerSettings Settings
        {
            get => hanger.Properties;
            set
            {
                BandHangerSettings props = value as BandHangerSettings;
                hanger = _hangers.FirstOrDefault(h => h.BandHangerType == props.BandHangerType);
                hanger.Properties = props;
                snappedMep = null;
            }
        }

        protected override MonoRodHanger monoRodHanger => hanger;

        protected override XYZ getRodCenter(XYZ center)
        {
            // The rod center is the hanger center raised by RodTakeOut along Z.
            double rod = hanger.HangerDimensions.RodTakeOut.Value;
            return center + XYZ.BasisZ.Multiply(rod);
        }
    }
}
