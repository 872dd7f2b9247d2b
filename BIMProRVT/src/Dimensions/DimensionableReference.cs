/*
 * Base for a point on a model element that a dimension can attach to, carrying the element, its
 * location, connector shape and size, and the kind of geometry referenced. Identity comes from a
 * Guid made at construction, so Equals and GetHashCode match only on that Id, while IsEquivalentTo
 * compares content: position within a tolerance, element form and id, geometry kind, and size.
 * GetText turns the element kind into a one-letter label, and the static GetClosest and
 * GetFurthest scan a set by distance from a given reference's Coord.
 */
using Elements;
using Dimensions.Common.Constants;
using System.Numerics;
using Dimensions.Common.Interfaces;
using BradeLia.Common;
using BradeLia.Common.Interfaces;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using Dimensions.Common.Enumerations;

namespace Dimensions
{
    public abstract class DimensionableReference : IDimensionableReference
    {
        #region -- Properties Parameters

        /// <summary>
        /// Assigned only by the parameterless constructor, which every constructor runs, so each
        /// instance gets its own Id.
        /// </summary>
        public Guid Id { get; private set; }
        public Vector3 Coord { get; set; }

        /// <summary>
        /// Explicit interface member exposing Element as object; setting a value that is not a
        /// BIMProElement stores null through the "as" cast.
        /// </summary>
        object IDimensionableReference.Element { get => Element; set => Element = value as BIMProElement; }

        public BIMProElement Element { get; set; }
        public ConnectorShape Shape { get; set; }
        public double Diameter { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public string DimensionableBPE_Builder { get; set; }

        /// <summary>
        /// Starts as None rather than null, because GetText and IsEquivalentTo call Equals on this
        /// string.
        /// </summary>
        public string GeometryObjectType { get; set; } = GeometryObjectTypes.None;
        public Vector3? GeometryDirection { get; set; }
        public Vector3? GeometryOrigin { get; set; }
        #endregion -- Properties Parameters

        #region -- Constructors
        public DimensionableReference()
        {
            Id = Guid.NewGuid();
        }

        public DimensionableReference(BIMProElement element) : this()
        {
            Element = element;
        }
        #endregion -- Constructors

        #region -- Methods

        /// <summary>
        /// Element must be set. The checks run in order and the first match wins: multi-direction,
        /// o-let/tap or hanger gives "C", then a flange gives "F", then a straight whose geometry
        /// is a Line gives "C", and anything else gives "E". For example, a straight referenced by
        /// a Face falls through to "E".
        /// </summary>
        public string GetText()
        {
            string result = string.Empty;
            if (Element.IsMultiDirection || Element.IsOLetOrTap || Element.IsHanger)
            {
                result = "C";
            }
            else if (Element.IsFlange)
            {
                result = "F";
            }
            else if (Element.IsStraight && GeometryObjectType.Equals(GeometryObjectTypes.Line, StringComparison.InvariantCultureIgnoreCase))
            {
                result = "C";
            }
            else
            {
                result = "E";
            }

            return result;
        }

        /// <summary>
        /// Two instances are equal only when their Ids match, so two references to the same spot on
        /// the same element are still unequal here; use IsEquivalentTo for content.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DimensionableReference DimensionableReference)
            {
                return Id.Equals(DimensionableReference.Id);
            }

            return false;
        }

        /// <summary>
        /// Hashes the Id only, so it stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 2108858624 + Id.GetHashCode();
        }

        /// <summary>
        /// Returns false when other is not a DimensionableReference; otherwise defers to the
        /// typed overload.
        /// </summary>
        public bool IsEquivalentTo(IDimensionableReference other) => other is DimensionableReference reference && IsEquivalentTo(reference);

