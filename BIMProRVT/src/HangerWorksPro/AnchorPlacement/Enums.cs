using System.ComponentModel;
using BradeLia.Common.Attributes;
using BradeLia.UI.Extensions;
namespace HangerWorksPro.AnchorPlacement
{
    /// <summary>
    /// Connection type.
    /// </summary>
    public enum AnchorConnectionType
    {
        /// <summary>
        /// Zero with no Description, marking an unset connection type.
        /// </summary>
        None = 0,

        [Description("Internally Threaded")]
        InternallyThreaded = 1,

        [Description("Externally Threaded")]
        ExternallyThreaded = 2,

        [Description("Shallow Embedment")]
        ShallowEmbedment = 3
    }

    /// <summary>
    /// How anchored supports are set out. The anchor setup dialog lets a rule's offset be edited
    /// only when anchoring by the central mark.
    /// </summary>
    public enum AnchoringType
    {
        ByCentralMark
    }

    /// <summary>
    /// Anchor slot index; values are explicit, with None as zero for an unset slot.
    /// </summary>
    internal enum AnchorIndex
    {
        None = 0,
        Anchor1 = 1,
        Anchor2 = 2,
        Anchor = 3
    }

    /// <summary>
    /// Anchor shape.
    /// </summary>
    public enum AnchorShape
    {
        /// <summary>
        /// Zero with no image or description, marking an unset shape.
        /// </summary>
        None = 0,

        /// <summary>
        /// Cube is drawn with the weld lug image.
        /// </summary>
        [EmbeddedResourceImage("AnchorShape_WeldLug")]
        [Description("Cube")]
        Cube,

        /// <summary>
        /// Cylinder is drawn with the post-installed image.
        /// </summary>
        [EmbeddedResourceImage("AnchorShape_PostInstalled")]
        [Description("Cylinder")]
        Cylinder,

        /// <summary>
        /// Pyramid has no embedded image, so code reading the image attribute must cope with it
        /// missing.
        /// </summary>
        [Description("Pyramid")]
        Pyramid,

        /// <summary>
        /// Triple cylinder is drawn with the metal embed image.
        /// </summary>
        [EmbeddedResourceImage("AnchorShape_EmbedMetal")]
        [Description("Triple Cylinder")]
        TripleCylinder,

        /// <summary>
        /// Revolved trapezoid is drawn with the wood embed image.
        /// </summary>
        [EmbeddedResourceImage("AnchorShape_EmbedWood")]
        [Description("Revolve Trapezoid")]
        TrapRevolve
    }

    /// <summary>
    /// Describes the type of structural support that an anchor is being installed into.
    /// </summary>
    public enum AnchorStructureType
    {
        /// <summary>
        /// Zero marks an unset structure type; later members number on from 1.
        /// </summary>
        None = 0,

        [Description("Wood Formed")]
        WoodFormed,

        [Description("Pan Deck")]
        PanDeck,

        [Description("Metal Deck")]
        MetalDeck,

        [Description("Metal Deck with Bridge")]
        MetalDeckBridge,

        [Description("Structural Steel")]
        StructuralSteel
    }

    /// <summary>
    /// Anchor type.
    /// </summary>
    public enum AnchorType
    {
        /// <summary>
        /// Zero marks an unset anchor type; the others carry a tooltip for the user interface.
        /// </summary>
        None = 0,

        [Description("Post Installed")]
        [ToolTip("Installed into existing concrete")]
        PostInstalled,

        [Description("Cast In Place")]
        [ToolTip("Installed prior to pouring concrete")]
        CastInPlace,

        [Description("Weld Lug")]
        [ToolTip("Welded to structural steal")]
        WeldLug
    }
}
