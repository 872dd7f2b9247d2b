using DirectShapeControl.Geometry.HangerClamps;

namespace DirectShapeControl.Geometry.WeldedBeamAttachments
{
    /// <summary>
    /// Builds the geometry of a welded beam attachment; WeldedBeamAttachmentBuilderManager finds
    /// the builders by this export.
    /// </summary>
    public interface IWeldedBeamAttachmentBuilder : IClampBuilder
    {
    }
}
