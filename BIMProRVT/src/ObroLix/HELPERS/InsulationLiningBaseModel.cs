/*
 * Holds a fixed snapshot of a Revit insulation or lining element: which of three kinds it is (None
 * for any other subclass), plus its thickness and type id. All three are set once in the
 * constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace ObroLix.HELPERS
{
    internal class InsulationLiningBaseModel
    {
        public InsulationOrLining InsulationOrLining { get; private set; }
        public double Thickness { get; private set; }
        public ElementId TypeId { get; private set; }

        public InsulationLiningBaseModel(InsulationLiningBase insulationLiningBase)
        {
            // A null argument fails all three checks, lands on None, and then throws when
            // Thickness is read.
            if (insulationLiningBase is PipeInsulation pInsulation)
                InsulationOrLining = InsulationOrLining.PipeInsulation;
            else if (insulationLiningBase is DuctInsulation dInsulation)
                InsulationOrLining = InsulationOrLining.DuctInsulation;
            else if (insulationLiningBase is DuctLining dLining)
                InsulationOrLining = InsulationOrLining.DuctLining;
            else
                InsulationOrLining = InsulationOrLining.None;
            Thickness = insulationLiningBase.Thickness;
            TypeId = insulationLiningBase.GetTypeId();
        }
    }
}
