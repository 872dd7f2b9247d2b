/*
 * Holds the settings for grouping parallel runs as view-model properties. Each getter reads its
 * value by property name through Get and supplies a default, and each setter goes through
 * SetNotifyValidate. The length and angle defaults come from factory lambdas, while the integer
 * and enum pass their defaults as a third argument.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;
using System;

namespace ObroLix.HELPERS
{
    public class ParallelRunGroupingRule : IViewModel, ICloneable
    {
        public Length MaxOffset_Horizontal
        {
            // This default and the vertical offset's default are written as strings in fractional
            // foot-inch notation.
            get => Get(nameof(MaxOffset_Horizontal), () => new Length("2'", LengthUnits.FractionalFootInches));
            set => SetNotifyValidate(value);
        }

        public Length MaxOffset_Vertical
        {
            get => Get(nameof(MaxOffset_Vertical), () => new Length("4''", LengthUnits.FractionalFootInches));
            set => SetNotifyValidate(value);
        }

        public Length MaxOverall_Horizontal
        {
            get => Get(nameof(MaxOverall_Horizontal), () => new Length(10d, LengthUnits.FractionalFootInches));
            set => SetNotifyValidate(value);
        }

        public Angle AngleTolerance
        {
            get => Get(nameof(AngleTolerance), () => new Angle(2, AngleUnits.Degrees));
            set => SetNotifyValidate(value);
        }

        public int MinNumberOfRuns
        {
            get => Get(nameof(MinNumberOfRuns), null, 0);
            set => SetNotifyValidate(value);
        }

        public ParallelRunGrouping_SplitType SplitType
        {
            get => Get(nameof(SplitType), null, ParallelRunGrouping_SplitType.EvenGroupSize);
            set => SetNotifyValidate(value);
        }

        /// <summary>
        /// Makes a typed copy through CloneFields; the explicit ICloneable.Clone below forwards
        /// here, so both paths return the same kind of copy.
        /// </summary>
        public ParallelRunGroupingRule Clone()
        {
            return CloneFields<ParallelRunGroupingRule>();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
