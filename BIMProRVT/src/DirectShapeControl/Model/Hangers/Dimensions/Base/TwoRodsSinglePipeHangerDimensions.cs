/*
 * Dimensions for a two-rod hanger on one pipe. The base sizes start at Length.Zero, and every
 * value, including the name and both rod diameters, is set afterwards through public setters.
 */
using System;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hangers.Dimensions.Base
{
    public abstract class TwoRodsSinglePipeHangerDimensions : HangerDimensions
    {
        public String Name { get; set; }
        public Length SideRodOffset { get; set; }
        public Length BottomOffset { get; set; }
        public Length LeftRodDiameter { get; set; }
        public Length RightRodDiameter { get; set; }

        public TwoRodsSinglePipeHangerDimensions()
            : base(Length.Zero, Length.Zero, Length.Zero)
        {
        }
    }
}
