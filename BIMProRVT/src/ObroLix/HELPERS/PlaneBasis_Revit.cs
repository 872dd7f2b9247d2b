/*
 * Builds three planes through one shared origin from a vector basis, using each basis axis as a
 * plane normal.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS
{
    class PlaneBasis_Revit
    {
        public VectorBasis VectorBasis { get; set; }

        /// <summary>
        /// The slot order is fixed by the constructor: 0 has Z as its normal (XY), 1 has X (YZ) and
        /// 2 has Y (XZ). The named getters index these slots directly.
        /// </summary>
        private List<Plane> _planes = new List<Plane>();
        public IEnumerable<Plane> Planes => _planes.AsEnumerable();

        public Plane XY { get { return _planes[0]; } }
        public Plane YZ { get { return _planes[1]; } }
        public Plane XZ { get { return _planes[2]; } }

        public PlaneBasis_Revit(VectorBasis vectorBasis,XYZ origin)
        {
            VectorBasis = vectorBasis;
            _planes.Add(PlaneExtensions.CreateByNormalAndOrigin_Safe(vectorBasis.Z.AsXYZ(), origin, false));
            _planes.Add(PlaneExtensions.CreateByNormalAndOrigin_Safe(vectorBasis.X.AsXYZ(), origin, false));
            _planes.Add(PlaneExtensions.CreateByNormalAndOrigin_Safe(vectorBasis.Y.AsXYZ(), origin, false));
        }
    }
}
