/*
 * A hanger cut whose Type is fixed as "Strap", built from its hanger and index.
 */
using BradeLia.Data;

namespace ObroLix.Hangers
{
    internal class HangerStrap : HangerCut
    {
        public override string Type => "Strap";

        public HangerStrap(Hanger hanger, int index)
        {
            Hanger = hanger;
            Index = index;
        }
    }
}
