/*
 * Builds a hex nut on a hanger rod. CreateGeometry validates the rod diameter, looks up the
 * catalogued hex nut dimensions and passes them to GeometryUtils in decimal feet. GetHeight
 * returns the same thickness without the validation, so callers can stack parts against the nut.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hardware.HangerNuts;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Hardware.HardwareDimensions;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Geometry.Hardware.HangerNuts
{
    [Export(typeof(IHangerNutBuilder))]
    class HexNutBuilderBuilder : HexNut,IHangerNutBuilder
    {
        public GeometryObject CreateGeometry(Transform transform, XYZ center, double rodDiameter)
        {
            ThrowIfDiameterIsNotValid(rodDiameter);

            HexNutDimensions dimensions = HexNutDimensions.GetDimensionsBySize(rodDiameter);

            // The catalogued outer diameter is halved to give the radius argument.
            return GeometryUtils.CreateHexNut(transform, center,
                                              dimensions.OuterDiameter[LengthUnits.DecimalFeet] / 2,
                                              dimensions.Thickness[LengthUnits.DecimalFeet]);
        }

        public double GetHeight(double rodDiameter)
        {
            return HexNutDimensions.GetDimensionsBySize(rodDiameter).Thickness[LengthUnits.DecimalFeet];
        }
    }
}
