/*
 * Sizes Revit cable trays for the shared MepSystem logic, using either the base class's
 * orientation-aware size or width and height plus insulation. Inner and main primary sizes both
 * reuse the outer size, the latter without insulation.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Galrinix.Static;
using BradeLia.Revit.ElementDistillation;

namespace Galrinix.Revit.Systems
{
    class SystemCableTrayworkSystem : MepSystem
    {
        public SystemCableTrayworkSystem(Element element) : base(element) {}

        public override MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = true)
        {
            CableTray cableTray = element as CableTray;
            if (considerOrientation)
            {
                // Orientation handling, including insulation, is left to the base class.
                return GetOrientedMepCurveSize(cableTray, includeInsulation); ;
            }
            double insulationSize = GetInsulationSize(includeInsulation);
            return new MepSize(cableTray.Width + insulationSize, cableTray.Height + insulationSize);
        }

        public override MepSize GetInnerMepSize(bool includeInsulation)
        {
            return GetOuterMepSize(includeInsulation);
        }

        public override MepSize GetMainPrimaryMepSize()
        {
            return GetOuterMepSize(false);
        }

    }
}
