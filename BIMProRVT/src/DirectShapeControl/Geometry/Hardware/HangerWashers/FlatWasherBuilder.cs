/*
 * Builds a flat washer on a hanger rod. CreateGeometry validates the rod diameter, reads the
 * catalogued flat washer dimensions and draws the washer through GeometryUtils in decimal feet.
 * GetHeight gives the washer thickness for the same diameter, so callers can place a nut on top of
 * the washer.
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
    class FlatWasherBuilder : FlatWasher, IHangerWasherBuilder
    {
        public GeometryObject CreateGeometry(Transform transform, XYZ center, double rodDiameter)
        {
            ThrowIfDiameterIsNotValid(rodDiameter);

            var dimensions = FlatwasherDimensions.GetDimensionsBySize(rodDiameter);

            return GeometryUtils.CreateFlatWasher(transform, center,
                                                  dimensions.OutherRadius[LengthUnits.DecimalFeet] / 2,
                                                  dimensions.Thickness[LengthUnits.DecimalFeet]);
        }

        public double GetHeight(double rodDiameter)
        {
            // This is the same thickness value used to build the solid, so stacked parts meet its
            // face.
            return FlatwasherDimensions.GetDimensionsBySize(rodDiameter).Thickness[LengthUnits.DecimalFeet];
        }
    }
}
