/*
 * Builds the solid geometry for a full strap hanger from the inherited Properties. CreateGeometry
 * first asks GetTopExtensionGeometry for the left and right top extensions. It then places two
 * vertical legs and one bottom strap as rectangular extrudes through GeometryUtils, all sharing
 * the caller's transform. GetTopExtensionGeometry chooses each extension's X offset and length
 * from the rod-top hardware, the clamp angle (via IsInvertedExtensionPart) and the side. The class
 * is exported through MEF as a FullStrapHanger and reports DEFAULT as its Type.
 */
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
            // Strap width along Y is fixed here and again in GetTopExtensionGeometry, so the two
            // values must stay equal for the pieces to line up.
            double strapWidth = 0.125;
            double xSize = Properties.Width;
            double leftDepth = Properties.Depth;
            double rightDepth = Properties.RightDepth;
            double halfMepHeight = 0.5 * Properties.MepHeight;
            double metalGaugeThickness = Properties.MetalGaugeThickness;
            // The true flag marks the left side, which mirrors the X offset inside
            // GetTopExtensionGeometry.
            GeometryObject topExtensionGeometry1 = GetTopExtensionGeometry(transform, Properties.LeftUpperAttachmentSettings, center, leftDepth,
                Properties.TopExtension, true);
            GeometryObject topExtensionGeometry2 = GetTopExtensionGeometry(transform, Properties.RightUpperAttachmentSettings, center, rightDepth, 
                Properties.RightTopExtension, false);
            // Geometry is the same as the half strap except the bottom, which is a single piece.
            double halfWidth = 0.5 * xSize;
            XYZ sideOffset = XYZ.BasisX * halfWidth;
            // Places the leg's midpoint above the centre; e.g. depth 3, gauge 0.05, MEP height 1.5
            // gives 0.5*2.95 - 0.75 = 0.725.
            XYZ leftLegZOffset = XYZ.BasisZ * (0.5 * (leftDepth - metalGaugeThickness) - halfMepHeight);
            XYZ rightLegZOffset = XYZ.BasisZ * (0.5 * (rightDepth - metalGaugeThickness) - halfMepHeight);
            XYZ leftLegStart = center - sideOffset + leftLegZOffset;
            XYZ rightLegStart = center + sideOffset + rightLegZOffset;
            GeometryObject extrude1 = GeometryUtils.CreateRectangularExtrude(leftLegStart, XYZ.BasisZ, XYZ.BasisY, leftDepth - metalGaugeThickness, strapWidth,
                metalGaugeThickness, transform);
            // The direction pair and the size pair are both swapped relative to the left leg, so
            // this leg also runs vertically.
            GeometryObject extrude2 = GeometryUtils.CreateRectangularExtrude(rightLegStart, XYZ.BasisY, XYZ.BasisZ, strapWidth, rightDepth - metalGaugeThickness,
                metalGaugeThickness, transform);
            // Bottom strap centred under the duct, spanning width plus both leg thicknesses so it
            // meets the outer faces of the legs.
            XYZ bottomStart = center - XYZ.BasisZ * halfMepHeight;
            // For example, width 2 and gauge 0.05 give a bottom strap 2.1 long.
            GeometryObject extrude3 = GeometryUtils.CreateRectangularExtrude(bottomStart, XYZ.BasisY, XYZ.BasisX, strapWidth, xSize + 2.0 * metalGaugeThickness, 
                metalGaugeThickness, transform);
            // Callers get five objects in this order: left and right extensions, left and right
            // legs, then the bottom strap.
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
            double strapWidth = 0.125;
            XYZ xOffset = XYZ.Zero;
            if (upperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
            {
                // A zero angle also takes this branch, because only a magnitude of pi does not.
                if (IsInvertedExtensionPart(upperAttachmentSettings.ClampAngle))
                {
                    if (isFirstPart)
                    {
                        // Inverted left case; e.g. width 2, extension 0.5, gauge 0.05 gives length
                        // 0.55 and offset -1 + 0.275 - 0.05 = -0.775.
                        topExtension += metalGaugeThickness;
                        xOffset = -(XYZ.BasisX * (0.5 * Properties.Width));
                        xOffset += XYZ.BasisX * (0.5 * topExtension);
                        xOffset = xOffset - new XYZ(metalGaugeThickness, 0.0, 0.0);
                    }
                    else
                    {
                        topExtension += metalGaugeThickness;
                        xOffset = XYZ.BasisX * (0.5 * (topExtension + Properties.Width));
                    }
                }
                else if (isFirstPart)
                {
                    // Non-inverted left case; with the same numbers the offset is -0.5*(0.55 + 2)
                    // = -1.275.
                    topExtension += metalGaugeThickness;
                    xOffset = -(XYZ.BasisX * (0.5 * (topExtension + Properties.Width)));
                }
                else
                {
                    // This is the only branch that keeps the original length; e.g. 1 - 0.25 + 0.05
                    // = 0.8.
                    xOffset = XYZ.BasisX * (0.5 * Properties.Width);
                    xOffset -= XYZ.BasisX * (0.5 * topExtension);
                    xOffset = xOffset + new XYZ(metalGaugeThickness, 0.0, 0.0);
                }
            }
            else
            {
                // Without a clamp the length is unchanged; e.g. extension 0.5 and width 2 give an
                // offset of ±1.25.
                xOffset = XYZ.BasisX * (0.5 * (topExtension + Properties.Width));
                xOffset = isFirstPart ? -xOffset : xOffset;
            }
            // With depth 3, MEP height 1.5 and gauge 0.05 this is 2.2, which matches the top end
            // of the leg placed at 0.725 with length 2.95.
            XYZ legTopOffset = XYZ.BasisZ * (depth - 0.5 * Properties.MepHeight - metalGaugeThickness);
            XYZ startPt = center + legTopOffset + xOffset;
            return GeometryUtils.CreateRectangularExtrude(startPt, XYZ.BasisX, XYZ.BasisY, topExtension, strapWidth, metalGaugeThickness, transform);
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
