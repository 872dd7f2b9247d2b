/*
 * Sizes rectangular fabrication parts from the main primary width and depth parameters, each
 * widened by twice the insulation thickness. When orientation is considered, width and height swap
 * if the part's first Euler angle is within Constants.E of 90 or 270 degrees. The inner and main
 * primary sizes reuse the outer size, and the main primary size adds no insulation.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using BradeLia.Logging;
using BradeLia.Maths;

namespace Galrinix.Revit.Systems
{
    internal class FabricationRectMepworkSystem : MepSystem
    {
        public FabricationRectMepworkSystem(Element element) : base(element) { }

        public MepSize GetOrientedFabMepworkSize(bool includeInsulation)
        {
            FabricationPart mep = this.element as FabricationPart;
            double width = getDoubleParameter(Static.Constants.Properties.MAIN_PRIMARY_WIDTH) + GetInsulationSize(includeInsulation);
            double height = getDoubleParameter(Static.Constants.Properties.MAIN_PRIMARY_DEPTH) + GetInsulationSize(includeInsulation);
            try
            {
                double angle = GeometryUtils.GetEulerAnglesFromTransform(mep.GetTransform())[0];
                // For example, width 1 and depth 0.5 with 0.05 insulation give (1.1, 0.6), which
                // becomes (0.6, 1.1) for a part turned a quarter turn.
                if (ScalarMath.IsAlmostEqualTo(angle, System.Math.PI / 2, Static.Constants.E) || ScalarMath.IsAlmostEqualTo(angle, 3 * System.Math.PI / 2, Static.Constants.E))
                    return new MepSize(height, width);
            }
            catch (System.Exception e) 
            {
                // A failure reading the transform is logged, and the unswapped size is returned.
                Log.Instance.Error(e, $"Unable to calculate orientation-specific width and height of a fabrication part with ID {mep.Id}.");
            }
            return new MepSize(width, height);
        }

        public override MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = true)
        {
            if (considerOrientation) 
                return GetOrientedFabMepworkSize(includeInsulation);

            double width = getDoubleParameter(Static.Constants.Properties.MAIN_PRIMARY_WIDTH) + GetInsulationSize(includeInsulation);
            double height = getDoubleParameter(Static.Constants.Properties.MAIN_PRIMARY_DEPTH) + GetInsulationSize(includeInsulation);
            return new MepSize(width, height);
        }

        public override MepSize GetInnerMepSize(bool includeInsulation)
        {
            // Uses the default considerOrientation, so the inner size can come back swapped.
            return GetOuterMepSize(includeInsulation);
        }

        public override MepSize GetMainPrimaryMepSize()
        {
            return GetOuterMepSize(false);
        }
    }
}
