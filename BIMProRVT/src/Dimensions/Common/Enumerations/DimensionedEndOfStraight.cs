/*
 * Which end or ends of a straight get dimensioned, with None first at value zero.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum DimensionedEndOfStraight
    {
        [Description("<None>")]
        None,
        [Description("Same End")]
        SameEnd,
        [Description("Nearest End")]
        NearestEnd,
        [Description("Both Ends")]
        BothEnds
    }
}
