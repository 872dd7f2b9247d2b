using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums.CableHangers;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.Model.Utils
{
    /// <summary>
    /// Static catalogues of hanger style descriptions, grouped by the kind of run each style can
    /// carry.
    /// </summary>
    internal class HangerModelUtils
    {
        /// <summary>
        /// List of types that support mono rod.
        /// </summary>
        public static readonly List<string> MonoRodTypes = new List<Type>
        {
            typeof(AdjustableSwivelRingHangerTypes),
            typeof(PipeConduitClampHangerTypes),
            typeof(BandHangerTypes),
            typeof(ClevisHangerTypes),
            typeof(JHangerTypes),
            typeof(PipeRollerHangerTypes)
        }.GetDescriptionsList();

        /// <summary>
        /// List of single types of hangers.
        /// </summary>
        public static readonly List<string> SingleTypes = MonoRodTypes.Union(new List<Type>
                {
                    typeof(CableStrapHangerTypes),
                    typeof(CableClevisHangerTypes),
                    typeof(FullStrapHangerTypes),
                    typeof(HalfStrapHangerTypes),
                    typeof(RoundStrapHangerTypes),
                    typeof(SplitRingHangerTypes),
                    typeof(SplitRingStrapHangerTypes),
                    typeof(TearDropHangerTypes)
                }
                .GetDescriptionsList())
            .ToList();

        /// <summary>
        /// List of multiple types of hangers.
        /// </summary>
        public static readonly List<string> MultipleTypes = new List<Type>
        {
            typeof(TrapezeHangerTierTypes)
        }.GetDescriptionsList();

        /// <summary>
        /// List of available for square ducr types.
        /// </summary>
        public static readonly List<string> DucrSquareTypes = new List<Type>
        {
            typeof(TrapezeHangerTierTypes),
            typeof(FullStrapHangerTypes),
            typeof(HalfStrapHangerTypes)
        }.GetDescriptionsList();

        /// <summary>
        /// List of available for round ducr types.
        /// </summary>
        public static readonly List<string> DucrRoundTypes = new List<Type>
        {
            typeof(RoundStrapHangerTypes),
            typeof(TrapezeHangerTierTypes),
            typeof(TearDropHangerTypes),
            typeof(SplitRingStrapHangerTypes)
        }.GetDescriptionsList();

        /// <summary>
        /// List of available for oval ducr types
        /// </summary>
        public static readonly List<string> DucrOvalTypes = new List<Type>
        {
            typeof(TrapezeHangerTierTypes)
        }.GetDescriptionsList();

        /// <summary> Gets all possible rod sizes </summary>
        /// <returns> All possible rod sizes </returns>
        public static List<Length> GetPossibleRodSizes()
        {
            // Diameters come from two sources: the anchor manager and the catalog's primary
            // anchors.
            IEnumerable<Length> anchors = AnchorManager.GetInstance().GetDiameters();
            IEnumerable<Length> primaryAnchors = CatalogRegister.Instance.GetPrimaryAnchorsDiameters();

            // Union already removes duplicates by Length equality; Distinct keeps the same result.
            return anchors.Union(primaryAnchors).Distinct().ToList();
        }

        /// <summary>
        /// A simple check if the provided type is in <see cref="SingleTypes"/>.
        /// </summary>
        /// <param name="type"> The type to check. </param>
        /// <returns> True if type is single.</returns>
        public static bool IsSingleHangerType(string type)
        {
            // Matching is by description string, so the text must match a listed description
            // exactly.
            return SingleTypes.Contains(type);
        }

        public static bool IsMonoRodHangerType(string type)
        {
            return MonoRodTypes.Contains(type);
        }
    }
}
