using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Maths;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Geometry.Hangers.HalfStrapHangers.Hangers
{
    /// <summary>
    /// Half strap built from two top extensions, two vertical side legs and two short bottom tabs,
    /// each a rectangular extrude 0.125 deep along Y and one gauge thick.
    /// </summary>
    [Export(typeof(HalfStrapHanger))]
    public class DefaultHalfStrapHanger : HalfStrapHanger
    {
        public override HalfStrapHangerTypes Type => HalfStrapHangerTypes.DEFAULT;

        public override IList<GeometryObject> CreateGeometry(Transform transform, XYZ center)
        {
            // Strap width along Y, fixed at 0.125 regardless of settings.
            double point = 0.125;
            double xSize = Properties.Width;
            double size1 = Properties.Depth;
            double size2 = Properties.RightDepth;
            double num1 = 0.5 * Properties.MepHeight;
            double metalGaugeThickness = Properties.MetalGaugeThickness;
            double new_size = Properties.BottomExtension;
            double num2 = 0.5 * xSize;
            GeometryObject topExtensionGeometry1 = GetTopExtensionGeometry(transform, Properties.LeftUpperAttachmentSettings, center, size1, Properties.TopExtension, true);
            GeometryObject topExtensionGeometry2 = GetTopExtensionGeometry(transform, Properties.RightUpperAttachmentSettings, center, size2, Properties.RightTopExtension, false);
     
            XYZ xyz1 = XYZ.BasisX * num2;
            // Raises the left leg so its centre sits midway between the duct bottom and the leg
            // top; e.g. depth 2, gauge 0.1, MEP height 1 gives 0.5*1.9 - 0.5 = 0.45.
            XYZ xyz2 = XYZ.BasisZ * (0.5 * (size1 - metalGaugeThickness) - num1);
            XYZ xyz3 = XYZ.BasisZ * (0.5 * (size2 - metalGaugeThickness) - num1);
     
            // Left and right legs take their own depth, so the two sides may differ in height.
            XYZ xyz4 = center - xyz1 + xyz2;
            XYZ startPt1 = center + xyz1 + xyz3;
            GeometryObject extrude1 = GeometryUtils.CreateRectangularExtrude(xyz4, XYZ.BasisZ, XYZ.BasisY, size1 - metalGaugeThickness, point, metalGaugeThickness, transform);
            // Width and height arguments are swapped against the left leg to match the swapped
            // direction vectors, so both legs come out vertical.
            GeometryObject extrude2 = GeometryUtils.CreateRectangularExtrude(startPt1, XYZ.BasisY, XYZ.BasisZ, point, size2 - metalGaugeThickness, metalGaugeThickness, transform);
            
            // Tabs sit one gauge below the duct bottom so they lie under it rather than inside it.
            XYZ xyz5 = XYZ.BasisZ * (num1 + metalGaugeThickness);
            // Each tab is centred half its length inward from the leg's outer face; e.g. width 2,
            // gauge 0.1, bottom extension 0.5 gives 1 + 0.1 - 0.25 = 0.85.
            XYZ xyz6 = XYZ.BasisX * (num2 + metalGaugeThickness - 0.5 * new_size);
            XYZ xyz7 = center - xyz6 - xyz5;
            XYZ startPt2 = center + xyz6 - xyz5;
            GeometryObject extrude3 = GeometryUtils.CreateRectangularExtrude(xyz7, XYZ.BasisX, XYZ.BasisY, new_size, point, metalGaugeThickness, transform);
            GeometryObject extrude4 = GeometryUtils.CreateRectangularExtrude(startPt2, XYZ.BasisX, XYZ.BasisY, new_size, point, metalGaugeThickness, transform);
            // Order is top extensions, legs, then tabs.
            return new List<GeometryObject>
            {
                topExtensionGeometry1,
                topExtensionGeometry2,
                extrude1,
                extrude2,
                extrude3,
                extrude4
            };
        }

        /// <summary>
        /// Positions one top extension; its X offset depends on clamp hardware, clamp angle and
        /// side, and the length grows by one gauge in every branch except the non-inverted right
        /// clamp.
        /// </summary>
        private GeometryObject GetTopExtensionGeometry(Transform transform, StrapUpperAttachmentSettings upperAttachmentSettings, 
            XYZ center, double depth, double topExtension, bool isFirstPart)
        {
            double metalGaugeThickness = Properties.MetalGaugeThickness;
            double point = 0.125;
            XYZ xyz = XYZ.Zero;
            // With a clamp, the extension may point inward over the duct rather than outward.
            if (upperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
            {
                // Inverted branch: left extension points inward from the left edge, right
                // extension points outward.
                if (IsInverted(upperAttachmentSettings.ClampAngle))
                {
                    if (isFirstPart)
                    {
                        topExtension += metalGaugeThickness;
                        xyz = -(XYZ.BasisX * (0.5 * Properties.Width));
                        xyz += XYZ.BasisX * (0.5 * topExtension);
                        xyz = xyz - new XYZ(metalGaugeThickness, 0.0, 0.0);
                    }
                    else
                    {
                        topExtension += metalGaugeThickness;
                        xyz = XYZ.BasisX * (0.5 * (topExtension + Properties.Width));
                    }
                }
                else if (isFirstPart)
                {
                    topExtension += metalGaugeThickness;
                    xyz = -(XYZ.BasisX * (0.5 * (topExtension + Properties.Width)));
                }
                else
                {
                    xyz = XYZ.BasisX * (0.5 * Properties.Width);
                    xyz -= XYZ.BasisX * (0.5 * topExtension);
                    xyz = xyz + new XYZ(metalGaugeThickness, 0.0, 0.0);
                }
            }
            else
            {
                // Without a clamp both extensions point outward, mirrored for the left side.
                xyz = XYZ.BasisX * (0.5 * (topExtension + Properties.Width));
                xyz = isFirstPart ? -xyz : xyz;
            }
            // Extension sits at the leg top, one gauge below the depth measured from the duct
            // bottom.
            XYZ xyz1 = XYZ.BasisZ * (depth - 0.5 * Properties.MepHeight - metalGaugeThickness);
            XYZ xyz2 = center + xyz1 + xyz;
            return GeometryUtils.CreateRectangularExtrude(xyz2, XYZ.BasisX, XYZ.BasisY, topExtension, point, metalGaugeThickness, transform);
        }

        /// <summary>
        /// Any angle whose magnitude is not pi within 1e-6 counts as inverted, so zero counts as
        /// inverted too.
        /// </summary>
        private bool IsInverted(double clampAngle)
        {
            return !ScalarMath.IsAlmostEqualTo(System.Math.Abs(clampAngle), 180 * System.Math.PI / 180, 1e-6);
        }
    }
}
