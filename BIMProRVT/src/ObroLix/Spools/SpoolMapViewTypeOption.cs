using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.Spools
{
    /// <summary>
    /// Provides a list of view orientation options that can be used to build the views.
    /// </summary>
    public enum SpoolMapViewTypeOption
    {
        /// <summary>
        /// None provided.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Plan view orientation.
        /// </summary>
        [Description("Plan")]
        Plan,

        /// <summary>
        /// Isometric view orientation facing South East.
        /// </summary>
        [Description("South East Iso")]
        SEIsometric,

        /// <summary>
        /// Isometric view orientation facing South West.
        /// </summary>
        [Description("South West Iso")]
        SWIsometric,

        /// <summary>
        /// Isometric view orientation facing North East.
        /// </summary>
        [Description("North East Iso")]
        NEIsometric,

        /// <summary>
        /// Isometric view orientation facing North West.
        /// </summary>
        [Description("North West Iso")]
        NWIsometric,

        /// <summary>
        /// Isometric view orientation facing North.
        /// </summary>
        [Description("North Iso")]
        NIsometric,

        /// <summary>
        /// Isometric view orientation facing East.
        /// </summary>
        [Description("East Iso")]
        EIsometric,

        /// <summary>
        /// Isometric view orientation facing West.
        /// </summary>
        [Description("West Iso")]
        WIsometric,

        /// <summary>
        /// Isometric view orientation facing South.
        /// </summary>
        [Description("South Iso")]
        SIsometric,
    }

}
