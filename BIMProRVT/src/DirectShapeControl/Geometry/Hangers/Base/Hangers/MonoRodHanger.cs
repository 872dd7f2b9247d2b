/*
 * Produces Revit geometry for a hanger hung from a single rod: an optional insulation insert
 * cylinder lying along Y and centered on the given point, and a rod cylinder rising along Z with
 * its axis line. Assigning Properties runs the abstract UpdateDimensions, so subclasses rebuild
 * HangerDimensions from each new settings object. The geometry methods read both, so settings must
 * be assigned first.
 */
using BradeLia.Maths.Units;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using DirectShapeControl.Model.Hangers.Settings;
using System.Collections.Generic;
using static DirectShapeControl.Static.Constants;
using BradeLia.Net.Extensions.System_Classes;
using System.ComponentModel.Composition;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;

namespace DirectShapeControl.Geometry.Hangers.Base.Hangers
{
    public abstract class MonoRodHanger : IDimensionalHanger, IInsulationInsertableHanger
    {
        public abstract void UpdateDimensions();
        /// <summary>
        /// Null while HangerDimensions is null.
        /// </summary>
        public Length RodDiameter => HangerDimensions?.RodSize;

        public virtual IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            var geometry = new List<GeometryObject>();
            // IncludeInsulation is nullable, and null and false both skip the insert; it is also
            // skipped when the settings do not implement IInsulationInsertable or select None.
            if (Properties.IncludeInsulation == true)
            {
                if (Properties is IInsulationInsertable settings && settings.InsulationInsert != InsulationInsertsTypes.None)
                {
                    geometry.Add(CreateInsulationInsert(transform, center, Properties.MepSize));
                }
            }

            return geometry;
        }
        protected MonoHangerSettings _properties { get; set; }
        public MonoHangerSettings Properties
        {
            get => _properties;
            set
            {
                _properties = value;
                UpdateDimensions();
            }
        }

        public MonoRodHangerDimensions HangerDimensions { get; protected set; }

        public GeometryObject CreateInsulationInsert(Transform transform, XYZ center, double mepSize)
        {
            transform.ThrowIfNull(nameof(transform));
            center.ThrowIfNull(nameof(center));

            var insertLength = Static.Constants.Geometry.INSULATION_INSERT_LENGTH;
            // The start is pulled back half the length so the cylinder is centered on center; a
            // length of 2 spans Y-1 to Y+1, and the radius is mepSize / 2.
            return GeometryUtils.CreateCylinder(center - XYZ.BasisY.Multiply(insertLength / 2), XYZ.BasisY,
                insertLength, mepSize / 2, transform);
        }

        public virtual IList<GeometryObject> CreateRod(XYZ center, Transform transform)
        {
            // The cylinder and its axis line both start at center and rise Rod.Length; the radius
            // is half of Rod.Diameter.
            return new List<GeometryObject>
            {
                GeometryUtils.CreateCylinder(center, XYZ.BasisZ, Properties.Rod.Length, 0.5 * Properties.Rod.Diameter, transform),
                Line.CreateBound(center, center + XYZ.BasisZ.Multiply(Properties.Rod.Length)).CreateTransformed(transform)
            };
        }
    }
}
