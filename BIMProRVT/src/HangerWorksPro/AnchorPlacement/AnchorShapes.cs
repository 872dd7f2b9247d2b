using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;

namespace HangerWorksPro.AnchorPlacement
{
    /// <summary>
    /// This class contains fields, including the parameter definition, so that the parameter for the anchor shape
    /// can be obtained, independent from the anchor index. This allows the parameter to then be used to check what
    /// shape the anchor is, accessed by the specified anchor index.
    /// </summary>
    public class AnchorShapes {
        /// <summary>
        /// Text shown for the shape in the interface.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Picks this shape's parameter out of a given parameter set, so one entry serves every
        /// anchor index.
        /// </summary>
        internal Func<SupportSystemParameterSet, ISharedParameter> GetParameter { get; }

        internal AnchorShapes(string displayName, Func<SupportSystemParameterSet, ISharedParameter> getParameter) {
            DisplayName = displayName;
            GetParameter = getParameter;
        }

        /// <summary>
        /// Holds one entry per AnchorShape value; looking up a shape with no entry throws.
        /// </summary>
        internal static Dictionary<AnchorShape, AnchorShapes> Shapes { get; } = new Dictionary<AnchorShape, AnchorShapes>() {
            { AnchorShape.None, new AnchorShapes("None", x => x.AnchorShapeNone) },
            { AnchorShape.Cube, new AnchorShapes("Cube", x => x.AnchorShapeCube) },
            { AnchorShape.Cylinder, new AnchorShapes("Cylinder", x => x.AnchorShapeCylinder) },
            { AnchorShape.Pyramid, new AnchorShapes("Pyramid", x => x.AnchorShapePyramid) },
            { AnchorShape.TrapRevolve, new AnchorShapes("Revolved Trapezoid", x => x.AnchorShapeTrapezoidRevolve) },
            { AnchorShape.TripleCylinder, new AnchorShapes("Triple Cylinder", x => x.AnchorShapeTripleCylinder) }
        };

    }
}
