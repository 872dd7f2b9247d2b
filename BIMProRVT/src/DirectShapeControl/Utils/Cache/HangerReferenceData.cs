using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.Utils.Cache
{
    /// <summary>
    /// What the hanger reference cache keeps for one element: the hangers aligned to it and the
    /// kind of element it is.
    /// </summary>
    public class HangerReferenceData
    {
        public AlignedModel SnapInfo { get; }
        public HangerReferenceElementType ElementType { get; }

        public HangerReferenceData(AlignedModel snapInfo, HangerReferenceElementType elementType)
        {
            SnapInfo = snapInfo;
            ElementType = elementType;
        }
    }
}
