using System.ComponentModel;
using BradeLia.Common.Attributes;
namespace ObroLix.HELPERS.PCF
{
    /// <summary>
    /// Pipe end type as per PCF code.
    /// </summary>
    public enum EndType
    {
        /// <summary>
        /// None.
        /// </summary>
        [Description("None")]
        None = 0,

        /// <summary>
        /// Ball and Socket 1.
        /// </summary>
        [Description("Ball and Socket 1")]
        BS,

        /// <summary>
        /// Butt Weld.
        /// </summary>
        [Description("Butt Weld")]
        BW,

        /// <summary>
        /// Clamped.
        /// </summary>
        [Description("Clamped")]
        CL,

        /// <summary>
        /// Compression.
        /// </summary>
        [Description("Compression")]
        CP,

        /// <summary>
        /// Flared.
        /// </summary>
        [Description("Flared")]
        FA,

        /// <summary>
        /// Flanged.
        /// </summary>
        [Description("Flanged")]
        FL,

        /// <summary>
        /// Gland.
        /// </summary>
        [Description("Gland")]
        GF,

        /// <summary>
        /// Glued.
        /// </summary>
        [Description("Glued")]
        GL,

        /// <summary>
        /// Liner / Clamp.
        /// </summary>
        [Description("Liner / Clamp")]
        LC,

        /// <summary>
        /// Liner Nut.
        /// </summary>
        [Description("Liner Nut")]
        LN,

        /// <summary>
        /// Reducing Liner / Nut.
        /// </summary>
        [Description("Reducing Liner / Nut")]
        LR,

        /// <summary>
        /// Male Part.
        /// </summary>
        [Description("Male Part")]
        MP,
        
        /// <summary>
        /// Push Fit.
        /// </summary>
        [Description("Push Fit")]
        PF,

        /// <summary>
        /// Plain End.
        /// </summary>
        [Description("Plain End")]
        PL,

        /// <summary>
        /// Ball and Socket 2.
        /// </summary>
        [Description("Ball and Socket 2")]
        SB,

        /// <summary>
        /// Screwed / Threaded.
        /// </summary>
        [Description("Screwed / Threaded")]
        SC,

        /// <summary>
        /// Socket Weld.
        /// </summary>
        [Description("Socket Weld")]
        SW
    }
}
