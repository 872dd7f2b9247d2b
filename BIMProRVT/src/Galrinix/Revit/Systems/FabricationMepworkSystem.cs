/*
 * Sizes fabrication round parts purely from diameter parameters through GetMepSizeByParameter.
 * Each one falls back to the main primary diameter when it is at or below Constants.E, and adds
 * twice the insulation thickness when requested. The orientation flag is ignored.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Galrinix.Static;
using BradeLia.Maths;

namespace Galrinix.Revit.Systems
{
    internal class FabricationMepworkSystem : MepSystem
    {
        public FabricationMepworkSystem(Element element) : base(element)
        {
        }

        public override MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = false)
        {
            return GetMepSizeByParameter(Constants.Properties.OUTSIDE_DIAMETER, includeInsulation);
        }

        /// <summary>
        /// Insulation is added here too when requested, even though this is the inside diameter.
        /// </summary>
        public override MepSize GetInnerMepSize(bool includeInsulation)
        {
            return GetMepSizeByParameter(Constants.Properties.INSIDE_DIAMETER, includeInsulation);
        }

        public override MepSize GetMainPrimaryMepSize(bool includeInsulation = false, bool considerOrientation = true)
        {
            return GetMepSizeByParameter(Constants.Properties.MAIN_PRIMARY_DIAMETER, includeInsulation);
        }
    }
}
