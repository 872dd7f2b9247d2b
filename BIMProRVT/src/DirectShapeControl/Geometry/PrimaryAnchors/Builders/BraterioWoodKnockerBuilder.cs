/*
 * Registers a wood knocker builder under BraterioBuilder; it keeps the knocker base geometry and
 * reports WoodKnocker hardware.
 */
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
  [Export(typeof(BraterioBuilder))]
  class BraterioWoodKnockerBuilder : BraterioKnockerBuilder<DirectShapeModel.PrimaryAnchors.Dimensions.BraterioWoodKnockerDimensions>
  {
    public override DirectShapeModel.Enums.RodTopHardware RodTopHardware => DirectShapeModel.Enums.RodTopHardware.WoodKnocker;
  }
}
