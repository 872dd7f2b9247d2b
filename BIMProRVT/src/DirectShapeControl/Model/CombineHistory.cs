/*
 * Records how two tiers were combined as a recursive tree: each side keeps its offset, its tier
 * type, the names of the tiers merged into it and, optionally, its own earlier combine history.
 */
using DirectShapeControl.Model.Enums;
using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    public class CombineHistory
    {
        public double LowerTierOffset { get; set; }

        public double UpperTierOffset { get; set; }

        public TrapezeHangerTierTypes LowerTierType { get; set; }

        public TrapezeHangerTierTypes UpperTierType { get; set; }

        public CombineHistory LowerTierHistory { get; set; }

        public CombineHistory UpperTierHistory { get; set; }

        public List<string> LowerTierCombinedTiers { get; set; } = new List<string>();

        public List<string> UpperTierCombinedTiers { get; set; } = new List<string>();
    }
}
