/*
 * Places two rods for one pipe, mirrored left and right of the center in X and dropped by the
 * bottom offset, each built from its own rod model. Typed Properties and HangerDimensions hide the
 * mono-rod ones. The settings setter keeps the base field in step, so the inherited insulation
 * code reads the same settings.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using DirectShapeControl.Model.Enums;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Geometry.Hangers.Base.Hangers
{
    public abstract class TwoRodsSinglePipeHanger : MonoRodHanger
    {
        /// <summary>
        /// Both are null while HangerDimensions is null.
        /// </summary>
        public Length LeftRodDiameter => HangerDimensions?.LeftRodDiameter;
        public Length RightRodDiameter => HangerDimensions?.RightRodDiameter;

        /// <summary>
        /// These members hide the base ones with new; the settings setter also assigns the base
        /// settings, which code holding a MonoRodHanger reference sees.
        /// </summary>
        protected new TwoRodsSinglePipeHangerSettings _properties { get; set; }

        public new TwoRodsSinglePipeHangerSettings Properties
        {
            get => _properties;
            set
            {
                _properties = value;
                // Without this, the inherited CreateHangerGeometry, which reads the base
                // Properties, would see stale or null settings.
                base._properties = value;
                UpdateDimensions();
            }
        }

        public new TwoRodsSinglePipeHangerDimensions HangerDimensions { get; protected set; }


        public override IList<GeometryObject> CreateRod(XYZ center, Transform transform)
        {
            // Offsets are converted to decimal feet, Revit's internal length unit, to match the
            // XYZ coordinates.
            var bottomOffset = HangerDimensions.BottomOffset[LengthUnits.DecimalFeet];
            var sideOffset = HangerDimensions.SideRodOffset[LengthUnits.DecimalFeet];

            // Example: sideOffset 0.5, bottomOffset 0.25 and center at the origin give rods at
            // (-0.5, 0, -0.25) and (0.5, 0, -0.25).
            var left = center + new XYZ(-sideOffset, 0, -bottomOffset);
            var right = center + new XYZ(sideOffset, 0, -bottomOffset);

            var geometry = new List<GeometryObject>();
            // Left uses Rod and right uses SecondRod. The list holds the left cylinder, the left
            // axis line, the right cylinder and the right axis line, in that order.
            geometry.AddRange(CreateSeparateRod(left, transform, Properties.Rod));
            geometry.AddRange(CreateSeparateRod(right, transform, Properties.SecondRod));

            return geometry;
        }

        private List<GeometryObject> CreateSeparateRod(XYZ center, Transform transform, RodModel rodModel)
        {
            return new List<GeometryObject>
            {
                GeometryUtils.CreateCylinder(center, XYZ.BasisZ, rodModel.Length, 0.5 * rodModel.Diameter, transform),
                Line.CreateBound(center, center + XYZ.BasisZ.Multiply(rodModel.Length)).CreateTransformed(transform)
            };
        }
    }
}
