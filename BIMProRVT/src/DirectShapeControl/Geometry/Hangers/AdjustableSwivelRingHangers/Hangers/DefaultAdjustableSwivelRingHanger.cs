/*
 * Default adjustable swivel ring hanger. The geometry combines three parts: the base mono-rod
 * geometry, a band body built by the default band hanger's static builder, and a two-part swivel
 * nut. Both methods cast HangerDimensions to AdjustableSwivelRingHangerDimensions, which is the
 * type that UpdateDimensions assigns.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hangers.BandHangers.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;

namespace DirectShapeControl.Geometry.Hangers.AdjustableSwivelRingHangers.Hangers
{
    [Export(typeof(AdjustableSwivelRingHanger))]
    public class DefaultAdjustableSwivelRingHanger : AdjustableSwivelRingHanger
    {
        public override AdjustableSwivelRingHangerTypes AdjustableSwivelRingHangerType => AdjustableSwivelRingHangerTypes.DEFAULT;

        
        public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            var geometry = new List<GeometryObject>();
            geometry.AddRange(base.CreateHangerGeometry(center, transform));
            var dims = HangerDimensions as AdjustableSwivelRingHangerDimensions;
            // The band's center-to-top distance is C + DistanceBetweenNuts, so the band top sits
            // above height C, where the nut parts are placed. For example, C = 3 and
            // DistanceBetweenNuts = 0.5 put the band top 3.5 above the center.
            var bandCenter = DefaultBandHanger.CreateBandHangerBodyGeometry(
                center, transform, HangerDimensions, dims.C.Value + dims.DistanceBetweenNuts.Value, dims.TopExtensionOffset);
            var swivelNut = GetSwivelNutGeometry(center, transform);
            geometry.AddRange(bandCenter);
            geometry.AddRange(swivelNut);
            return geometry;
        }


        protected override IList<GeometryObject> GetSwivelNutGeometry(XYZ center, Transform transform)
        {
            var sizes = HangerDimensions as AdjustableSwivelRingHangerDimensions;
            var topZ = sizes.C.Value;
            var botLength = sizes.SwivelNutBotPartLength.Value;
            var topCylinderP0 = new XYZ(center.X, center.Y, center.Z + topZ);
            // The bottom part's base is botLength below height C. Extruded botLength along +Z, it
            // ends at C, which is the top part's base.
            var botCylinderP0 = new XYZ(center.X, center.Y, center.Z + topZ - botLength);

            // Both radii are half of the catalog diameters.
            var swivelTop = Utils.GeometryUtils.CreateCylinder(
                topCylinderP0, XYZ.BasisZ, sizes.SwivelNutTopPartLength.Value, 0.5 * sizes.SwivelNutTopPartDiameter.Value, transform);

            var swivelBot = Utils.GeometryUtils.CreateCylinder(
                botCylinderP0, XYZ.BasisZ, botLength, 0.5 * sizes.SwivelNutBotPartDiameter.Value, transform);

            return new List<GeometryObject>()
            {
                swivelTop, swivelBot
            };
        }
    }
}
