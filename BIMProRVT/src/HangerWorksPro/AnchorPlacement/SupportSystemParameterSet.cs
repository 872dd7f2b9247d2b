/*
 * Groups the shared-parameter definitions that belong to one anchor position, so code given a set
 * can read or write that anchor's shape, type, description, connection, structure and rod
 * extension without knowing which anchor it is. Three fixed sets exist, Anchor1, Anchor2 and
 * Anchor, each tied to its AnchorIndex. AnchorShapes.Shapes holds one selector per shape that
 * picks that shape's parameter out of whichever set it is given. Sets compare equal by AnchorIndex
 * alone.
 */
using BradeLia.Data;

namespace HangerWorksPro.AnchorPlacement {
    internal class SupportSystemParameterSet {
        /// <summary>
        /// One parameter per AnchorShape value; each is reached through the matching selector in
        /// AnchorShapes.Shapes rather than by name.
        /// </summary>
        public ISharedParameter AnchorShapeNone { get; private set; }
        public ISharedParameter AnchorShapeCube { get; private set; }
        public ISharedParameter AnchorShapeCylinder { get; private set; }
        public ISharedParameter AnchorShapePyramid { get; private set; }
        public ISharedParameter AnchorShapeTrapezoidRevolve { get; private set; }
        public ISharedParameter AnchorShapeTripleCylinder { get; private set; }

        /// <summary>
        /// Describe the structure the anchor attaches to: its family type and its thickness.
        /// </summary>
        public ISharedParameter StructureFamilyType { get; private set; }
        public ISharedParameter StructureThickness { get; private set; }

        /// <summary>
        /// With private setters, values come only from the static initializers below.
        /// </summary>
        public AnchorIndex AnchorIndex { get; private set; }

        /// <summary>
        /// Keyed definitions named after the IAnchorRuleData members whose values an AnchorRule
        /// supplies; the rod extension that rule reports is in decimal feet.
        /// </summary>
        public KeyDefinition_SharedParam_HangerWorksPro AnchorRodExtension { get; private set; }
        public KeyDefinition_SharedParam_HangerWorksPro AnchorType { get; private set; }
        public KeyDefinition_SharedParam_HangerWorksPro AnchorDescription { get; private set; }
        public KeyDefinition_SharedParam_HangerWorksPro AnchorConnectionType { get; private set; }
        public KeyDefinition_SharedParam_HangerWorksPro AnchorStructureType { get; private set; }

        /// <summary>
        /// Only AnchorIndex is compared, so two sets for the same index count as equal even if
        /// their parameters differ; a null or non-set argument gives false.
        /// </summary>
        public override bool Equals(object obj) {
            var set = obj as SupportSystemParameterSet;
            return set != null &&
                   AnchorIndex == set.AnchorIndex;
        }

        /// <summary>
        /// Hashes on AnchorIndex alone to match Equals; the constant offset does not change which
        /// sets collide.
        /// </summary>
        public override int GetHashCode() {
            return 1460137776 + AnchorIndex.GetHashCode();
        }

        /// <summary>
        /// Set for the first anchor: each field points at its Anchor1-named definition, with the
        /// rod extension at Rod1AnchorExtension.
        /// </summary>
        internal static SupportSystemParameterSet Anchor1 = new SupportSystemParameterSet() {
            AnchorIndex = AnchorIndex.Anchor1,

            AnchorShapeNone = KeyDefs.HangerWorksPro.Anchor1Shape_None,
            AnchorShapeCube = KeyDefs.HangerWorksPro.Anchor1Shape_Cube,
            AnchorShapeCylinder = KeyDefs.HangerWorksPro.Anchor1Shape_Cylinder,
            AnchorShapePyramid = KeyDefs.HangerWorksPro.Anchor1Shape_Pyramid,
            AnchorShapeTrapezoidRevolve = KeyDefs.HangerWorksPro.Anchor1Shape_TrapezoidRevolve,
            AnchorShapeTripleCylinder = KeyDefs.HangerWorksPro.Anchor1Shape_TripleCylinder,

            AnchorRodExtension = KeyDefs.HangerWorksPro.Rod1AnchorExtension,
            AnchorType = KeyDefs.HangerWorksPro.Anchor1Type,
            AnchorDescription = KeyDefs.HangerWorksPro.Anchor1Description,
            AnchorConnectionType = KeyDefs.HangerWorksPro.Anchor1ConnectionType,
            AnchorStructureType = KeyDefs.HangerWorksPro.Anchor1StructureType,
            StructureFamilyType = KeyDefs.HangerWorksPro.Anchor1StructureFamily,
            StructureThickness = KeyDefs.HangerWorksPro.Anchor1StructureThickness
        };

