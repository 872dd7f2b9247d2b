/*
 * Holds an anchor deck offset, and Clone copies it into a new, separate instance.
 */
namespace DirectShapeControl.Model
{
    public class AnchorDeckOffsetSettings
    {
        public double DeckOffset { get; set; }

        public AnchorDeckOffsetSettings()
        {
        }

        public AnchorDeckOffsetSettings Clone() => new AnchorDeckOffsetSettings { DeckOffset = this.DeckOffset };
    }
}
