/*
 * Holds a Gripple hanger cut, storing its owning hanger and index and reporting the type
 * "Gripple".
 */
using BradeLia.Data;

namespace ObroLix.Hangers
{
    class HangerGripple : HangerCut
    {
        public override string Type { get { return "Gripple"; } }
        public HangerGripple(Hanger hanger, int index)
        {
            Hanger = hanger;
            Index = index;
        }
    }
}
