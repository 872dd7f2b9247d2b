/*
 * Holds the fixed measurements of a wire loop with a tail: a center point, loop and wire
 * diameters, tail part lengths and the gap between parallel wires. All values are set once through
 * the constructor. The static factories take only the center and the wire diameter and fill every
 * other value from cable-strap constants.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry;
using DirectShapeControl.Static;

namespace DirectShapeControl.Geometry
{
    internal class WireLoop
    {
        public XYZ Center { get; private set; }
        public double LoopDiameter { get; private set; }
        public double DistanceToTail { get; private set; }
        public double WireDiameter { get; private set; }
        public double TailStraightPartLength { get; private set; }
        public double TailSidePartLength { get; private set; }
        public double DistanceBetweenParallelWires { get; private set; }

        public WireLoop(XYZ center, double loopDiameter, double distanceToTail, double wireDiameter, double tailStraightPartLength, double tailSidePartLength, double distanceBetweenParallelWires)
        {
            Center = center;
            LoopDiameter = loopDiameter;
            DistanceToTail = distanceToTail;
            WireDiameter = wireDiameter;
            TailStraightPartLength = tailStraightPartLength;
            TailSidePartLength = tailSidePartLength;
            DistanceBetweenParallelWires = distanceBetweenParallelWires;
        }

        /// <summary>
        /// The distance to the tail is the loop radius plus a fixed extension. With a loop diameter
        /// of 0.1 and an extension of 0.02, it is 0.05 + 0.02 = 0.07. The straight tail part reuses
        /// the joint cylinder height.
        /// </summary>
        public static WireLoop CreateDefaultWireJoinLoop(XYZ loopCenter, double wireDiameter)
        {
            return new WireLoop(loopCenter, Constants.Geometry.CableStrap.DEFAULT_WIRE_JOIN_LOOP_DIAMETER, 0.5 * Constants.Geometry.CableStrap.DEFAULT_WIRE_JOIN_LOOP_DIAMETER + Constants.Geometry.CableStrap.WIRE_LOOP_EXTENSION, wireDiameter, Constants.Geometry.CableStrap.JOINT_CYLINDER_HEIGHT, Constants.Geometry.CableStrap.TAIL_SIDE_PART_LENGTH, Constants.Geometry.CableStrap.OFFSET_BETWEEN_WIRES);
        }

        /// <summary>
        /// Same defaults, with the loop centered at the origin.
        /// </summary>
        public static WireLoop CreateDefaultWireJoinLoop(double wireDiameter) => CreateDefaultWireJoinLoop(XYZ.Zero, wireDiameter);
    }
}
