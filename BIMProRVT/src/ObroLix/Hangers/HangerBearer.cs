/*
 * A hanger cut of type "Bearer", built from a hanger and an index.
 */
using BradeLia.Data;

namespace ObroLix.Hangers
{
    class HangerBearer : HangerCut
    {
        public override string Type => "Bearer";

        public HangerBearer(BradeLia.Data.Hanger hanger, int index)
        {
            Hanger = hanger;
            Index = index;
        }
    }
}
