/*
 * An element hangers can be spaced along: its offset form type, MEP element, start, end and
 * direction, with a method to reverse that direction.
 */
using BradeLia.Elements;
using System.Numerics;

namespace HangerWorksPro.Spacing
{
    public interface IHangerSpaceable
    {
        OffsetFormType OffsetFormType { get; }
        bool IsFormTypeStraightSpacing { get; }
        IElement_MEP Element_MEP { get; }
        Vector3 Direction { get; }
        Vector3 Start { get; }
        Vector3 End { get; }
        void ReverseDirection();
    }
}
