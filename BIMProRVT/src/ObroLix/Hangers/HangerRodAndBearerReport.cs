/*
 * Holds a rod and bearer report's rows as HangerCutView entries, starting with an empty list.
 */
using System.Collections.Generic;

namespace ObroLix.Hangers
{
    internal class HangerRodAndBearerReport
    {
        public List<HangerCutView> RodsAndBearers { get; set; }
        public HangerRodAndBearerReport()
        {
            RodsAndBearers = new List<HangerCutView>();
        }
    }
}
