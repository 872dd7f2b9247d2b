/*
 * Abstract base holding three thickness values: any caller can set the joint and coupling
 * thicknesses, but only code in this assembly can set the cut thickness.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Constants;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.ElementSets;

namespace ObroLix.HELPERS
{
    internal abstract class ElementRoutingData
    {
        public double JointThickness { get; set; }
        public double CouplingThickness { get; set; }
        public double CutThickness { get; internal set; }

        protected ElementRoutingData()
        {

        }
    }

}
