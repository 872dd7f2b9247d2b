/*
 * Declares a MEF-exported anchor with one size of 3/8 inch, kept as a one-element list. A
 * zero-inch length and the green colour code complete it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeModel.Anchors.AnchorModels
{
    [Export(typeof(DirectShapeControl.Model.Anchors.Anchor))]
    internal class AnchorPFM3610038 : DirectShapeControl.Model.Anchors.Anchor
    {
        public AnchorPFM3610038()
        : base("PFM3610038", "Bang-It+ Push-In 3/8\"", new List<Length> { new Length("3/8\"", LengthUnits.FractionalFootInches) }, new Length("0\"", LengthUnits.FractionalFootInches), ColorCodes.GREEN)
        {

        }
    }
}
