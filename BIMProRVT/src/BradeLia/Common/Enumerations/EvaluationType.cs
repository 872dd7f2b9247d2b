/*
 * Comparison tests used to evaluate a value, each with a readable label.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum EvaluationType
    {
        [Description("None")]
        None = 0,
        /// <summary>
        /// Negations pair odd with even: EqualTo 1 and NotEqualTo 2, and from 7 to 12 each odd text
        /// test is followed by its negation, for example 9 BeginsWith and 10 DoesNotBeginWith. The
        /// ordering tests 3 to 6 don't pair this way.
        /// </summary>
        [Description("Is Equal To")]
        EqualTo = 1,
        [Description("Is Not Equal To")]
        NotEqualTo = 2,
        [Description("Is Greater Than")]
        IsGreaterThan = 3,
        [Description("Is Greater Than Or Equal To")]
        IsGreaterThanOrEqualTo = 4,
        [Description("Is Less Than")]
        IsLessThan = 5,
        [Description("Is Less Than Or Equal To")]
        IsLessThanOrEqualTo = 6,
        [Description("Contains")]
        Contains = 7,
        [Description("Does Not Contain")]
        DoesNotContain = 8,
        [Description("Begins With")]
        BeginsWith = 9,
        [Description("Does Not Begin With")]
        DoesNotBeginWith = 10,
        [Description("Ends With")]
        EndsWith = 11,
        [Description("Does Not End With")]
        DoesNotEndWith = 12
    }
}
