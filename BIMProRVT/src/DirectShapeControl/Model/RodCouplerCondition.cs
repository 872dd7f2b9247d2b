using BradeLia.Maths;
using BradeLia.Maths.Units;
using Rules.Model;
namespace DirectShapeControl.Model
{
    /// <summary>
    /// Contains data about the rod coupler and the conditions related.
    /// </summary>
    public class RodCouplerCondition : RulesCondition
    {
        /// <summary>
        /// Gets or sets the max length of the coupler.
        /// </summary>
        public Length MaxLength { get; set; } = new Length("6'", LengthUnits.FractionalFootInches);

        /// <summary>
        /// Gets or sets the coupler.
        /// </summary>
        public string Coupler { get; set; } = "Generic Coupling Nut";

        /// <summary>
        /// Initializes a new instance of the <see cref="RodCouplerCondition"/> class.
        /// </summary>
        public RodCouplerCondition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RodCouplerCondition"/> class.
        /// </summary>
        /// <param name="diameter">The diameter.</param>
        /// <param name="condition">The condition.</param>
        public RodCouplerCondition(Length diameter, Condition condition) : base(diameter, condition)
        {
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Cloned RodCouplerCondition.</returns>
        public override RulesCondition Clone()
        {
            // Size and Condition are cloned so the copy shares no mutable Length or Condition with
            // this instance; a null part stays null.
            return new RodCouplerCondition(Size?.Clone(), Condition?.Clone())
            {
                MaxLength = MaxLength?.Clone(),
                Coupler = Coupler,
            };
        }

        /// <summary>
        /// Determines whether [is in the range] [the specified diameter].
        /// </summary>
        /// <param name="diameter">The diameter.</param>
        /// <returns>
        ///   <c>true</c> if [is in the range] [the specified diameter]; otherwise, <c>false</c>.
        /// </returns>
        internal bool InRange(double diameter)
        {
            // Without a lower bound or a max length the rule cannot apply, so any diameter is
            // treated as outside the range.
            if (Size == null || MaxLength == null)
            {
                return false;
            }

            // All comparisons are done in decimal feet, so the diameter passed in must be in
            // decimal feet too.
            double minDiameter = Size[LengthUnits.DecimalFeet];

            // A TO rule with no upper size has no range to test, so it never matches.
            if (Condition == null || (Condition.Operator == global::Rules.ConditionOperators.TO && Condition.Size == null))
            {
                return false;
            }

            // With TO the condition size is the upper bound; with any other operator the
            // range collapses to the single size. For example, Size 3/8" and operator other than
            // TO (that is, ONLY) matches only 3/8" within the tolerance.
            var maxDiameter = Condition.Operator == global::Rules.ConditionOperators.TO
                                  ? Condition.Size[LengthUnits.DecimalFeet]
                                  : minDiameter;

            // Both ends are inclusive with a tolerance of 0.000001 ft, so values that differ only
            // by unit conversion still match.
            return diameter.IsBetween_Inclusive(minDiameter, maxDiameter, 0.000001);
        }

        /// <summary>
        /// Gets the display cut lengths value.
        /// </summary>
        /// <param name="fullRodLength">The full rod length.</param>
        /// <returns>Max length and the second cut length respecifly.</returns>
        internal string GetDisplayCutLengthsValue(double fullRodLength)
        {
            // The second cut is the rest of the rod after the max length. For example, a 10' rod
            // with a 6' max length gives "6', 4'"; a rod shorter than MaxLength gives a negative
            // second value.
            return $"{MaxLength}, {new Length(fullRodLength - MaxLength[LengthUnits.DecimalFeet], LengthUnits.FractionalFootInches)}";
        }
    }
}
