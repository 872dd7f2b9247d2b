/*
 * A trapeze clamp owner that also has rods: a settable list plus separate left and right rod
 * accessors.
 */
using System.Collections.Generic;
using DirectShapeControl.Model;

namespace DirectShapeModel.Hangers.Clamps;

public interface IRoddedTrapezeClampsOwner : ITrapezesClampsOwner
{
    List<TrapezeRodModel> Rods { get; set; }
    TrapezeRodModel LeftRod { get; }
    TrapezeRodModel RightRod { get; }
}
