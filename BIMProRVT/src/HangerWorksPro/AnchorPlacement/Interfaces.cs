using System;
namespace HangerWorksPro.AnchorPlacement
{
    /// <summary>
    /// Structural family element data.
    /// </summary>
    internal interface IAnchorModelData
    {
        /// <summary>
        /// StructureFamilyType.
        /// </summary>
        String StructureFamilyType { get; }

        /// <summary>
        /// StructureThickness.
        /// </summary>
        Double StructureThickness { get; }

        /// <summary>
        /// RodCutLength.
        /// </summary>
        Double RodCutLength { get; }
    }

    /// <summary>
    /// Anchor rule data.
    /// </summary>
    internal interface IAnchorRuleData
    {
        /// <summary>
        /// Anchor shape.
        /// </summary>
        AnchorShape AnchorShape { get; }

        /// <summary>
        /// Anchor type.
        /// </summary>
        String AnchorType { get; }

        /// <summary>
        /// Anchor description.
        /// </summary>
        String AnchorDescription { get; }

        /// <summary>
        /// Anchor structure type.
        /// </summary>
        String AnchorStructureType { get; }

        /// <summary>
        /// Anchor connection type.
        /// </summary>
        String AnchorConnectionType { get; }
        
        /// <summary>
        /// Anchor conservative rod extension.
        /// </summary>
        Double AnchorRodExtension { get; }
    }
}
