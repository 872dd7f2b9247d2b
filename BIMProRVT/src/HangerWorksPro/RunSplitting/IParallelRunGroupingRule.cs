/*
 * Limits for grouping parallel runs: horizontal and vertical offsets, overall width, slope
 * tolerance, minimum run count, split type and multi-tier flag.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;

namespace HangerWorksPro.RunSplitting
{
    internal interface IParallelRunGroupingRule
    {
        Length MaxHorizontalOffset { get; }
        Length MaxVerticalOffset { get; }
        Length MaxOverallWidth { get; }
        Angle SlopeTolerance { get; }
        int MinNumberOfRun { get; }
        ParallelRunGrouping_SplitType ParallelRunsSplitType { get; }
        bool IsMultiTier { get; }
    }
}
