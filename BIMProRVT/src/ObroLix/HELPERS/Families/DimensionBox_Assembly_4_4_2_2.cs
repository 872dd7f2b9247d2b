/*
 * Builds a dimension box around an assembly. The constructor first checks that the assembly has
 * straights and a straight parallel to the assembly X axis. It then centres the box on that
 * straight and sorts the geometry extents of every assembly element by signed distance along each
 * basis axis. Last, it places the family instance and attaches the box's own reference lines. The
 * Length properties read the ends of the sorted lists, and GetLengthParameters writes them,
 * clamped by the tolerance, into the six length parameters. If either check fails, IsValidToBox is
 * false and nothing is placed.
 */
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Maths;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using Dimensions_Revit;
using ObroLix.HELPERS.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;
using System.ComponentModel.Design;

namespace ObroLix.HELPERS.Families
{
    internal class DimensionBox_Assembly_4_4_2_2 : IBoxBasis_4_4_2_2
    {
        #region Class Variables
        /// <summary>
        /// Shared floor for the length parameters, used both for the near-zero test and as the
        /// minimum value written.
        /// </summary>
        private const double tolerance = 0.312500 / 120.000000;
        #endregion

        #region Settable Public Properties
        internal override VectorBasis_Revit VectorBasis { get; private protected set; }
        internal override XYZ InsertionPoint { get; private protected set; }
        internal override BIMProElement_Revit PlacementElement { get; private protected set; }
        internal override bool IsValidToBox { get; private protected set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// These are recomputed on every read from the sorted lists, so they only work once the
        /// constructor has passed both validity checks; on an invalid box the lists stay null.
        /// </summary>
        public double LengthX => InsertionPoint.DistanceTo(CoordsSortedOnX.Last(), VectorBasis.X);
        public double LengthX_Negate => InsertionPoint.DistanceTo(CoordsSortedOnX.First(), VectorBasis.X);
        public double LengthY => InsertionPoint.DistanceTo(CoordsSortedOnY.Last(), VectorBasis.Y);
        public double LengthY_Negate => InsertionPoint.DistanceTo(CoordsSortedOnY.First(), VectorBasis.Y);
        public double LengthZ => InsertionPoint.DistanceTo(CoordsSortedOnZ.Last(), VectorBasis.Z);
        public double LengthZ_Negate => InsertionPoint.DistanceTo(CoordsSortedOnZ.First(), VectorBasis.Z);
        public List<XYZ> CoordsSortedOnX { get; set; }
        public List<XYZ> CoordsSortedOnY { get; set; }
        public List<XYZ> CoordsSortedOnZ { get; set; }
        public AssemblyElementSet AssemblyElementSet { get; }
        private IEnumerable<BIMProElement_Revit> elements => this.AssemblyElementSet.Elements;
        private IEnumerable<BIMProElement_Revit> straights => elements.Where(x => x.IsStraight);
        #endregion

        #region Constructors
        public DimensionBox_Assembly_4_4_2_2(AssemblyElementSet assemblyElementSet, BIMProElementPool elementPool) : base(elementPool)
        {
            AssemblyElementSet = assemblyElementSet;
            // Without any straight there is nothing to anchor the box, so construction ends with
            // only AssemblyElementSet and IsValidToBox set.
            IsValidToBox = AssemblyElementSet.Straights.Any();
            if (!IsValidToBox) return;
            // The 'as' cast yields null if the assembly basis is another type; the sorting below
            // reads the basis from AssemblyElementSet, but the Length properties and
            // getDimensionReferences use VectorBasis.
            VectorBasis = AssemblyElementSet.Basis as VectorBasis_Revit;
            // Picks the first straight parallel to the assembly X axis; if none is parallel this
            // is null and construction stops early.
            PlacementElement = straights.FirstOrDefault(x => x.Basis.X.AsXYZ().IsParallelTo(AssemblyElementSet.Basis.X.AsXYZ()));
            IsValidToBox = PlacementElement != null;
            if (!IsValidToBox) return;
            // The box origin is the straight's centre, so every Length value is measured from this
            // point.
            InsertionPoint = PlacementElement.CenterXYZ;
            // Extents come from all assembly elements, not only straights, so non-straight
            // elements also widen the box.
            var Extents = elements.GetGeometryExtents();
            // Each axis gets its own ordering of the same extent points, giving the first and last
            // points per axis that the Length properties read.
            CoordsSortedOnX = XyzExtensions.SortPointsByDistanceTo_Signed(InsertionPoint, AssemblyElementSet.Basis.X.AsXYZ(), Extents);
            CoordsSortedOnY = XyzExtensions.SortPointsByDistanceTo_Signed(InsertionPoint, AssemblyElementSet.Basis.Y.AsXYZ(), Extents);
            CoordsSortedOnZ = XyzExtensions.SortPointsByDistanceTo_Signed(InsertionPoint, AssemblyElementSet.Basis.Z.AsXYZ(), Extents);
            // DimensionBox_BPElement must be assigned before getDimensionReferences runs, because
            // every reference it builds points at that element.
            DimensionBox_BPElement = PlaceFamilyInstanceAndCreateBPElement();
            DimensionBox_BPElement.SetDimensionableReferences(getDimensionReferences());
        }
        #endregion

        #region Private Methods
        private protected override void GetLengthParameters()
        {
            setParameterValuesForGivenDirection(LengthXParameter, LengthX, LengthXParameter_Negated, LengthX_Negate, DimensionBox_Assembly_4_4_2_2.tolerance);
            setParameterValuesForGivenDirection(LengthYParameter, LengthY, LengthYParameter_Negated, LengthY_Negate, DimensionBox_Assembly_4_4_2_2.tolerance);
            setParameterValuesForGivenDirection(LengthZParameter, LengthZ, LengthZParameter_Negated, LengthZ_Negate, DimensionBox_Assembly_4_4_2_2.tolerance);
        }

        /// <summary>
        /// Writes one axis as a pair of parameters, one for each side of the insertion point, so
        /// the box can extend unevenly in the two directions.
        /// </summary>
        private void setParameterValuesForGivenDirection(string length_ParameterName,
            double length,
            string lengthNegated_ParameterName,
            double length_Negated,
            double tolerance)
        {
            if (!length.IsValid()) return;
            // When both sides together are under the tolerance, both are set to the tolerance;
            // otherwise each side is raised to at least the tolerance on its own. For example,
            // lengths 0.5 and 0 give 0.5 and the tolerance, while 0 and 0 give the tolerance
            // twice.
            bool almostZero = length + length_Negated < tolerance;
            var parameter = (DimensionBoxFamilyInstance.LookupParameter(length_ParameterName));
            var parameter_Negated = (DimensionBoxFamilyInstance.LookupParameter(lengthNegated_ParameterName));
            parameter.Set(almostZero ? tolerance : Math.Max(length, tolerance));
            parameter_Negated.Set(almostZero ? tolerance : Math.Max(length_Negated, tolerance));
        }

        private List<DimensionableReference_4_4_2_2> getDimensionReferences()
        {
            // Only visible lines of the placed instance are considered, and the first line
            // parallel to each basis axis stands for that axis.
            var lines = GeometryUtils_4_4_2_2.GetLines(DimensionBoxFamilyInstance).Where(x => x.Visibility == Visibility.Visible);
            var xLine = lines.FirstOrDefault(line => line.Direction.IsParallelTo(VectorBasis.X));
            var yLine = lines.FirstOrDefault(line => line.Direction.IsParallelTo(VectorBasis.Y));
            var zLine = lines.FirstOrDefault(line => line.Direction.IsParallelTo(VectorBasis.Z));
            // Lines no longer than this get no reference, so a near-zero box side is not offered
            // for dimensioning.
            double minLength = 1d / 96d;
            var references = new List<DimensionableReference_4_4_2_2>();
            if (xLine != null && xLine.Length > minLength) { references.Add(new DimensionableReference_4_4_2_2() { Element = DimensionBox_BPElement, ReferenceLines = new List<Line>() { xLine } }); }
            if (yLine != null && yLine.Length > minLength) { references.Add(new DimensionableReference_4_4_2_2() { Element = DimensionBox_BPElement, ReferenceLines = new List<Line>() { yLine } }); }
            if (zLine != null && zLine.Length > minLength) { references.Add(new DimensionableReference_4_4_2_2() { Element = DimensionBox_BPElement, ReferenceLines = new List<Line>() { zLine } }); }


            // The family is hidden only after its lines have been collected; the returned
            // references keep those lines.
            hideFamily();
            return references;
        }
        /// <summary>
        /// Returns null for every assembly box.
        /// </summary>
        private protected override BIMProElement_Revit GetExistingBox()
        {
            return null;
        }
        #endregion
    }
}
