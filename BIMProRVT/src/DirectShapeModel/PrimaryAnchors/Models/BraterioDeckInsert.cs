/*
 * Exposes the deck-insert anchor to MEF under the PrimaryAnchor contract, tying
 * RodTopHardware.DeckInsert to its catalog dimensions type and a fixed display name.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System.ComponentModel.Composition;

namespace DirectShapeModel.PrimaryAnchors.Models
{
    [Export(typeof(PrimaryAnchor))]
    class BraterioDeckInsert : PrimaryAnchor<BraterioDeckInsertDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.DeckInsert;

        public override string GetFullName()
        {
            return "Deck-Insert";
        }
    }
}
