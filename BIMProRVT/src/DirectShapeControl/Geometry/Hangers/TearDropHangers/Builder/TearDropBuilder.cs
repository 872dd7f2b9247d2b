/*
 * Builder for tear drop hangers that picks which exported TearDropHanger to use from the settings
 * it receives and says where its single rod meets the hanger. The mono-rod base class reaches the
 * chosen hanger through monoRodHanger. All builder instances share one static list of hanger
 * objects, so the hanger picked by one setter call is the same object another builder would pick
 * for that type.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Geometry.Hangers.TearDropHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class TearDropBuilder : MonoRodHangerBuilder
    {
        /// <summary>
        /// Filled once by the static constructor with every TearDropHanger export from the
        /// composition container.
        /// </summary>
        private static readonly IEnumerable<TearDropHanger> _hangers;
        private TearDropHanger hanger;

        public override HangerTypes HangerShape => HangerTypes.TEAR_DROP;

        public override HangerSettings Settings
        {
            get => hanger.Properties;
            set
            {
                var props = value as TearDropHangerSettings;
                // Takes the first hanger whose type matches; if none matches, hanger is null and
                // the next line throws.
                hanger = _hangers.FirstOrDefault(h => h.TearDropHangerType == props.TearDropHangerType);
                hanger.Properties = props;
                // New settings clear the snapped MEP so it has to be found again for the new
                // configuration.
                snappedMep = null;
            }
        }

        protected override MonoRodHanger monoRodHanger => hanger;

        static TearDropBuilder()
        {
            _hangers = Composition.CompositionContainer.GetExportedValues<TearDropHanger>().ToList();
        }

        protected override XYZ getRodCenter(XYZ center)
        {
            double arcStartX = hanger.HangerDimensions.RodTakeOut.Value;
            double materialThickness = hanger.HangerDimensions.MaterialThickness.Value;
            double nutOffset = new Length("0' 2\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];
            double rodDiameter = hanger.Properties.Rod.Diameter;

            // The rod point is raised by rodTakeOut + thickness + rodDiameter/2 − 2 in. For a
            // takeout of 0.5, a thickness of 0.02 and a diameter of 0.03125, that is 0.5 + 0.02 +
            // 0.0156 − 0.1667 ≈ 0.369 above center.
            return center + XYZ.BasisZ.Multiply(arcStartX) + new XYZ(0, 0, materialThickness + rodDiameter / 2 - nutOffset);
        }
    }
}
