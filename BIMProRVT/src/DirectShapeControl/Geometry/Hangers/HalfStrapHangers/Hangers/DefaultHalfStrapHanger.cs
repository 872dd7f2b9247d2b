/*
 * Creates the solid pieces of a default half strap hanger around a given center: left and right
 * top extensions, two vertical legs and two bottom tabs, returned in that order. Each piece is a
 * GeometryUtils.CreateRectangularExtrude with a fixed strap width and the metal gauge thickness,
 * placed from Width, MepHeight, the left and right depths and the extension values in Properties.
 * Clamp hardware and IsInverted change where each top extension sits and how long it is.
 */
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
    [Export(typeof(HalfStrapHanger))]
    public class DefaultHalfStrapHanger : HalfStrapHanger
    {
        public override HalfStrapHangerTypes Type => HalfStrapHangerTypes.DEFAULT;

        public override IList<GeometryObject> CreateGeometry(Transform transform, XYZ center)
        {
            // The strap width 0.125 is also fixed in GetTopExtensionGeometry; changing one without
            // the other gives pieces of different widths.
            double strapWidth = 0.125;
            double xSize = Properties.Width;
            double leftDepth = Properties.Depth;
            double rightDepth = Properties.RightDepth;
            double halfMepHeight = 0.5 * Properties.MepHeight;
            double metalGaugeThickness = Properties.MetalGaugeThickness;
            double bottomExtension = Properties.BottomExtension;
            double halfWidth = 0.5 * xSize;
            GeometryObject topExtensionGeometry1 = GetTopExtensionGeometry(transform, Properties.LeftUpperAttachmentSettings, center, leftDepth, Properties.TopExtension, true);
            GeometryObject topExtensionGeometry2 = GetTopExtensionGeometry(transform, Properties.RightUpperAttachmentSettings, center, rightDepth, Properties.RightTopExtension, false);
     
            XYZ sideOffset = XYZ.BasisX * halfWidth;
            // Example: Depth 2, MetalGaugeThickness 0.01 and MepHeight 1 give 0.5 * 1.99 - 0.5 =
            // 0.495 above the center.
            XYZ leftLegZOffset = XYZ.BasisZ * (0.5 * (leftDepth - metalGaugeThickness) - halfMepHeight);
            XYZ rightLegZOffset = XYZ.BasisZ * (0.5 * (rightDepth - metalGaugeThickness) - halfMepHeight);
     
            XYZ leftLegStart = center - sideOffset + leftLegZOffset;
            XYZ rightLegStart = center + sideOffset + rightLegZOffset;
            GeometryObject extrude1 = GeometryUtils.CreateRectangularExtrude(leftLegStart, XYZ.BasisZ, XYZ.BasisY, leftDepth - metalGaugeThickness, strapWidth, metalGaugeThickness, transform);
            // The right leg passes the directions in the other order with the sizes swapped to
            // match, so strapWidth still runs along Y and the leg length along Z.
            GeometryObject extrude2 = GeometryUtils.CreateRectangularExtrude(rightLegStart, XYZ.BasisY, XYZ.BasisZ, strapWidth, rightDepth - metalGaugeThickness, metalGaugeThickness, transform);
            
            XYZ tabZOffset = XYZ.BasisZ * (halfMepHeight + metalGaugeThickness);
            // Example: Width 1, thickness 0.01 and BottomExtension 0.2 put the tabs 0.5 + 0.01 -
            // 0.1 = 0.41 either side of center.
            XYZ tabXOffset = XYZ.BasisX * (halfWidth + metalGaugeThickness - 0.5 * bottomExtension);
            XYZ leftTabStart = center - tabXOffset - tabZOffset;
            XYZ rightTabStart = center + tabXOffset - tabZOffset;
            GeometryObject extrude3 = GeometryUtils.CreateRectangularExtrude(leftTabStart, XYZ.BasisX, XYZ.BasisY, bottomExtension, strapWidth, metalGaugeThickness, transform);
            GeometryObject extrude4 = GeometryUtils.CreateRectangularExtrude(rightTabStart, XYZ.BasisX, XYZ.BasisY, bottomExtension, strapWidth, metalGaugeThickness, transform);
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
        /// Each top extension sits at depth - MepHeight / 2 - thickness above the center and runs
        /// along X for topExtension; additions to topExtension here stay local to this call.
        /// </summary>
        private GeometryObject GetTopExtensionGeometry(Transform transform, StrapUpperAttachmentSettings upperAttachmentSettings, 
            XYZ center, double depth, double topExtension, bool isFirstPart)
        {
            double metalGaugeThickness = Properties.MetalGaugeThickness;
            double strapWidth = 0.125;
            XYZ xOffset = XYZ.Zero;
            if (upperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
            {
                if (IsInverted(upperAttachmentSettings.ClampAngle))
                {
                    // With Width 1, topExtension 0.5 and thickness 0.01, the inverted left piece
                    // gets length 0.51 and x offset -0.5 + 0.255 - 0.01 = -0.255, the right one
                    // 0.755.
                    if (isFirstPart)
                    {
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
                    topExtension += metalGaugeThickness;
                    xOffset = -(XYZ.BasisX * (0.5 * (topExtension + Properties.Width)));
                }
                else
                {
                    // Same numbers: x offset 0.5 - 0.25 + 0.01 = 0.26 with length 0.5, against
                    // -0.755 for the non-inverted left piece.
                    xOffset = XYZ.BasisX * (0.5 * Properties.Width);
                    xOffset -= XYZ.BasisX * (0.5 * topExtension);
                    xOffset = xOffset + new XYZ(metalGaugeThickness, 0.0, 0.0);
                }
            }
            else
            {
                // Without a clamp both sides sit at 0.5 * (topExtension + Width), 0.75 for the
                // numbers above, mirrored for the left.
                xOffset = XYZ.BasisX * (0.5 * (topExtension + Properties.Width));
                xOffset = isFirstPart ? -xOffset : xOffset;
            }
            XYZ legTopOffset = XYZ.BasisZ * (depth - 0.5 * Properties.MepHeight - metalGaugeThickness);
            XYZ startPt = center + legTopOffset + xOffset;
            return GeometryUtils.CreateRectangularExtrude(startPt, XYZ.BasisX, XYZ.BasisY, topExtension, strapWidth, metalGaugeThickness, transform);
        }

        private bool IsInverted(double clampAngle)
        {
            // 180 * π / 180 is π, so only a clamp angle of ±π within 1e-6 counts as not inverted;
            // 0 or π/2 count as inverted.
            return !ScalarMath.IsAlmostEqualTo(System.Math.Abs(clampAngle), 180 * System.Math.PI / 180, 1e-6);
        }
    }
}
