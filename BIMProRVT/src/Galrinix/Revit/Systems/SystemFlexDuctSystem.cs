/*
 * Sizes flexible ducts as round: diameter plus insulation in both directions, with
 * considerOrientation ignored. Inner and main primary sizes reuse that value.
 */
using Autodesk.Revit.DB.Mechanical;
using Galrinix.Static;
using BradeLia.Revit.ElementDistillation;

namespace Galrinix.Revit.Systems
{
    class SystemFlexDuctSystem : MepSystem
    {
        public SystemFlexDuctSystem(Autodesk.Revit.DB.Element element) : base(element) { }

        public override MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = true)
        {
            FlexDuct flexduct = element as FlexDuct;
            // Width and height get the same value, so orientation cannot change the result.
            double size = flexduct.Diameter + GetInsulationSize(includeInsulation);
            return new MepSize(size, size);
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
