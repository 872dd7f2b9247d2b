using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using BradeLia.Data;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.XMLSettings;

namespace HangerWorksPro.AnchorPlacement {
    /// <summary>
    /// This class is used to store the user's preferences for anchor selection behavior and anchor description.
    /// </summary>
    public class AnchorRule : IAnchorRuleData {

        /// <summary>
        /// Serves as a unique identifier for the rule.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Tracks selection in the rule list and is stored on the model alongside the anchor data.
        /// </summary>
        public bool IsSelected {get; set;}

        /// <summary>
        /// Defaults to a zero length, so a new rule adds no rod extension.
        /// </summary>
        public Length RodExtensionLength { get; set; } = new Length();

        /// <summary>
        /// New rules start with a six-inch area of influence.
        /// </summary>
        public Length AreaOfInfluenceLength { get; set; }
            = new Length("6''", LengthUnits.FractionalInches);

        public string Description { get; set; }


        /// <summary>
        /// Every rule gets its own structure filter, named "Structure Filter" by default.
        /// </summary>
        public SelectAllLike.Model.Search SelectAllLikeRule { get; set; }
        = new SelectAllLike.Model.Search() { SearchName = "Structure Filter" };

        public AnchorShape AnchorShape { get; set; }
        public AnchorType AnchorType { get; set; }

        public AnchorConnectionType AnchorConnectionType { get; set; }

        public AnchorStructureType AnchorStructureType { get; set; }

        /// <summary>
        /// The interface members expose enums as their description text and the rod extension in
        /// decimal feet, e.g. a 2'' extension is read as about 0.1667.
        /// </summary>
        AnchorShape IAnchorRuleData.AnchorShape => AnchorShape;

        string IAnchorRuleData.AnchorType => AnchorType.GetDescription();

        string IAnchorRuleData.AnchorDescription => Description;

        string IAnchorRuleData.AnchorConnectionType => AnchorConnectionType.GetDescription();

        double IAnchorRuleData.AnchorRodExtension => RodExtensionLength[LengthUnits.DecimalFeet];

        string IAnchorRuleData.AnchorStructureType => AnchorStructureType.GetDescription();

        /// <summary>
        /// Three preset rules; their shapes are set directly, so they need not match what
        /// updateAnchorShape would derive for the same type and structure. Each read gives new
        /// rules, so settings that take them edit their own copies.
        /// </summary>
        internal static List<AnchorRule> BuiltInRules => new List<AnchorRule>() {
            new AnchorRule() {
                AnchorShape = AnchorShape.Cube,
                AnchorType = AnchorType.WeldLug,
                AnchorConnectionType = AnchorConnectionType.ExternallyThreaded,
                AnchorStructureType = AnchorStructureType.StructuralSteel,
                Description = "Anvil",
                RodExtensionLength = new Length("0''", LengthUnits.FractionalInches)
            },
            new AnchorRule() {
                AnchorShape = AnchorShape.TripleCylinder,
                AnchorType = AnchorType.CastInPlace,
                AnchorConnectionType = AnchorConnectionType.InternallyThreaded,
                AnchorStructureType = AnchorStructureType.MetalDeck,
                Description = "Bang It",
                RodExtensionLength = new Length("2''", LengthUnits.FractionalInches)
            },
            new AnchorRule() {
                AnchorShape = AnchorShape.TrapRevolve,
                AnchorType = AnchorType.CastInPlace,
                AnchorConnectionType = AnchorConnectionType.InternallyThreaded,
                AnchorStructureType = AnchorStructureType.WoodFormed,
                Description = "Wood Knocker",
                RodExtensionLength = new Length("1''", LengthUnits.FractionalInches)
            }
        };
    }
}
