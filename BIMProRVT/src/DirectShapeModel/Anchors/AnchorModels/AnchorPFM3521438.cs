/*
 * Registers one anchor type with MEF. The Export attribute publishes it under the base Anchor
 * contract, so a container that imports Anchor picks it up. The base receives a code, a label, two
 * sizes, a zero length and white.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Maths.Units;
using DirectShapeControl.Model.Anchors;

namespace DirectShapeModel.Anchors.AnchorModels
{
    [Export(typeof(DirectShapeControl.Model.Anchors.Anchor))]
    internal class AnchorPFM3521438 : DirectShapeControl.Model.Anchors.Anchor
    {
        public AnchorPFM3521438()
        : base("PFM3521438", "Bang-It+ Multi 1/4-3/8\"", new List<Length> { new Length("1/4\"", LengthUnits.FractionalFootInches), new Length("3/8\"", LengthUnits.FractionalFootInches) }, new Length("0\"", LengthUnits.FractionalFootInches), ColorCodes.WHITE)
        {

        }
    }
}
