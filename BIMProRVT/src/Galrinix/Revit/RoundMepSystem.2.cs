/*
 * Size rules for round MEP curves. The outer size comes from the outside-diameter parameter when
 * it exists, else from the curve's Diameter, and it is always square. The inner size equals the
 * outer size. The main primary size uses the first diameter parameter found and adds no
 * insulation.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System.Collections.Generic;

namespace Galrinix.Revit
{
    internal abstract class RoundMepSystem : MepSystem
    {
        private static readonly IEnumerable<string> possibleDiameterParameterNames = new List<string>() { Static.Constants.Properties.DIAMETER, Static.Constants.Properties.DIAMETER_TRADE_SIZE };

        public RoundMepSystem(Element element) : base(element) { }

        public override MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = true)
        {
            MEPCurve mep = this.element as MEPCurve;
            string name = Static.Constants.Properties.OUTSIDE_DIAMETER;
            if (ParameterExist(name))
            {
                return GetMepSizeByParameter(name, includeInsulation);
            }

            // For example, diameter 0.5 with insulation thickness 0.05 gives MepSize(0.6, 0.6).
            double size = mep.Diameter + GetInsulationSize(includeInsulation);
            return new MepSize(size, size);
        }

        public override MepSize GetInnerMepSize(bool includeInsulation)
        {
            return GetOuterMepSize(includeInsulation);
        }

        public override MepSize GetMainPrimaryMepSize()
        {
            foreach (string name in possibleDiameterParameterNames)
            {
                if (ParameterExist(name))
                {
                    return GetMepSizeByParameter(name, false);
                }
            }

            return GetOuterMepSize(false);
        }
    }
}
