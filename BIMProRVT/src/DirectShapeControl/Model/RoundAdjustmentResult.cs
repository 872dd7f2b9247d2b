using BradeLia.Maths.Units;

namespace DirectShapeControl.Model
{
    /// <summary>
    /// Contains round adjustment info.
    /// </summary>
    public class RoundAdjustmentResult
    {
        /// <summary>
        /// Gets the new left adjustment.
        /// </summary>
        /// <value>The new left adjustment.</value>
        public Length NewLeftAdjustment { get; private set; }

        /// <summary>
        /// Gets the new right adjustment.
        /// </summary>
        /// <value>The new right adjustment.</value>
        public Length NewRightAdjustment { get; private set; }

        /// <summary>
        /// Gets the rounded total.
        /// </summary>
        /// <value>The rounded total.</value>
        public Length RoundedTotal { get; private set; }

        /// <summary>
        /// Gets the delta.
        /// </summary>
        /// <value>The delta.</value>
        public Length Delta { get; private set; }

        /// <summary>
        /// Gets the left adjustment.
        /// </summary>
        /// <value>The left adjustment.</value>
        public Length LeftAdjustment { get; private set; }

        /// <summary>
        /// Gets the right adjustment.
        /// </summary>
        /// <value>The right adjustment.</value>
        public Length RightAdjustment { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoundAdjustmentResult" /> class.
        /// </summary>
        /// <param name="newLeftAdjustment">The new left adjustment.</param>
        /// <param name="newRightAdjustment">The new right adjustment.</param>
        /// <param name="roundedTotal">The rounded total.</param>
        /// <param name="delta">The delta.</param>
        /// <param name="leftAdjustment">The left adjustment.</param>
        /// <param name="rightAdjustment">The right adjustment.</param>
        public RoundAdjustmentResult(Length newLeftAdjustment, Length newRightAdjustment, Length roundedTotal, Length delta, Length leftAdjustment, Length rightAdjustment)
        {
            // The result only stores the values passed in; the new and original adjustments are
            // kept side by side so callers can compare them, and nothing here checks that they
            // agree with RoundedTotal or Delta.
            NewLeftAdjustment = newLeftAdjustment;
            NewRightAdjustment = newRightAdjustment;
            RoundedTotal = roundedTotal;
            Delta = delta;
            LeftAdjustment = leftAdjustment;
            RightAdjustment = rightAdjustment;
        }
    }
}
