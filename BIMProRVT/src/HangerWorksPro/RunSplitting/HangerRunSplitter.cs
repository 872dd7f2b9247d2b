namespace HangerWorksPro.RunSplitting
{
    using System.Collections.Generic;
    using System.Linq;
    using HangerWorksPro.Spacing;
    using BradeLia.Common.Enumerations;
    using BradeLia.Maths.Geometry;

    /// <summary>
    /// A class gathering the <see cref="HangerRun"/> elements
    /// </summary>
    internal class HangerRunSplitter
    {
        #region Properties

        private bool IsByOuter { get; }

        private double MaxOuterDistance { get; }

        /// <summary>
        /// A null grouping rule means runs are returned singly and never grouped into rack sets.
        /// </summary>
        private bool GroupIntoRackSets => GroupingRule != null;

        private IParallelRunGroupingRule GroupingRule { get; }

        private GroupingLineOptions GroupingLineOptions { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerRunSplitter"/> class.
        /// </summary>
        /// <param name="groupingRule">Grouping rules for parallel runs into Rack Sets.</param>
        /// <param name="isByOuter">Is the measurement starting from the outer tube(True) or center(False).</param>
        /// <param name="maxOuterDistance">Maximum outer distance between each hanger run to sets.</param>
        public HangerRunSplitter(
            IParallelRunGroupingRule groupingRule = null,
            bool isByOuter = true,
            double maxOuterDistance = double.MaxValue)
        {
            this.GroupingRule = groupingRule;
            // 1/24 foot, assuming feet, is half an inch: collinear pieces with up to this gap join
            // one run.
            this.GroupingLineOptions = new GroupingLineOptions
            {
                ColinearTolerance = 1f / 24, // Accept runs with this space between
            };
            if (this.GroupingRule != null)
            {
                // The rule's slope tolerance decides which runs count as parallel; without a rule
                // the options keep their default.
                this.GroupingLineOptions.ParallelTolerance = this.GroupingRule.SlopeTolerance;
            }

            this.IsByOuter = isByOuter;
            this.MaxOuterDistance = maxOuterDistance;
        }

        #endregion

        #region Methods

        internal List<IHangerRun> GetRuns(IEnumerable<IHangerSpaceable> elements)
        {
            // Get Hanger Run components

            if (!this.GroupIntoRackSets)
            {
                // Without a rule, maxOuterDistance and isByOuter have no effect.
                return elements.SplitIntoHangerRuns(this.GroupingLineOptions).ToList<IHangerRun>();
            }

            return elements
                  .SplitIntoHangerRackRuns(
                       this.GroupingRule,
                       this.GroupingLineOptions,
                       this.IsByOuter,
                       this.MaxOuterDistance)
                  .ToList<IHangerRun>();
        }

        #endregion
    }
}
