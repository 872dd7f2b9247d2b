/*
 * Builds split-ring strap hangers hung from two rods by picking the exported hanger variant that
 * matches the incoming settings, then placing each rod end. Assigning Settings selects the
 * variant, hands it the properties and clears snappedMep. twoRodsHanger passes the chosen variant
 * to the base builder, which asks getRodCenter for each rod. Settings must be assigned before the
 * getter or getRodCenter is used, because hanger starts null.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.Hardware.HangerWashers.Management;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Geometry.Hangers.SplitRingStrapHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class SplitRingStrapHangerBuilder : TwoRodsSinglePipeHangerBuilder
    {
        /// <summary>
        /// Static, so every builder shares these instances, and assigning Settings replaces the
        /// chosen instance's Properties for all of them.
        /// </summary>
        private static readonly IEnumerable<SplitRingStrapHanger> _hangers;
        private SplitRingStrapHanger hanger;

        public override HangerTypes HangerShape => HangerTypes.SPLIT_RING_STRAP;

        public override HangerSettings Settings
        {
            get => hanger.Properties;
            set
            {
                var props = value as SplitRingStrapHangerSettings;
                // The value must be a SplitRingStrapHangerSettings whose type has an exported
                // variant; otherwise props or hanger is null and this line or the next throws.
                hanger = _hangers.FirstOrDefault(h => h.SplitRingStrapHangerType == props.SplitRingStrapHangerType);
                hanger.Properties = props;
                snappedMep = null;
            }
        }

        protected override TwoRodsSinglePipeHanger twoRodsHanger => hanger;

        static SplitRingStrapHangerBuilder()
        {
            _hangers = Composition.CompositionContainer.GetExportedValues<SplitRingStrapHanger>().ToList();
        }

        /// <summary>
        /// The first rod goes to -X and the second to +X, each with its own rod diameter for the
        /// washer height. Z rises over the material, nut and washer stack, then drops by
        /// BottomOffset.
        /// </summary>
        protected override XYZ getRodCenter(XYZ center, bool isFirstRod)
        {
            double matThickness = hanger.HangerDimensions.MaterialThickness[LengthUnits.DecimalFeet];
            // The nut height of three material thicknesses matches the nut stack built in
            // DefaultSplitRingStrapHanger.
            double boltHeight = matThickness * 3;

            var hangerWasherBuilder = HangerWasherBuilderManager.GetInstance().GetHangerWasherGeometryByName("Flat Washer");

            if (isFirstRod)
            {
                double washerHeight = hangerWasherBuilder.GetHeight(hanger.Properties.Rod.Diameter);

                // For example, with SideRodOffset 0.5, matThickness 0.01, washer 0.01 and
                // BottomOffset 0.1 (decimal feet), the rise is 0.01 + 0.03 + 0.01 = 0.05, so the
                // first rod sits at center + (-0.5, 0, -0.05).
                return center - XYZ.BasisX.Multiply(twoRodsHanger.HangerDimensions.SideRodOffset[LengthUnits.DecimalFeet]) +
                               XYZ.BasisZ.Multiply(matThickness + boltHeight + washerHeight) -
                               XYZ.BasisZ.Multiply(twoRodsHanger.HangerDimensions.BottomOffset[LengthUnits.DecimalFeet]);
            }
            else
            {
                double washerHeight = hangerWasherBuilder.GetHeight(hanger.Properties.SecondRod.Diameter);
                return center + XYZ.BasisX.Multiply(twoRodsHanger.HangerDimensions.SideRodOffset[LengthUnits.DecimalFeet]) +
                               XYZ.BasisZ.Multiply(matThickness + boltHeight + washerHeight) -
                               XYZ.BasisZ.Multiply(twoRodsHanger.HangerDimensions.BottomOffset[LengthUnits.DecimalFeet]);
            }
        }
    }
}
