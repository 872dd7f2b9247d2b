using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.HELPERS.PCF
{
    /// <summary>
    /// 1-to-1 mapping of a combined FabPro element SKEY column and PCF element SKEY column to their corresponding component type.
    /// </summary>
    internal enum SKEYComponentType
    {
        /// <summary>
        /// None.
        /// </summary>
        [Description("None")]
        None = 0,

        /// <summary>
        /// Elbow (not specific).
        /// </summary>
        [Description("Elbow")]
        EL,

        /// <summary>
        /// Elbow (not specific).
        /// </summary>
        [Description("Elbow")]
        EB,

        /// <summary>
        /// Reducing elbow.
        /// </summary>
        [Description("ElbowReducing")]
        ER,

        /// <summary>
        /// Pipe bend (pulled).
        /// </summary>
        [Description("Bend")]
        PB,

        /// <summary>
        /// Pipe bend (welded).
        /// </summary>
        [Description("Bend")]
        BE,

        /// <summary>
        /// Mitre bend.
        /// </summary>
        [Description("BendMitre")]
        MI,

        /// <summary>
        /// 180 degree elbow return.
        /// </summary>
        [Description("Elbow-180return")]
        EU,

        /// <summary>
        /// 180 degree bend return.
        /// </summary>
        [Description("Bend-180return")]
        BU,

        /// <summary>
        /// Tee (not specific)
        /// </summary>
        [Description("Tee")]
        TE,

        /// <summary>
        /// Tee (not specific)
        /// </summary>
        [Description("Tee")]
        TY,

        /// <summary>
        /// Tee from two bend.
        /// </summary>
        [Description("TeedBend")]
        BT,

        /// <summary>
        /// Concentric reducer.
        /// </summary>
        [Description("ReducerConc")]
        RC,

        /// <summary>
        /// Concentric reducer.
        /// </summary>
        [Description("ReducerConc")]
        CPBW,

        /// <summary>
        /// Concentric reducer.
        /// </summary>
        [Description("ReducerConc")]
        CSBW,

        /// <summary>
        /// Eccentric reducer.
        /// </summary>
        [Description("ReducerEcc")]
        ESBW
    }
}