        /// <summary>
        /// Same layout as Anchor1, with each definition taken from the Anchor2 or Rod2 names.
        /// </summary>
        internal static SupportSystemParameterSet Anchor2 = new SupportSystemParameterSet() {
            AnchorIndex = AnchorIndex.Anchor2,

            AnchorShapeNone = KeyDefs.HangerWorksPro.Anchor2Shape_None,
            AnchorShapeCube = KeyDefs.HangerWorksPro.Anchor2Shape_Cube,
            AnchorShapeCylinder = KeyDefs.HangerWorksPro.Anchor2Shape_Cylinder,
            AnchorShapePyramid = KeyDefs.HangerWorksPro.Anchor2Shape_Pyramid,
            AnchorShapeTrapezoidRevolve = KeyDefs.HangerWorksPro.Anchor2Shape_TrapezoidRevolve,
            AnchorShapeTripleCylinder = KeyDefs.HangerWorksPro.Anchor2Shape_TripleCylinder,

            AnchorRodExtension = KeyDefs.HangerWorksPro.Rod2AnchorExtension,
            AnchorType = KeyDefs.HangerWorksPro.Anchor2Type,
            AnchorDescription = KeyDefs.HangerWorksPro.Anchor2Description,
            AnchorConnectionType = KeyDefs.HangerWorksPro.Anchor2ConnectionType,
            AnchorStructureType = KeyDefs.HangerWorksPro.Anchor2StructureType,
            StructureFamilyType = KeyDefs.HangerWorksPro.Anchor2StructureFamily,
            StructureThickness = KeyDefs.HangerWorksPro.Anchor2StructureThickness
        };

        /// <summary>
        /// Set for AnchorIndex.Anchor, whose definitions carry no number in their names.
        /// </summary>
        internal static SupportSystemParameterSet Anchor = new SupportSystemParameterSet() {
            AnchorIndex = AnchorIndex.Anchor,

            AnchorShapeNone = KeyDefs.HangerWorksPro.AnchorShape_None,
            AnchorShapeCube = KeyDefs.HangerWorksPro.AnchorShape_Cube,
            AnchorShapeCylinder = KeyDefs.HangerWorksPro.AnchorShape_Cylinder,
            AnchorShapePyramid = KeyDefs.HangerWorksPro.AnchorShape_Pyramid,
            AnchorShapeTrapezoidRevolve = KeyDefs.HangerWorksPro.AnchorShape_TrapezoidRevolve,
            AnchorShapeTripleCylinder = KeyDefs.HangerWorksPro.AnchorShape_TripleCylinder,

            AnchorRodExtension = KeyDefs.HangerWorksPro.RodAnchorExtension,
            AnchorType = KeyDefs.HangerWorksPro.AnchorType,
            AnchorDescription = KeyDefs.HangerWorksPro.AnchorDescription,
            AnchorConnectionType = KeyDefs.HangerWorksPro.AnchorConnectionType,
            AnchorStructureType = KeyDefs.HangerWorksPro.AnchorStructureType,
            StructureFamilyType = KeyDefs.HangerWorksPro.AnchorStructureFamily,
            StructureThickness = KeyDefs.HangerWorksPro.AnchorStructureThickness
        };
    }
}
