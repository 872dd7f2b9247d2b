using System.Collections.Generic;

namespace DirectShapeModel.Hangers.Clamps;

/// <summary>
/// Trapeze clamp owner whose trapezes hang on wires. RightWire names the outer right one.
/// </summary>
public interface IWiredTrapezeClampsOwner : ITrapezesClampsOwner
{
    List<TrapezeWireModel> TrapezeWireModels { get; set; }
    TrapezeWireModel RightWire { get; }
}
