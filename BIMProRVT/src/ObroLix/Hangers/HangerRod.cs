/*
 * A hanger cut whose Type is fixed as "Rod", built from its hanger and index.
 */
using BradeLia.Data;

namespace ObroLix.Hangers
{
    internal class HangerRod : HangerCut
    {
        public override string Type => "Rod";

        public HangerRod(Hanger hanger, int index)
        {
            Hanger = hanger;
            Index = index;
        }
    }
}
