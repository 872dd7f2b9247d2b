/*
 * Carries the result of a hanger-to-hanger calculation: two offsets and a RodTopHardware value.
 * Both constructors only assign these values.
 */
using DirectShapeModel.Enums;

namespace DirectShapeControl.Model
{
    public class HangerToHangerCalculationResult
    {
        public double ZAttachemntPointOffset { get; set; }
        public double ZOffset { get; set; }
        public RodTopHardware RodTopHardware { get; set; }

        public HangerToHangerCalculationResult()
        {
        }

        public HangerToHangerCalculationResult(double zAttachemntPointOffset, double zOffset, RodTopHardware rodTopHardware)
        {
            ZAttachemntPointOffset = zAttachemntPointOffset;
            ZOffset = zOffset;
            RodTopHardware = rodTopHardware;
        }
    }
}
