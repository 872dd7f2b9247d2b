/*
 * Sizes Revit ducts. Round ducts, found by their type family name, get a square size from diameter
 * plus insulation; other ducts use the oriented base size or width and height plus insulation.
 * Inner and main primary sizes reuse the outer size.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Galrinix.Static;
using BradeLia.Revit.ElementDistillation;

namespace Galrinix.Revit.Systems
{
    class SystemDuctworkSystem : MepSystem 
    {
        public SystemDuctworkSystem(Element element) : base(element) { }

        public override MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = true)
        {
            Duct duct = element as Duct;
            if (IsRoundDuct())
            {
                // Round ducts ignore considerOrientation; for example, a diameter of 1.0 with an
                // insulation size of 0.1 gives 1.1 by 1.1.
                double size = duct.Diameter + GetInsulationSize(includeInsulation);
                return new MepSize(size, size);
            }
            if (considerOrientation)
            {
                return GetOrientedMepCurveSize(duct, includeInsulation); ;
            }
            double insulationSize = GetInsulationSize(includeInsulation);
            return new MepSize(duct.Width + insulationSize, duct.Height + insulationSize);
        }

        public override MepSize GetInnerMepSize(bool includeInsulation)
        {
            return GetOuterMepSize(includeInsulation);
        }

        public override MepSize GetMainPrimaryMepSize()
        {
            return GetOuterMepSize(false);
        }

        private bool IsRoundDuct()
        {
            // The == true comparison makes a non-duct element, or a missing type or family name,
            // count as not round.
            return (element as Duct)?.DuctType?.FamilyName?.Equals("Round Duct") == true;
        }

    }
}
