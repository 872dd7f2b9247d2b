using System.ComponentModel;
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;

namespace ObroLix.Hangers
{
    /// <summary>
    /// How hangers are spaced along a run. None is the zero default, so a setting never chosen
    /// reads as None.
    /// </summary>
    public enum HangerSpacingOptions
    {
        /// <summary>
        /// Option not selected.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Evenly space hangers.
        /// </summary>
        [Description("Evenly")]
        Evenly,

        /// <summary>
        /// Space hangers per defined spacing.
        /// </summary>
        [Description("Spacing")]
        Spacing
    }

    /// <summary>
    /// Whether hanger offsets follow the run direction or stay horizontal. None is the zero default
    /// for an unset option.
    /// </summary>
    public enum HangerOffsetOptions
    {
        /// <summary>
        /// Option not selected.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Offset hangers relative to the run.
        /// </summary>
        [Description("Run")]
        Run,

        /// <summary>
        /// Offset hangers relative to horizontal.
        /// </summary>
        [Description("Straight")]
        Straight
    }

    /// <summary>
    /// Placement data for one hanger: its coordinate, the connector it is measured from, and the
    /// host elements it attaches to.
    /// </summary>
    internal interface IHangerDefinition
    {
        XYZ Coord
        {
            get;
            set;
        }

        HangerPlacementRule HangerPlacementRule
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as object, so callers must cast to the concrete hanger they expect.
        /// </summary>
        object Hanger
        {
            get;
        }

        Connector Connector
        {
            get;
            set;
        }

        Length DistanceFromConnector
        {
            get;
            set;
        }

        Length MinimumOffsetForHosts
        {
            get;
        }

        System.Collections.Generic.List<Element> Hosts
        {
            get;
            set;
        }

        bool IsBearer
        {
            get;
            set;
        }

        string MaterialAbbreviation
        {
            get;
            set;
        }

        string ServiceAbbreviation
        {
            get;
            set;
        }

        string HangerBaseName
        {
            get;
            set;
        }
    }
}
