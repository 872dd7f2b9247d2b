/*
 * Holds a settable list of trapeze wire models plus read-only left and right wire accessors.
 */
using DirectShapeModel;

using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    public interface IWireBased
    {
        #region Properties

        List<TrapezeWireModel> TrapezeWireModels { get; set; }
        TrapezeWireModel LeftWire { get; }
        TrapezeWireModel RightWire { get; }

        #endregion
    }
}
