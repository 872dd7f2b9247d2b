using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.Hangers
{
    /// <summary>
    /// Options for hanger sources used to place hangers.
    /// </summary>
    public enum HangerSource
    {
        /// <summary>
        /// Option not selected.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// BrateRio PipeHangers family used to place a hanger.
        /// </summary>
        [Description("BrateRio Family")]
        BrateRioFamily,

        /// <summary>
        /// BrateRio FabPart family built to be used as the HangerAttachment only. Hanger is a full model.
        /// </summary>
        [Description("Fabrication Part")]
        FabricationPart
    }
}
