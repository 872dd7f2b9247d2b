/*
 * Places two washer-and-nut pairs on a hanger rod: one pair just below a given point and another
 * pair a given shift lower. The washer and nut builders are looked up by name, with default names
 * when none are given. Their heights for the rod diameter set the spacing. GetLenghtShift reports
 * the same height offset that CreateGeometry subtracts, so the two methods must stay in step.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.HangetTopBolts;
using DirectShapeControl.Geometry.Hardware.HangerNuts;
using DirectShapeControl.Geometry.Hardware.HangerNuts.HangerNutManagement;
using DirectShapeControl.Geometry.Hardware.HangerWashers;
using DirectShapeControl.Geometry.Hardware.HangerWashers.Management;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeControl.Geometry.TopBoltConnection
{
    [Export(typeof(IHangerTopBoltBuilder))]
    class HangerTopBoltProfileBuilder : DefaultHangerTopBolt, IHangerTopBoltBuilder
    {
       
        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ  point, double shift, double rodDiameter, string nutName = null, string washerName = null)
        {
            var directShapes = new List<GeometryObject>();
            // When washerName.IsNullOrEmpty() or nutName.IsNullOrEmpty() holds, the default
            // "Square Washer" or "Hex Nut" is used. GetLenghtShift uses the same defaults.
            var washer = HangerWasherBuilderManager.GetInstance().GetHangerWasherGeometryByName(washerName.IsNullOrEmpty() ? "Square Washer" : washerName);
            var nut = HangerNutBuilderManager.GetInstance().GetHangerNutGeometryByName(nutName.IsNullOrEmpty() ? "Hex Nut" : nutName);

            var heightWasher = washer.GetHeight(rodDiameter);
            var heightNut = nut.GetHeight(rodDiameter);

            // Extra gap added to the stacked washer and nut height. The same value is repeated in
            // GetLenghtShift.
            var offset = 0.006;

            var heightOffset = heightWasher + heightNut + offset ;
            // Example: washer 0.01 and nut 0.02 give heightOffset 0.036. A shift of 0.5 then gives
            // lenghtOffset 0.464.
            var lenghtOffset = shift - heightOffset;

            // Continuing the example, a point at z 10 becomes 9.964. The upper washer sits there
            // and the upper nut at 9.974. The lower washer ends up at 10 - 0.5 - 0.01 = 9.49 and
            // the lower nut at 9.47, so the lower pair hangs from the original point minus shift.
            point -= new XYZ(0.0, 0.0, heightOffset);

            var geometryUpperWasher = washer.CreateGeometry(transform, point , rodDiameter);
            var geometryUpperNut = nut.CreateGeometry(transform, point + new XYZ(0,0,heightWasher), rodDiameter);
            var geometryBottomWasher = washer.CreateGeometry(transform, point - new XYZ(0,0,lenghtOffset + heightWasher), rodDiameter);
            var geometryBottomNut = nut.CreateGeometry(transform, point - new XYZ(0, 0, lenghtOffset + heightWasher + heightNut), rodDiameter);

            // The returned order is upper nut, upper washer, lower washer, lower nut, which
            // differs from the order of creation.
            directShapes.Add(geometryUpperNut);
            directShapes.Add(geometryUpperWasher);
            directShapes.Add(geometryBottomWasher);
            directShapes.Add(geometryBottomNut);

            return directShapes;
        }

        /// <summary>
        /// Returns washer height plus nut height plus the fixed gap. It does not depend on shift
        /// and matches the downward move in CreateGeometry.
        /// </summary>
        public double GetLenghtShift(double rodDiameter, string nutName = null, string washerName = null)
        {
            var washer = HangerWasherBuilderManager.GetInstance().GetHangerWasherGeometryByName(washerName.IsNullOrEmpty() ? "Square Washer" : washerName);
            var nut = HangerNutBuilderManager.GetInstance().GetHangerNutGeometryByName(nutName.IsNullOrEmpty() ? "Hex Nut" : nutName);

            var heightWasher = washer.GetHeight(rodDiameter);
            var heightNut = nut.GetHeight(rodDiameter);

            var offset = 0.006;
            var heightOffset = heightWasher + heightNut + offset;

            return heightOffset;
        }
    }
}
