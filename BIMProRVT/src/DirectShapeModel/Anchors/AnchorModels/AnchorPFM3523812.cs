/*
 * Declares a MEF-exported anchor. Its base entry lists two sizes, 3/8 and 1/2 inch, each parsed
 * from a fractional foot-inch string, plus a zero-inch length and the gray colour code.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeModel.Anchors.AnchorModels
{
    [Export(typeof(DirectShapeControl.Model.Anchors.Anchor))]
    internal class AnchorPFM3523812 : DirectShapeControl.Model.Anchors.Anchor
    {
        public AnchorPFM3523812()
        : base("PFM3523812", "Bang-It+ Multi 3/8-1/2\"", new List<Length> { new Length("3/8\"", LengthUnits.FractionalFootInches), new Length("1/2\"", LengthUnits.FractionalFootInches) }, new Length("0\"", LengthUnits.FractionalFootInches), ColorCodes.GRAY)
        {

        }
    }
}
