/*
 * Holds the placement mode for hangers moved by hand, Recalculate unless set, and Clone returns a
 * new instance with the same mode.
 */
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.Model
{
    public class ManuallyMovedHangersSettings
    {
        public PlacementMode PlacementMode { get; set; } = PlacementMode.Recalculate;

        public ManuallyMovedHangersSettings()
        {
            
        }

        public ManuallyMovedHangersSettings Clone()
        {
            return new ManuallyMovedHangersSettings
            {
                PlacementMode = PlacementMode
            };
        }
        

    }
}
