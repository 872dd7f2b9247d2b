/*
 * Builds a square washer on a hanger rod. CreateGeometry validates the rod diameter, looks up the
 * catalogued square washer size and draws it through GeometryUtils in decimal feet. GetHeight
 * returns the thickness for stacking other parts.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hardware.HangerWashers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Hardware.HardwareDimensions;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Geometry.Hardware.HangerWashers
{
    [Export(typeof(IHangerWasherBuilder))]
    class SquareWasherBuilder : SquareWasher, IHangerWasherBuilder
    {
        public GeometryObject CreateGeometry(Transform transform, XYZ center, double rodDiameter)
        {
            ThrowIfDiameterIsNotValid(rodDiameter);

            var dimensions = SquareWasherDimensions.GetDimensionsBySize(rodDiameter);

            // The full side length is passed here, not a halved value as for the round parts.
            return GeometryUtils.CreateSquareWasher(transform, center,
                                                    dimensions.SideLength[LengthUnits.DecimalFeet],
                                                    dimensions.Thickness[LengthUnits.DecimalFeet]);
        }

        public double GetHeight(double rodDiameter)
        {
            return SquareWasherDimensions.GetDimensionsBySize(rodDiameter).Thickness[LengthUnits.DecimalFeet];
        }
    }
}
