/*
 * Base for round MEP curves. The outer size comes from the outside-diameter parameter when the
 * element has one, otherwise from MEPCurve.Diameter, plus twice the insulation thickness on
 * request. The inner size equals the outer size, and the main primary size tries the diameter
 * parameters in order before falling back to the outer size.
 */
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Galrinix.Static;
using BradeLia.Maths;
using System.Collections.Generic;

namespace Galrinix.Revit
{
    internal abstract class RoundMepSystem : MepSystem
    {
        /// <summary>
        /// Checked in this order by GetMainPrimaryMepSize; the first that exists is used.
        /// </summary>
        private static readonly IEnumerable<string> possibleDiameterParameterNames = new List<string>
        {
            Constants.Properties.DIAMETER,
            Constants.Properties.DIAMETER_TRADE_SIZE
        };

        public RoundMepSystem(Autodesk.Revit.DB.Element element) : base(element)
        {
        }

        /// <summary>
        /// considerOrientation is ignored because a round section is the same in every direction.
        /// For example, diameter 0.5 with thickness 0.05 gives 0.6 by 0.6.
        /// </summary>
        public override MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = true)
        {
            Autodesk.Revit.DB.MEPCurve mep = element as Autodesk.Revit.DB.MEPCurve;
            string name = Constants.Properties.OUTSIDE_DIAMETER;
            if(ParameterExist(name))
            {
                return GetMepSizeByParameter(name, includeInsulation);
            }

            double diameter = mep.Diameter + GetInsulationSize(includeInsulation);

            return new MepSize(diameter, diameter);
        }

        public override MepSize GetInnerMepSize(bool includeInsulation)
        {
            return GetOuterMepSize(includeInsulation, true);
        }

        public override MepSize GetMainPrimaryMepSize(bool includeInsulation = false, bool considerOrientation = true)
        {
            foreach (string name in possibleDiameterParameterNames)
            {
                if (ParameterExist(name))
                {
                    return GetMepSizeByParameter(name, includeInsulation);
                }
            }

            return GetOuterMepSize(includeInsulation, true);
        }
    }
}
