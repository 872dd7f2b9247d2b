namespace HangerWorksPro.RunSplitting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using HangerWorksPro.Spacing;
    using BradeLia.Maths.Vectors;

    /// <summary>
    /// extension methods for <see cref="IHangerRun"/> objects
    /// </summary>
    internal static class IHangerRun_Extensions
    {
        #region Internal Methods

        /// <summary>
        /// Gets the fittings on the specified run matching the given filters.
        /// </summary>
        internal static List<IHangerSpaceable> GetFittings(
            this IHangerRun run,
            IEnumerable<OffsetFormType> offsetFormTypes)
        {
            // The always-true filter keeps any element whose offset form type is listed and which
            // has at least one connector.
            return GetFittings(run, offsetFormTypes, (_, __) => true);
        }

        /// <summary>
        /// Gets the fittings on the specified run matching the given filters.
        /// </summary>
        internal static List<IHangerSpaceable> GetFittings(
            this IHangerRun run,
            IEnumerable<OffsetFormType> offsetFormTypes,
            Func<Vector3, OffsetFormType, bool> filter)
        {
            // An element with no connectors is never returned, whatever the filter says.
            return run.RunElements.Where(
                x => offsetFormTypes.Contains(x.OffsetFormType) &&
                     x.Element_MEP.Connectors.Any(conn => filter(conn.Origin, x.OffsetFormType))).ToList();
        }

        /// <summary>
        /// Gets the starting fittings matching the filter on the specified run matching this end type.
        /// </summary>
        internal static List<IHangerSpaceable> GetStartFittings(
            this IHangerRun run,
            IEnumerable<OffsetFormType> offsetFormTypes)
        {
            return GetStartFittings(run, offsetFormTypes, (_, __) => true);
        }

        /// <summary>
        /// Gets the starting fittings matching the filter on the specified run matching this end type.
        /// </summary>
        internal static List<IHangerSpaceable> GetStartFittings(
            this IHangerRun run,
            IEnumerable<OffsetFormType> offsetFormTypes,
            Func<Vector3, OffsetFormType, bool> filter)
        {
            // 3 / 1152 feet is 1/32 inch, assuming coordinates are in feet: a connector this close
            // to the run start counts as touching it.
            return GetFittings(run, offsetFormTypes, filter)
                   .Where(
                       x => x.Element_MEP.Connectors.Any(
                           conn => LogicalFunctions.IsAlmostEqualTo_Point(conn.Origin, run.StartCoord, 3 / 1152d)))
                   .ToList();
        }

        /// <summary>
        /// Gets the end fittings matching the filter on the specified run matching this end type.
        /// </summary>
        internal static List<IHangerSpaceable> GetEndFittings(
            this IHangerRun run,
            IEnumerable<OffsetFormType> offsetFormTypes)
        {
            return GetEndFittings(run, offsetFormTypes, (_, __) => true);
        }

        /// <summary>
        /// Gets the end fittings matching the filter on the specified run matching this end type.
        /// </summary>
        internal static List<IHangerSpaceable> GetEndFittings(
            this IHangerRun run,
            IEnumerable<OffsetFormType> offsetFormTypes,
            Func<Vector3, OffsetFormType, bool> filter)
        {
            // Same 1/32 inch tolerance as the start fittings, measured against the run end
            // instead.
            return GetFittings(run, offsetFormTypes, filter)
                   .Where(
                       x => x.Element_MEP.Connectors.Any(
                           conn => LogicalFunctions.IsAlmostEqualTo_Point(conn.Origin, run.EndCoord, 3 / 1152d)))
                   .ToList();
        }

        #endregion
    }
}
