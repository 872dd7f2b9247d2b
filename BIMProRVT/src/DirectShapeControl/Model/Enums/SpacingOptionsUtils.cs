/*
 * Maps each spacing option one to one to the sequence type used for layout, and supports the
 * reverse lookup.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Sequences;

namespace DirectShapeControl.Model.Enums
{
    public static class SpacingOptionsUtils
    {
        public static Dictionary<SpacingOptions, SequenceType> SequenceTypes = new Dictionary<SpacingOptions, SequenceType>
        {
            { SpacingOptions.None, SequenceType.None},
            { SpacingOptions.FixedEndDistance, SequenceType.MaxedSpacing},
            { SpacingOptions.BalancedEndSpacing, SequenceType.LastEqual},
            { SpacingOptions.UniformSpacing, SequenceType.Even}
        };

        public static SpacingOptions GetSpacingOptions(SequenceType sequenceType)
        {
            // Searches by value: Even gives UniformSpacing. A type with no entry gives the default
            // pair's Key, which is default(SpacingOptions).
            return SequenceTypes.FirstOrDefault(x => x.Value == sequenceType).Key;
        }

    }
}
