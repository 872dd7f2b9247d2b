/*
 * Builds the Revit geometry for a hanger clamp: an extruded closed side profile, two hex nuts
 * threaded on a screw cylinder, and a rod-size nut unless it is a strap hanger. Both public
 * CreateGeometry overloads funnel into GetGeometry. GetGeometry turns the rod diameter into
 * dimensions through HangerClampProfile_2Dimensions.GetDimensionsBySize, converted to decimal
 * feet. It draws every point in local coordinates and applies one combined transform at the end.
 * The tolerance and width helpers read the same dimension table, and GetWidthShift and
 * GetBeamWidth always read the 3/8 in row.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.Hardware.HangerNuts;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Clamp.HangerClampDimensions;
using DirectShapeControl.Model.HangerClamps;
using DirectShapeControl.Utils;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using HangerNutManagement = DirectShapeControl.Geometry.Hardware.HangerNuts.HangerNutManagement;

namespace DirectShapeControl.Geometry.Clamp.HangerClampBuilders
{
    /// <summary>
    /// Exported through MEF as IClampBuilder, so it is found by composition rather than created
    /// directly.
    /// </summary>
    [Export(typeof(IClampBuilder))]
    internal class HangerClampProfile_2Builder : DefaultHangerClamp_2, IHangerClampBuilder
    {
        /// <summary>
        /// Unpacks the rod's Diameter and ClampAngle and passes them on unchanged.
        /// </summary>
        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, RodModel rodModel, bool isStrapHanger = false)
        {
            return GetGeometry(transform, center, rodModel.Diameter, rodModel.ClampAngle, isStrapHanger);
        }

        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, double rodDiameter, double clampAngle, bool isStrapHanger = false)
        {
            return GetGeometry(transform, center, rodDiameter, clampAngle, isStrapHanger);
        }

        /// <summary>
        /// Returns E minus D in decimal feet, the same amount GetGeometry uses as the clamp's X
        /// shift for non-strap hangers.
        /// </summary>
        public double GetMinTolerance(double rodDiameter)
        {
            HangerClampProfile_2Dimensions dims = HangerClampProfile_2Dimensions.GetDimensionsBySize(rodDiameter);

            double h = dims.D[LengthUnits.DecimalFeet];
            double s = dims.E[LengthUnits.DecimalFeet];

            return s - h;
        }

        /// <summary>
        /// Returns twice ScrewSize plus E, all in decimal feet.
        /// </summary>
        public double GetMaxTolerance(double rodDiameter)
        {
            HangerClampProfile_2Dimensions dims = HangerClampProfile_2Dimensions.GetDimensionsBySize(rodDiameter);

            double h = dims.D[LengthUnits.DecimalFeet];
            double S = dims.ScrewSize[LengthUnits.DecimalFeet];
            double s = dims.E[LengthUnits.DecimalFeet];

            return S * 2 + s;
        }

        /// <summary>
        /// Ignores any rod size and always reads the 3/8 in row, returning ScrewSize plus D.
        /// </summary>
        public double GetWidthShift()
        {
            HangerClampProfile_2Dimensions dims = HangerClampProfile_2Dimensions.GetDimensionsBySize(new Length("3/8\"", LengthUnits.FractionalFootInches).Value);

            double s = dims.ScrewSize[LengthUnits.DecimalFeet];
            double h = dims.D[LengthUnits.DecimalFeet];

            return s + h;
        }

        /// <summary>
        /// Returns F, the extrusion depth of the profile, for the fixed 3/8 in row.
        /// </summary>
        public double GetBeamWidth()
        {
            HangerClampProfile_2Dimensions dims = HangerClampProfile_2Dimensions.GetDimensionsBySize(new Length("3/8\"", LengthUnits.FractionalFootInches).Value);

            return dims.F[LengthUnits.DecimalFeet];
        }

        private IEnumerable<GeometryObject> GetGeometry(Transform transform, XYZ center, double rodDiameter, double clampAngle, bool isStrapHanger = false)
        {
            ThrowIfDiameterIsNotValid(rodDiameter);

            // The clamp-angle rotation about Z through center is multiplied on the right, so it
            // acts on the local points before the caller's transform is applied.
            transform = transform.Multiply(Transform.CreateRotationAtPoint(XYZ.BasisZ, clampAngle, center));

            HangerClampProfile_2Dimensions dims = HangerClampProfile_2Dimensions.GetDimensionsBySize(rodDiameter);

            double S = dims.ScrewSize[LengthUnits.DecimalFeet];
            double B = dims.B[LengthUnits.DecimalFeet];
            double C = dims.C[LengthUnits.DecimalFeet];
            double h = dims.D[LengthUnits.DecimalFeet];
            double s = dims.E[LengthUnits.DecimalFeet];
            double f = dims.F[LengthUnits.DecimalFeet];
            // The value t is fixed at 1 5/16 in for every rod size, while all other dimensions
            // come from the table.
            double t = new Length("1 5/16\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];

            GlobalHangerSettingStoringUtils settingForUsage = new GlobalHangerSettingStoringUtils(false);
            // Strap hangers get no rod extension; otherwise the global beam clamp setting lowers
            // the whole clamp by that amount.
            double rodExtension = isStrapHanger ? 0 : settingForUsage.GetSettings().AutomatedBeamDetectionSettings.BeamClampRodExtension;
            double clampXShift = isStrapHanger ? 0 : s - h;
            // Subtracting f/2 in Y makes the extrusion of depth f along Y span center.Y ± f/2.
            XYZ pos = center - new XYZ(clampXShift, f / 2, rodExtension);

            // Splitting C − t in thirds closes the outline: pos6.Z = pos.Z + Bt − C + 2·Bt = pos.Z
            // − t, which equals pos7.Z, so the pos6–pos7 edge is level. For example, C = 2.25 in
            // gives Bt = (2.25 − 1.3125)/3 = 0.3125 in.
            double Bt = (C - t) / 3;
            double Bt2 = Bt * 2;

            // The outline walks from pos left by D + 2S, up Bt, right by 2S + B, down C, left by B
            // + S, and up 2·Bt. That leaves pos6 at pos.X − D − S.
            XYZ pos1 = pos - new XYZ(h + S * 2, 0, 0);
            XYZ pos2 = pos1 + new XYZ(0, 0, Bt);
            XYZ pos3 = pos2 + new XYZ(S * 2 + B, 0, 0);
            XYZ pos4 = pos3 - new XYZ(0, 0, C);
            XYZ pos5 = pos4 - new XYZ(B + S, 0, 0);
            XYZ pos6 = pos5 + new XYZ(0, 0, Bt2);
            XYZ pos7 = pos - new XYZ(0, 0, t);

            // The eight lines are added head to tail and end back at pos, because CurveLoop.Create
            // needs a continuous closed chain.
            List<Curve> curves = new List<Curve>();
            curves.Add(Line.CreateBound(pos, pos1));
            curves.Add(Line.CreateBound(pos1, pos2));
            curves.Add(Line.CreateBound(pos2, pos3));
            curves.Add(Line.CreateBound(pos3, pos4));
            curves.Add(Line.CreateBound(pos4, pos5));
            curves.Add(Line.CreateBound(pos5, pos6));
            curves.Add(Line.CreateBound(pos6, pos7));
            curves.Add(Line.CreateBound(pos7, pos));

            CurveLoop loop = CurveLoop.Create(curves);

            // The loop is transformed in place, and the extrusion direction is transformed to
            // match, so both end up in the same final frame.
            loop.Transform(transform);

            // The nut builder is looked up by the name "Hex Nut" from the shared
            // HangerNutBuilderManager instance.
            IHangerNutBuilder hangerNutBuilder = HangerNutManagement.HangerNutBuilderManager.GetInstance().GetHangerNutGeometryByName("Hex Nut");

            // Subtracting B brings X back to pos.X − D, and adding f/2 in Y brings Y back to
            // center.Y. Z drops one screw-nut height below the bottom edge at pos4.Z.
            XYZ nutPos = pos4 - new XYZ(B, -f / 2, hangerNutBuilder.GetHeight(S));
            // nutPos2 sits two screw-nut heights below nutPos.
            XYZ nutPos2 = nutPos - new XYZ(0, 0, hangerNutBuilder.GetHeight(S) * 2);
            // nutPos3 lies one nut height below nutPos. Because the pos5–pos6 span is 2·Bt, the
            // screw cylinder from here reaches pos4.Z + 4·Bt.
            XYZ nutPos3 = nutPos2 + new XYZ(0, 0, hangerNutBuilder.GetHeight(S));

            List<GeometryObject> geometries = new List<GeometryObject>();
            // Only the extruded profile is built from the already transformed loop; the nuts and
            // cylinder receive local points plus the transform.
            geometries.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { loop }, transform.OfVector(XYZ.BasisY), f));
            geometries.Add(hangerNutBuilder.CreateGeometry(transform, nutPos, S));
            geometries.Add(hangerNutBuilder.CreateGeometry(transform, nutPos2, S));

            // The screw cylinder starts at nutPos3 and runs up to a height worked out from pos6 and
            // the pos5-pos6 span.
            geometries.Add(GeometryUtils.CreateCylinder(nutPos3, XYZ.BasisZ, (pos6.Z + pos5.DistanceTo(pos6)) - nutPos3.Z, S / 2, transform));
            // The rod nut sits E along X from nutPos. Its Z is raised by the screw-nut height and
            // lowered by the rod-nut height, so equal heights leave Z at nutPos.Z.
            if (!isStrapHanger)
            {
                geometries.Add(hangerNutBuilder.CreateGeometry(transform, new XYZ(nutPos.X + s, nutPos.Y, nutPos.Z + hangerNutBuilder.GetHeight(S) - hangerNutBuilder.GetHeight(rodDiameter)), rodDiameter));
            }
            // The list holds four objects for strap hangers and five otherwise.
            return geometries;
        }
    }
}
