/*
 * A hanger cut of type "Wedgy" that stores its hanger and index.
 */
using BradeLia.Data;

namespace Hangers_Revit
{
    class HangerWedgy : HangerCut
    {
        public HangerWedgy(Hanger hanger, int index)
        {
            Hanger = hanger;
            Index = index;
        }

        public override string Type { get { return "Wedgy"; } }
    }
}
