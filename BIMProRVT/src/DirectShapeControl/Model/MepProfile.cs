/*
 * Describes an MEP element's cross-section as a circle with a center and a radius.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using Galrinix.Revit;

namespace DirectShapeControl.Model
{
    public class MepProfile
    {
        public XYZ Center { get; }

        public double Radius { get; }

        public MepProfile(XYZ center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>
        /// The center comes from the element's location line, and the radius is half the outer
        /// width, including insulation when includeInsulation is true.
        /// </summary>
        public MepProfile(Element mep, bool includeInsulation) : this(GeometryUtils.GetCenter(MepUtils.GetMepLocationLine(mep)),
            MepUtils.GetOuterMepSize(mep, includeInsulation, true).Width * 0.5)
        {
        }
    }
}
