using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeModel.Enums;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using Autodesk.Revit.DB;

using static Autodesk.Revit.DB.XYZ;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    [Export(typeof(BraterioBuilder))]
    internal class BraterioMiniDropinBuilder : BraterioBuilder<BraterioMiniDropinDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.MiniDropin;

        private double Length => Dimension.LengthOverall.Value;
        /// <summary>
        /// Diameter reads LengthOverall, so the profile's radius is half the overall length.
        /// </summary>
        private double Diameter => Dimension.LengthOverall.Value;

        private double OutsideEdgeWidth => Dimension.OutsideEdgeWidth.Value;
        private double OutsideEdgeHeight => Dimension.OutsideEdgeHeight.Value;

        private double ThreadDepth => Dimension.ThreadDepth.Value;

        private double FullHeight => Length;

        // El offset es la profundidad de la rosca menos la altura del borde exterior
        public override double GetOffset() => ThreadDepth - OutsideEdgeHeight;

        // El offset de la barra es el mismo que el offset original
        public override double GetRodOffset() => ThreadDepth - OutsideEdgeHeight;

        /// <summary>
        /// The rod is extended by the full thread depth it screws into.
        /// </summary>
        public override double GetRodLengthExtensionOffset() => ThreadDepth;

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document doc = null)
        {
            // Obtenemos los puntos necesarios
            var origin = center - BasisZ.Multiply(ThreadDepth);
            var bottomRight = new XYZ(origin.X, origin.Y, origin.Z);
            var topRight = new XYZ(bottomRight.X, bottomRight.Y, bottomRight.Z + Length);
            var topEdge = new XYZ(topRight.X + (Diameter / 2.0), topRight.Y, topRight.Z);
            var bottomEdge = new XYZ(topEdge.X, topEdge.Y, topEdge.Z - Length + OutsideEdgeHeight);
            // The last segment returns diagonally from the lower edge to the axis, closing a
            // five-sided profile for revolving.
            var bottomLeftEdge = new XYZ(bottomEdge.X + OutsideEdgeWidth, bottomEdge.Y, bottomEdge.Z - OutsideEdgeHeight);

            // Creamos el perfil cerrado
            var curveLoop = new CurveLoop();
            curveLoop.Append(Line.CreateBound(bottomRight, topRight));
            curveLoop.Append(Line.CreateBound(topRight, topEdge));
            curveLoop.Append(Line.CreateBound(topEdge, bottomEdge));
            curveLoop.Append(Line.CreateBound(bottomEdge, bottomLeftEdge));
            curveLoop.Append(Line.CreateBound(bottomLeftEdge, bottomRight));
            curveLoop.Transform(transform);

            // Generamos una referencia al punto eje en la coordenada original ya que obtendremos
            // una nueva al transformar el perfil cerrado en la lista de geometrías
            var frame = new Frame(origin, BasisX, BasisY, BasisZ);
            // Frame is transformed separately because the revolution needs the axis in the same
            // coordinates as the transformed profile.
            frame.Transform(transform);

            // Realizamos la creación del átomo 3D con una rotación de 360 grados
            return new List<GeometryObject>()
            {
                GeometryCreationUtilities.CreateRevolvedGeometry(frame, new [] { curveLoop }, 0,2 * System.Math.PI),
                Line.CreateBound(origin, origin + BasisZ.Multiply(FullHeight)).CreateTransformed(transform)
            };
        }
    }
}
