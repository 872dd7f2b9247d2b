/*
 * Builds a strut nut and the hardware that hangs it from a rod under a trapeze. The nut itself is
 * a square block drawn by the same helper as a square washer. The attachment adds a square washer
 * and a hex nut, fetched by fixed names from the shared managers and stacked downward from a point
 * shift below center.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hardware.StrutNuts;
using DirectShapeControl.Geometry.Hardware.HangerWashers;
using DirectShapeControl.Geometry.Hardware.HangerNuts;
using DirectShapeControl.Geometry.Utils;

namespace DirectShapeControl.Geometry.Hardware.StrutNuts
{
    [Export(typeof(IStrutNutBuilder))]
    class StrutNutBuilder : DefaultStrutNut, IStrutNutBuilder
    {
        public GeometryObject CreateGeometry(Transform transform, XYZ center, double sideSize, double height)
        {
            return GeometryUtils.CreateSquareWasher(transform, center, sideSize, height);
        }

        public System.Collections.Generic.IEnumerable<GeometryObject> CreateTrapezeAttachmentGeometry(
                           Transform transform, XYZ center, double sideSize, double rodDiameter, double shift, double height)
        {
            var geometries = new System.Collections.Generic.List<GeometryObject>();

            // These names must match builders registered with the managers; a null result fails at
            // the GetHeight calls.
            IHangerWasherBuilder hangerWasher = HangerWashers.Management.
                                                                 HangerWasherBuilderManager.
                                                                 GetInstance().
                                                                 GetHangerWasherGeometryByName("Square Washer");

            IHangerNutBuilder hangerNut = HangerNuts.HangerNutManagement.
                                                    HangerNutBuilderManager.
                                                    GetInstance().
                                                    GetHangerNutGeometryByName("Hex Nut");

            double hangerWasherHeight = hangerWasher.GetHeight(rodDiameter);

            double hangerNutHeight = hangerNut.GetHeight(rodDiameter);

            XYZ rodCenter = center - new XYZ(0, 0, shift);

            // The strut nut is dropped below center by the fixed GetHeightWithOffset amount.
            geometries.Add(CreateGeometry(transform,
                                  new XYZ(center.X, center.Y, center.Z - GetHeightWithOffset()),
                                  sideSize, height));
            
            // The washer hangs one washer height under rodCenter and the nut one nut height under
            // that. With shift 0.1, washer 0.01 and nut 0.05, they sit 0.11 and 0.16 below center.
            geometries.Add(hangerWasher.CreateGeometry(transform, rodCenter - new XYZ(0, 0, hangerWasherHeight), rodDiameter));
            geometries.Add(hangerNut.CreateGeometry(transform, rodCenter - new XYZ(0, 0, hangerWasherHeight + hangerNutHeight), rodDiameter));
            return geometries;
        }
        public double GetHeightWithOffset()
        {
            return 0.025500000000000002;
        }
    }
}
