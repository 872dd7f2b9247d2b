/*
 * Extends the shared hanger sizes with rod measurements for a single-rod hanger. All values arrive
 * through the constructor, and the setters are protected except HangerRodLengthExtension, which is
 * private and computed once there.
 */
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hangers.Dimensions.Base
{
    public class MonoRodHangerDimensions : HangerDimensions
    {
        public Length RodSize { get; protected set; }
        public Length TopExtension { get; protected set; }
        public Length DistanceBetweenNuts { get; protected set; }
        public Length RodTakeOut { get; protected set; } // - U1
        public Length RodExtensionBelow { get; protected set; } // - U0
        public Length HangerRodLengthExtension { get; private set; } // - U2 - U0

        public MonoRodHangerDimensions(Length mepSize, Length rodSize, Length topExtension, Length materialThickness, Length materialWidth, Length distanceBetweenNuts, Length rodTakeOut, Length rodExtensionBelow)
            : base(mepSize, materialThickness, materialWidth)
        {
            MepSize = mepSize;
            RodSize = rodSize;
            TopExtension = topExtension;
            DistanceBetweenNuts = distanceBetweenNuts;
            RodTakeOut = rodTakeOut;
            RodExtensionBelow = rodExtensionBelow;
            // Summed once here from the two values just set, so a later change to
            // RodExtensionBelow or DistanceBetweenNuts through a subclass's protected setters
            // leaves this value unchanged.
            HangerRodLengthExtension = RodExtensionBelow + DistanceBetweenNuts;
        }
    }
}