        /// <summary>
        /// The shape of the other reference picks the size test. Both branches first need Coord
        /// within 1/32 inch (the name of the tolerance used), the same element form type and id,
        /// and the same geometry kind. Round connectors then need diameters within 1e-9. Other
        /// shapes match in either orientation, so 4 x 2 is equivalent to 2 x 4. other and both
        /// Elements must be non-null.
        /// </summary>
        public bool IsEquivalentTo(DimensionableReference other)
        {
            bool result = false;

            if (other.Shape == ConnectorShape.Round)
            {
                result = Coord.IsAlmostEqualTo_Point(other.Coord, BradeLia.Maths.Geometry.GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch) &&
                         Element.FormType.Equals(other.Element.FormType) &&
                         Element.Id.Equals(other.Element.Id) &&
                         this.GeometryObjectType.Equals(other.GeometryObjectType) &&
                         Math.Abs(Diameter - other.Diameter) <= 1e-9;
            }
            else
            {
                result = Coord.IsAlmostEqualTo_Point(other.Coord, BradeLia.Maths.Geometry.GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch) &&
                         Element.FormType.Equals(other.Element.FormType) &&
                         Element.Id.Equals(other.Element.Id) &&
                         this.GeometryObjectType.Equals(other.GeometryObjectType) &&
                         (Math.Abs(Width - other.Width) <= 1e-9 && Math.Abs(Height - other.Height) <= 1e-9 ||
                         Math.Abs(Width - other.Height) <= 1e-9 && Math.Abs(Height - other.Width) <= 1e-9);
            }

            return result;
        }

        /// <summary>
        /// The first item becomes the candidate, and each later item replaces it when its distance
        /// is less than or equal to the current best. On a tie the later item therefore wins. An
        /// empty sequence returns null.
        /// </summary>
        public static IDimensionableReference GetClosest(IDimensionableReference dimensionableReference, IEnumerable<IDimensionableReference> others)
        {
            IDimensionableReference result = null;

            foreach (var other in others)
            {
                if (result == null)
                {
                    result = other;
                }
                else if (ScalarFunctions.DistanceTo(dimensionableReference.Coord, other.Coord) is var dist && dist <= ScalarFunctions.DistanceTo(dimensionableReference.Coord, result.Coord))
                {
                    result = other;
                }
            }

            return result;
        }

        /// <summary>
        /// The typed sequence is passed through interface covariance, and the result is cast back;
        /// it is null only when others is empty.
        /// </summary>
        public DimensionableReference GetClosest(IEnumerable<DimensionableReference> others) => GetClosest(this, others) as DimensionableReference;

        /// <summary>
        /// Changes only the kind of geometry referenced (for example a face or line turned into a
        /// point); the stored direction and origin are kept.
        /// </summary>
        public void UpdateDimensionableReference(string geometryObjectType)
        {
            GeometryObjectType = geometryObjectType;
        }

        /// <summary>
        /// Sets all three geometry fields together, so passing null for direction or origin clears
        /// the stored value.
        /// </summary>
        public void UpdateDimensionableReference(string geometryObjectType, Vector3? geometryDirection, Vector3? geometryOrigin)
        {
            GeometryObjectType = geometryObjectType;
            GeometryDirection = geometryDirection;
            GeometryOrigin = geometryOrigin;
        }

        /// <summary>
        /// Same scan as GetClosest, but the comparison is strictly greater, so on a tie the earlier
        /// item is kept. An empty sequence returns null.
        /// </summary>
        public static IDimensionableReference GetFurthest(IDimensionableReference dimensionableReference, IEnumerable<IDimensionableReference> others)
        {
            IDimensionableReference result = null;

            foreach (var other in others)
            {
                if (result == null)
                {
                    result = other;
                }
                else if (ScalarFunctions.DistanceTo(dimensionableReference.Coord, other.Coord) is var dist && dist > ScalarFunctions.DistanceTo(dimensionableReference.Coord, result.Coord))
                {
                    result = other;
                }
            }

            return result;
        }

        public DimensionableReference GetFurthest(IEnumerable<DimensionableReference> others) => GetFurthest(this, others) as DimensionableReference;

        #endregion -- Methods
    }
}
