/*
 * Relates each hanger type to the enum values allowed as its subtypes, held in one static table
 * built when the type loads. GetDefault picks the first subtype's description. Both validity
 * checks compare a candidate's description with the type's list, so subtypes are always matched as
 * description text.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.Enums.CableHangers;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.Model.Enums
{
    public static class HangerTypesRelations
    {
        /// <summary>
        /// A type missing from this table has no subtypes. The two square-lock types share one
        /// enum, and each gets a single value: DEFAULT or PAD.
        /// </summary>
        private static readonly Dictionary<HangerTypes, List<System.Enum>> TypeToSubTypes = new Dictionary<HangerTypes, List<System.Enum>>
        {
            { HangerTypes.TRAPEZE, typeof(TrapezeHangerTierTypes).GetValidEnumValues() },
            { HangerTypes.J, typeof(JHangerTypes).GetValidEnumValues() },
            { HangerTypes.CLEVIS, typeof(ClevisHangerTypes).GetValidEnumValues() },
            { HangerTypes.FULL_STRAP, typeof(FullStrapHangerTypes).GetValidEnumValues() },
            { HangerTypes.HALF_STRAP, typeof(HalfStrapHangerTypes).GetValidEnumValues() },
            { HangerTypes.ROUND_STRAP, typeof(RoundStrapHangerTypes).GetValidEnumValues() },
            { HangerTypes.BAND, typeof(BandHangerTypes).GetValidEnumValues() },
            { HangerTypes.PIPE_ROLLER, typeof(PipeRollerHangerTypes).GetValidEnumValues() },
            { HangerTypes.PIPE_CONDUIT_CLAMP, typeof(PipeConduitClampHangerTypes).GetValidEnumValues() },
            { HangerTypes.ADJUSTABLE_SWIVEL_RING, typeof(AdjustableSwivelRingHangerTypes).GetValidEnumValues() },
            { HangerTypes.CABLE_STRAP, typeof(CableStrapHangerTypes).GetValidEnumValues() },
            { HangerTypes.CABLE_UNISTRUT, typeof(CableMultiTierHangerTypes).GetValidEnumValues() },
            { HangerTypes.SQUARELOCK, new List<System.Enum> { CableSquareLockHangerTypes.DEFAULT } },
            { HangerTypes.SQUARELOCKPAD, new List<System.Enum> { CableSquareLockHangerTypes.PAD } },
            { HangerTypes.CABLE_CLEVIS, typeof(CableClevisHangerTypes).GetValidEnumValues() },
            { HangerTypes.SPLIT_RING, typeof(SplitRingHangerTypes).GetValidEnumValues() },
            { HangerTypes.SPLIT_RING_STRAP, typeof(SplitRingStrapHangerTypes).GetValidEnumValues() },
            { HangerTypes.TEAR_DROP, typeof(TearDropHangerTypes).GetValidEnumValues() }
        };

        public static string GetDefault(this HangerTypes hangerType)
        {
            // Unmapped types fall back to their own description. For mapped types the first value
            // in the list wins, so list order decides the default.
            return TypeToSubTypes.ContainsKey(hangerType) ? TypeToSubTypes[hangerType].FirstOrDefault().GetDescription() : hangerType.GetDescription();
        }

        public static bool IsSubTypeValidForType(this HangerTypes hangerType, string subType)
        {
            // Null or empty text and unmapped types are rejected before any lookup. Matching is
            // case-sensitive, and two enum values with the same description count as one.
            if (string.IsNullOrEmpty(subType) || !TypeToSubTypes.ContainsKey(hangerType))
                return false;

            return TypeToSubTypes[hangerType].Select(t => t.GetDescription()).Contains(subType);
        }

        public static bool IsSubTypeValidForType(this HangerTypes hangerType, System.Enum subType)
        {
            // Converts the value to its description and delegates. A value from an unrelated enum
            // still passes if its description matches.
            return IsSubTypeValidForType(hangerType, subType.GetDescription());
        }
    }
}
