/*
 * Hanger that exposes its rod diameter as a Length and has a method to update its dimensions.
 */
using BradeLia.Maths.Units;

namespace DirectShapeControl.Geometry.Hangers
{
    public interface IDimensionalHanger
    {
        #region Properties

        Length RodDiameter { get; }

        #endregion

        #region Methods

        void UpdateDimensions();

        #endregion
    }
}
