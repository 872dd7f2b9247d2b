/*
 * Maps each dimension kind to a factory that builds the matching rule. Callers look up the kind
 * and invoke the delegate, which creates a new rule object on every call instead of handing out
 * one shared instance.
 */
using Dimensions.Common.Enumerations;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;

namespace Dimensions.DimensionRules
{
    internal static class DimensionExtensions_4_4_2_2
    {
        /// <summary>
        /// The dictionary is wrapped as read-only, so entries cannot be added or replaced at run
        /// time. A kind with no entry makes the indexer throw KeyNotFoundException, while
        /// TryGetValue returns false.
        /// </summary>
        public static readonly ReadOnlyDictionary<BradeLiaDimensions, Func<IDimensionRule_4_4_2_2>> DimensionRuleMap = new ReadOnlyDictionary<Common.Enumerations.BradeLiaDimensions, Func<IDimensionRule_4_4_2_2>>(new Dictionary<BradeLiaDimensions, Func<IDimensionRule_4_4_2_2>>()
        {
                   { BradeLiaDimensions.GridToGrid , ()=> new DimensionRule_GridToGrid_4_4_2_2()},
                   { BradeLiaDimensions.Layout , ()=> new DimensionRule_Layout_4_4_2_2()},
                   { BradeLiaDimensions.Angles , ()=> new DimensionRule_Angles_4_4_2_2()},
                   { BradeLiaDimensions.Rotations , ()=> new DimensionRule_Rotations_4_4_2_2()},
                   { BradeLiaDimensions.Hangers , ()=> new DimensionRule_Hangers_4_4_2_2()},
                   { BradeLiaDimensions.Offsets , ()=> new DimensionRule_Offsets_4_4_2_2()},
                   { BradeLiaDimensions.OLets , ()=> new DimensionRule_OLets_4_4_2_2()},
                   { BradeLiaDimensions.OverallRuns , ()=> new DimensionRule_OverallRun_4_4_2_2()},
                   { BradeLiaDimensions.OverallEdgeToEdge , ()=> new DimensionRule_OverallEdgeToEdge_4_4_2_2()},
                   { BradeLiaDimensions.RollingOffsets , ()=> new DimensionRule_RollingOffsets_4_4_2_2()},
                   { BradeLiaDimensions.Straights , ()=> new DimensionRule_Straights_4_4_2_2()},
                   { BradeLiaDimensions.Taps , ()=> new DimensionRule_Taps_4_4_2_2()}
        });
    }
}
