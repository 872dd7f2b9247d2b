/*
 * Adds a MEF-exported anchor entry. The constructor is parameterless so composition can create it,
 * and it hands the base a code, a label, sizes of 5/8 and 3/4 inch, a zero length and black.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeModel.Anchors.AnchorModels
{
    [Export(typeof(DirectShapeControl.Model.Anchors.Anchor))]
    internal class AnchorPFM3525834 : DirectShapeControl.Model.Anchors.Anchor
    {
        public AnchorPFM3525834()
        : base("PFM3525834", "Bang-It+ Multi 5/8-3/4\"", new List<Length> { new Length("5/8\"", LengthUnits.FractionalFootInches), new Length("3/4\"", LengthUnits.FractionalFootInches) }, new Length("0\"", LengthUnits.FractionalFootInches), ColorCodes.BLACK)
        {

        }
    }
}
