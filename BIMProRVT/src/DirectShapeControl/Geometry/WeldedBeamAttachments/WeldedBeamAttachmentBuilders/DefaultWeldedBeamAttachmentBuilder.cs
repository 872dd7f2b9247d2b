/*
 * Builds Revit geometry for a welded beam attachment hung on a threaded rod: a U-shaped channel
 * profile, sized from a table by rod diameter and extruded along local Y, plus two hex nuts. The
 * MEF exports let the same builder be found as either a clamp builder or a welded beam attachment
 * builder. Both entry points reduce to one private method that needs only the rod diameter.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hardware.HangerNuts;
using HangerNutManagement = DirectShapeControl.Geometry.Hardware.HangerNuts.HangerNutManagement;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hardware;
using DirectShapeControl.Model.HangerClamps;
using DirectShapeControl.Model.WeldedBeamAttachment.WeldedBeamAttachmentDimensions;
using DirectShapeControl.Model.WeldedBeamAttachments;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.WeldedBeamAttachments.WeldedBeamAttachmentBuilders
{
    /// <summary>
    /// Exported under both interfaces, so a lookup by either contract resolves to this class.
    /// </summary>
    [Export(typeof(IClampBuilder))]
    [Export(typeof(IWeldedBeamAttachmentBuilder))]
    internal class DefaultWeldedBeamAttachmentBuilder : DefaultWeldedBeamAttachment, IWeldedBeamAttachmentBuilder, IClampBuilder
    {
        #region Public Members

        /// <summary>
        /// Only the rod's diameter is taken from the model.
        /// </summary>
        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, RodModel rodModel, bool isStrapHanger = false)
        {
            return GetGeometry(transform, center, rodModel.Diameter);
        }

        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, double rodDiameter, double clampAngle = 0, bool isStrapHanger = false)
        {
            return GetGeometry(transform, center, rodDiameter);
        }

        #endregion Public Members

        #region Private Members

        /// <summary>
        /// Points are built in local coordinates around center. Afterwards the transform is applied
        /// to the profile, and it is passed to the nut builder along with the local nut points.
        /// </summary>
        private IEnumerable<GeometryObject> GetGeometry(Transform transform, XYZ center, double rodDiameter)
        {
            ThrowIfDiameterIsNotValid(rodDiameter);

            // The base class check runs on the diameter before this size-table lookup, and each
            // dimension is then read in decimal feet, Revit's internal length unit.
            var dim = WeldedBeamAttachmentPofileDimensions.GetDimensionsBySize(rodDiameter);

            double Ea = dim.Ea[LengthUnits.DecimalFeet];
            double B = dim.B[LengthUnits.DecimalFeet];
            double H = dim.H[LengthUnits.DecimalFeet];
            double R = dim.R[LengthUnits.DecimalFeet];
            double S = dim.S[LengthUnits.DecimalFeet];
            double T = dim.T[LengthUnits.DecimalFeet];

            // A lies B/2 back along Y from center, so extruding by B along Y centres the part on
            // center. The leg tops sit at center's height.
            XYZ A = center - new XYZ(0, B / 2, 0);

            // B1 to B4 are the top corners of the two legs. Their inner faces are S apart, and
            // each leg is T thick in X.
            XYZ B1 = A - new XYZ(S / 2, 0, 0);
            XYZ B2 = B1 - new XYZ(T, 0, 0);
            XYZ B3 = A + new XYZ(S / 2, 0, 0);
            XYZ B4 = B3 + new XYZ(T, 0, 0);

            XYZ C1 = B2 - new XYZ(0, 0, Ea);
            XYZ C2 = B4 - new XYZ(0, 0, Ea);

            XYZ D1 = B1 - new XYZ(0, 0, Ea);
            XYZ D2 = B3 - new XYZ(0, 0, Ea);

            // The loop traces the outer U down and across, then the inner U back up. The outer
            // base is Ea+R below the leg tops and the inner floor is T higher. For example, Ea=1,
            // R=0.5 and T=0.25 put the outer base 1.5 down and the floor 1.25 down.
            var curves = new List<Curve>
            {
                Line.CreateBound(B1, B2),
                Line.CreateBound(B2, C1),
                Line.CreateBound(C1, C1 - new XYZ(0,0,R)),
                Line.CreateBound(C1 - new XYZ(0,0,R), C1 - new XYZ(0,0,R) + new XYZ(T, 0 ,0)),
                Line.CreateBound(C1 - new XYZ(0,0,R) + new XYZ(T, 0 ,0), C2 - new XYZ(0,0,R) - new XYZ(T,0,0)),
                Line.CreateBound(C2 - new XYZ(0,0,R) - new XYZ(T,0,0), C2 - new XYZ(0,0,R)),
                Line.CreateBound(C2 - new XYZ(0,0,R), C2),
                Line.CreateBound(C2, B4),
                Line.CreateBound(B4, B3),
                Line.CreateBound(B3, D2),
                Line.CreateBound(D2, C2 - new XYZ(0,0,R) - new XYZ(T,0,0) + new XYZ(0,0,T)),
                Line.CreateBound(C2 - new XYZ(0,0,R) - new XYZ(T,0,0) + new XYZ(0,0,T), C1 - new XYZ(0,0,R) + new XYZ(T, 0 ,0) + new XYZ(0,0,T)),
                Line.CreateBound(C1 - new XYZ(0,0,R) + new XYZ(T, 0 ,0) + new XYZ(0,0,T), D1),
                Line.CreateBound(D1, B1)
            };
            var curveLoop = CurveLoop.Create(curves);
            curveLoop.Transform(transform);
            var nutBuilder = HangerNutManagement.HangerNutBuilderManager.GetInstance().GetHangerNutGeometryByName("Hex Nut");
            var list = new List<GeometryObject>();
            // The extrusion direction is transformed like the loop, so it stays normal to the
            // local XZ profile.
            list.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { curveLoop }, transform.OfVector(XYZ.BasisY), B));
            // The first nut is placed on the inner floor, Ea+R-T below center.
            list.Add(nutBuilder.CreateGeometry(transform, center - new XYZ(0, 0, Ea + R - T), rodDiameter));
            // The second nut is offset one nut height below the outer base face, on the other side
            // of the base from the first nut.
            list.Add(nutBuilder.CreateGeometry(transform, center - new XYZ(0, 0, Ea + R + nutBuilder.GetHeight(rodDiameter)), rodDiameter));

            return list;
        }

        #endregion Private Members
    }
}
