using ObroLix.HELPERS.Annotations;
using ViewFrames;

namespace Tags.Model
{
    /// <summary>
    /// How a rule's tags are placed: the tag type ("Family: Type"), its leader, and where it goes
    /// around the element.
    /// </summary>
    public interface ITagPlacementSettings
    {
        string TagName { get; set; }
        bool AddLeader { get; set; }
        bool AddLeaderElbow { get; set; }
        bool AddLeaderGap { get; set; }
        AnnotationPlacementType AnnotationPlacementType { get; set; }
        AnnotationPositionType AnnotationPositionType { get; }
    }
}
