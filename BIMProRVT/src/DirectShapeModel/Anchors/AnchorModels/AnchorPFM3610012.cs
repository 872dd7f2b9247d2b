/*
 * Declares a MEF-exported anchor with a single size of 1/2 inch. The size list still holds one
 * element rather than a bare length, followed by a zero length and yellow.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;

namespace DirectShapeModel.Anchors.AnchorModels
{
    [Export(typeof(DirectShapeControl.Model.Anchors.Anchor))]
    internal class AnchorPFM3610012 : DirectShapeControl.Model.Anchors.Anchor
    {
        public AnchorPFM3610012()
        : base("PFM3610012", "Bang-It+ Push-In 1/2\"", new List<Length> { new Length("1/2\"", LengthUnits.FractionalFootInches) }, new Length("0\"", LengthUnits.FractionalFootInches), ColorCodes.YELLOW)
        {

        }
    }
}
