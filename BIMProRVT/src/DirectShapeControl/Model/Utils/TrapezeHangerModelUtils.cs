/*
 * Adjusts trapeze rods after the tier count changes, clamping each rod's tier range to the tiers
 * that exist or shifting its cover by a count difference. When only one tier remains, that tier
 * spans every rod.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeControl.Model.Utils
{
    internal class TrapezeHangerModelUtils
    {
        /// <summary>
        /// Update covering numbers of <see cref="TrapezeRodModel"/> and RodStart and RodCover of tiers.
        /// </summary>
        /// <param name="rods"> Rods of hanger. </param>
        /// <param name="tiers"> Tiers of hanger. </param>
        /// <param name="tiersCountDiff">Always 1.</param>
        public static void UpdateCovering(IEnumerable<TrapezeRodModel> rods,
            IEnumerable<TrapezeModel> tiers,
            int tiersCountDiff)
        {
            int tiersCount = tiers.Count();
            foreach (TrapezeRodModel rod in rods)
            {
                // Rods reaching past the last tier are clamped: with 3 tiers, start 2 and cover 2
                // become cover 1, while start 4 leaves a negative remainder and resets to start 0,
                // cover 1.
                if (rod.TierStart + rod.TierCover >= tiersCount)
                {
                    rod.TierCover = tiersCount - rod.TierStart >= 1 ? tiersCount - rod.TierStart : 1;
                    rod.TierStart = tiersCount - rod.TierStart >= 1 ? rod.TierStart : 0;
                }
                else if ((rod.TierCover + tiersCountDiff) > 0)
                {
                    rod.TierCover += tiersCountDiff;
                }
                else
                {
                    // If adding the difference would leave a cover of zero or less, the cover is
                    // set to 1.
                    rod.TierCover = 1;
                }
            }

            if (tiersCount == 1)
            {
                TrapezeModel firstTier = tiers.FirstOrDefault();
                firstTier.ThrowNullReferenceIfNull(nameof(firstTier));
                firstTier.RodStart = 0;
                // The single tier starts at rod 0 and covers the whole rod set.
                firstTier.RodCover = rods.Count();
            }
        }
    }
}
