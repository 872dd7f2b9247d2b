using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using System.ComponentModel.Composition;
using BradeLia.Maths;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.Hangers.FullStrapHangers.Hangers
{
    /// <summary>
    /// Full strap: two top extensions, two side legs and one bottom strap running under the duct.
    /// </summary>
    [Export(typeof(FullStrapHanger))]
    public class DefaultFullStrapHanger : FullStrapHanger
    {
        public override FullStrapHangerTypes Type => FullStrapHangerTypes.DEFAULT;

        public override IList<GeometryObject> CreateGeometry(Transform transform, XYZ center)
        {
            double point = 0.125;
            double xSize = Properties.Width;
            double size1 = Properties.Depth;
            double size2 = Properties.RightDepth;
            double num1 = 0.5 * Properties.MepHeight;
            double metalGaugeThickness = Properties.MetalGaugeThickness;
            GeometryObject topExtensionGeometry1 = GetTopExtensionGeometry(transform, Properties.LeftUpperAttachmentSettings, center, size1,
                Properties.TopExtension, true);
            GeometryObject topExtensionGeometry2 = GetTopExtensionGeometry(transform, Properties.RightUpperAttachmentSettings, center, size2, 
                Properties.RightTopExtension, false);
            // Geometry is the same as the half strap except the bottom, which is a single piece.
            double num2 = 0.5 * xSize;
            XYZ xyz1 = XYZ.BasisX * num2;
            XYZ xyz2 = XYZ.BasisZ * (0.5 * (size1 - metalGaugeThickness) - num1);
            XYZ xyz3 = XYZ.BasisZ * (0.5 * (size2 - metalGaugeThickness) - num1);
            XYZ xyz4 = center - xyz1 + xyz2;
            XYZ startPt1 = center + xyz1 + xyz3;
            GeometryObject extrude1 = GeometryUtils.CreateRectangularExtrude(xyz4, XYZ.BasisZ, XYZ.BasisY, size1 - metalGaugeThickness, point,
                metalGaugeThickness, transform);
            GeometryObject extrude2 = GeometryUtils.CreateRectangularExtrude(startPt1, XYZ.BasisY, XYZ.BasisZ, point, size2 - metalGaugeThickness,
                metalGaugeThickness, transform);
            // Bottom strap centred under the duct, spanning width plus both leg thicknesses so it
            // meets the outer faces of the legs.
            XYZ startPt2 = center - XYZ.BasisZ * num1;
            GeometryObject extrude3 = GeometryUtils.CreateRectangularExtrude(startPt2, XYZ.BasisY, XYZ.BasisX, point, xSize + 2.0 * metalGaugeThickness, 
                metalGaugeThickness, transform);
            return new List<GeometryObject>
            {
                topExtensionGeometry1, 
                topExtensionGeometry2, 
                extrude1, 
                extrude2, 
                extrude3
            };
        }

        /// <summary>
        /// Same offsets as the half strap: the clamp angle decides whether each extension points
        /// inward or outward.
        /// </summary>
        private GeometryObject GetTopExtensionGeometry(Transform transform, StrapUpperAttachmentSettings upperAttachmentSettings,
            XYZ center, double depth, double topExtension, bool isFirstPart)
        {
            double metalGaugeThickness = Properties.MetalGaugeThickness;
            double point = 0.125;
            XYZ xyz = XYZ.Zero;
            if (upperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
            {
                if (IsInvertedExtensionPart(upperAttachmentSettings.ClampAngle))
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
                xyz = XYZ.BasisX * (0.5 * (topExtension + Properties.Width));
                xyz = isFirstPart ? -xyz : xyz;
            }
            XYZ xyz1 = XYZ.BasisZ * (depth - 0.5 * Properties.MepHeight - metalGaugeThickness);
            XYZ startPt = center + xyz1 + xyz;
            return GeometryUtils.CreateRectangularExtrude(startPt, XYZ.BasisX, XYZ.BasisY, topExtension, point, metalGaugeThickness, transform);
        }

        /// <summary>
        /// True unless the angle magnitude is pi within 1e-6.
        /// </summary>
        private bool IsInvertedExtensionPart(double clampAngle)
        {
            return !ScalarMath.IsAlmostEqualTo(System.Math.Abs(clampAngle), 180 * System.Math.PI / 180, 1e-6);
        }
    }
}
