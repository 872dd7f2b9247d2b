/*
 * Sizes shared by every hanger type: the MEP size plus material thickness and width. All three are
 * set in the constructor and stay publicly settable afterwards.
 */
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hangers.Dimensions.Base
{
    public abstract class HangerDimensions
    {
        public Length MepSize { get; set; }
        public Length MaterialThickness { get; set; }
        public Length MaterialWidth { get; set; }

        protected HangerDimensions(Length mepSize, Length materialThickness, Length materialWidth)
        {
            MepSize = mepSize;
            MaterialThickness = materialThickness;
            MaterialWidth = materialWidth;
        }
    }
}
