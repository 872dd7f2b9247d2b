using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.HELPERS.Sheets
{
    /// <summary>
    /// Paper size options.
    /// </summary>
    public enum TitleBlockSize
    {
        /// <summary>
        /// 8.5 in x 11 in.
        /// </summary>
        [Description("A - 8.5\" x 11\"")]
        EightByEleven = 1,

        /// <summary>
        /// 11 in x 17 in.
        /// </summary>
        [Description("B - 11\" x 17\"")]
        ElevenBySeventeen = 2,

        /// <summary>
        /// 18 in x 24 in.
        /// </summary>
        [Description("C - 18\" x 24\"")]
        EighteenByTwentyfour = 3,

        /// <summary>
        /// 24 in x 36 in.
        /// </summary>
        [Description("D - 24\" x 36\"")]
        TwentyfourByThirtysix = 4,

        /// <summary>
        /// 30 in x 42 in.
        /// </summary>
        [Description("E1 - 30\" x 42\"")]
        ThirtyByFourtytwo = 5,

        /// <summary>
        /// 36 in x 48 in.
        /// </summary>
        [Description("E - 36\" x 48\"")]
        ThirtySixByFourtyEight = 6
    }

}
