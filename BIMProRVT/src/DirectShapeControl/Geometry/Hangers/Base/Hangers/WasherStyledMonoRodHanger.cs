/*
 * Extends the single-rod geometry with hardware. After the base rod cylinder and axis line, it
 * adds a washer and nut pair near the rod top and a second pair lower down. The builders are
 * picked by name from the settings and sized by rod diameter.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hardware.HangerNuts;
using DirectShapeControl.Geometry.Hardware.HangerNuts.HangerNutManagement;
using DirectShapeControl.Geometry.Hardware.HangerWashers;
using DirectShapeControl.Geometry.Hardware.HangerWashers.Management;
using DirectShapeControl.Model;
using System.Collections.Generic;

namespace DirectShapeControl.Geometry.Hangers.Base.Hangers
{
    public abstract class WasherStyledMonoRodHanger : MonoRodHanger
    {
        public override IList<GeometryObject> CreateRod(XYZ center, Transform transform)
        {
            var geometry = new List<GeometryObject>(base.CreateRod(center, transform));
            geometry.AddRange(CreateHardware(transform, center));
            return geometry;
        }

        protected virtual IEnumerable<GeometryObject> CreateHardware(Transform transform, XYZ center)
        {
            // Settings that are not IWasherStyled get no hardware, so the rod is returned alone.
            if (!(Properties is IWasherStyled properties))
                return new List<GeometryObject>();

            var washer = HangerWasherBuilderManager.GetInstance().GetHangerWasherGeometryByName(properties.HangerWasher);
            var washerHeight = washer.GetHeight(Properties.Rod.Diameter);
            var nut = HangerNutBuilderManager.GetInstance().GetHangerNutGeometryByName(properties.HangerNut);
            var nutHeight = nut.GetHeight(Properties.Rod.Diameter);

            // The top washer sits HangerRodLengthExtension above center, and the lower washer sits
            // DistanceBetweenNuts plus one washer height below it; with 0.5, 0.3 and a washer
            // height of 0.05 they sit at 0.5 and 0.15.
            var topPoint = center + XYZ.BasisZ.Multiply(HangerDimensions.HangerRodLengthExtension.Value);
            var bottomPoint = topPoint - XYZ.BasisZ.Multiply(HangerDimensions.DistanceBetweenNuts.Value + washerHeight);

            // The top nut is stacked one washer height above the top washer, and the lower nut one
            // nut height below the lower washer.
            return new List<GeometryObject>
            {
                washer.CreateGeometry(transform, topPoint, Properties.Rod.Diameter),
                nut.CreateGeometry(transform, topPoint + XYZ.BasisZ.Multiply(washerHeight), Properties.Rod.Diameter),
                washer.CreateGeometry(transform, bottomPoint, Properties.Rod.Diameter),
                nut.CreateGeometry(transform, bottomPoint - XYZ.BasisZ.Multiply(nutHeight), Properties.Rod.Diameter)
            };
        }
    }
}
