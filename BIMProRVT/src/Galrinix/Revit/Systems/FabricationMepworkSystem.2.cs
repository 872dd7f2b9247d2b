/*
 * Reads round fabrication part sizes as square values from the outside, inside and main primary
 * diameter parameters. Outer and inner sizes add insulation and fall back to the main primary
 * diameter below Constants.E. The main primary size adds neither insulation nor orientation.
 */
using Autodesk.Revit.DB;

namespace Galrinix.Revit.Systems
{
    internal class FabricationMepworkSystem : MepSystem
    {
        public FabricationMepworkSystem(Element element) : base(element) { }

        public override MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = false)
        {
            return GetMepSizeByParameter(Static.Constants.Properties.OUTSIDE_DIAMETER, includeInsulation);
        }

        public override MepSize GetInnerMepSize(bool includeInsulation)
        {
            return GetMepSizeByParameter(Static.Constants.Properties.INSIDE_DIAMETER, includeInsulation);
        }

        public override MepSize GetMainPrimaryMepSize()
        {
            double size = getDoubleParameter(Static.Constants.Properties.MAIN_PRIMARY_DIAMETER);
            return new MepSize(size, size);
        }
    }
}
