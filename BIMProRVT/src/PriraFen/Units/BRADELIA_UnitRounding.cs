/*
 * Rounding choices, with each member's label text held in its Description attribute. None is zero,
 * so an unset value means no rounding.
 */
using System.ComponentModel;

namespace PriraFen.Units
{
    public enum BRADELIA_UnitRounding
    {
        [Description("<None>")]
        None = 0,

        [Description("To the nearest 1'")]
        Length_FeetInches_Nearest1Foot,

        [Description("To the nearest 6\"")]
        Length_FeetInches_Nearest6Inch,

        [Description("To the nearest Rounding Increment")]
        Length_Decimal_RoundingIncrement
    }

}
