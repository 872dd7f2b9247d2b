/*
 * Adds a crossbolt length to the mono-rod hanger dimensions. Every other argument goes straight to
 * the base constructor, which also derives HangerRodLengthExtension, and CrossBolt is assigned
 * after that.
 */
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hangers.Dimensions.Base
{
    public class MonoRodCrossboltHangerDimensions : MonoRodHangerDimensions
    {
        public Length CrossBolt { get; protected set; }

        public MonoRodCrossboltHangerDimensions(Length mepSize, Length rodSize, Length topExtension, Length materialThickness, Length materialWidth, Length crossbolt, Length distanceBetweenNuts, Length rodTakeOut, Length rodExtensionBelow)
            : base(mepSize, rodSize, topExtension, materialThickness, materialWidth, distanceBetweenNuts, rodTakeOut, rodExtensionBelow)
        {
            CrossBolt = crossbolt;
        }
    }
}
