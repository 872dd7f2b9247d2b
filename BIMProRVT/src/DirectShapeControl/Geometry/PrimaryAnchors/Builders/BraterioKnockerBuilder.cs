/*
 * Base for knocker-style anchors. It draws two closed profiles in the local XZ half-plane: a steel
 * body with a head plate, and a plastic sleeve. Each profile is revolved a full turn about local Z
 * through a transformed frame. The whole anchor is shifted down by the gap plus the internal
 * thread length, and all three offset methods return that same distance. The sleeve solid gets a
 * material and graphic style chosen from the dimension's colour code in the given document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Anchors.GraphicStyles;
using DirectShapeModel.PrimaryAnchors.Dimensions;

using static Autodesk.Revit.DB.XYZ;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    internal abstract class BraterioKnockerBuilder<T> : BraterioBuilder<T> where T : BraterioKnockerDimensions
    {
        protected double HeadPlateDiameter => Dimension.HeadPlateDiameter.Value;
        protected double HeadPlateRadius => HeadPlateDiameter / 2.0;

        protected double SteelBodyOuterDiameter => Dimension.SteelBodyOuterDiameter.Value;
        protected double SteelBodyOuterRadius => SteelBodyOuterDiameter / 2.0;

        /// <summary>
        /// The radial width of the plate beyond the steel body. For example, plate diameter 2.0 and
        /// body diameter 0.8 give 1.0 - 0.4 = 0.6.
        /// </summary>
        protected double HeadPlateRadiusWithoutBody => HeadPlateRadius - SteelBodyOuterRadius;

        protected double HeadPlateThickness => Dimension.HeadPlateThickness.Value;

        protected double EffectiveDepth => Dimension.EffectiveDepth.Value;

        /// <summary>
        /// The axial length of the steel profile, from the shifted origin to the top of the head
        /// plate.
        /// </summary>
        protected double TotalHeight => HeadPlateThickness + EffectiveDepth;

        protected double PlasticSleeveDiameter => Dimension.PlasticSleeveDiameter.Value;
        protected double PlasticSleeveRadius => PlasticSleeveDiameter / 2.0;

        protected double GapBetweenOpeningAndInternalThread => Dimension.GapBetweenOpeningAndInternalThread.Value;
        protected double InternalThreadLength => Dimension.InternalThreadLength.Value;

        private double FullHeight => TotalHeight;

        /// <summary>
        /// The same value as GetOffset and GetRodLengthExtensionOffset. For example, gap 0.1 and
        /// thread 0.5 give 0.6 for each.
        /// </summary>
        public override double GetRodOffset() =>
            GapBetweenOpeningAndInternalThread + InternalThreadLength;

        public override double GetOffset() =>
            GapBetweenOpeningAndInternalThread + InternalThreadLength;

        public override double GetRodLengthExtensionOffset() =>
            GapBetweenOpeningAndInternalThread + InternalThreadLength;

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
        {
            // Obtenemos los puntos necesarios
            var origin = center - BasisZ.Multiply(GapBetweenOpeningAndInternalThread + InternalThreadLength);
            // The loop starts on the axis and goes up the full height, then out by the plate
            // radius and down the plate thickness. It then comes back in to the body outer radius
            // and down to origin level. The axis edge closes the profile, so the revolve yields a
            // solid body.
            var bottomRight = origin;
            var topRight = bottomRight + BasisZ.Multiply(TotalHeight);
            var topPlateCornerRight = topRight + BasisX.Multiply(HeadPlateRadius);
            var topPlateCornerLeft = topPlateCornerRight - BasisZ.Multiply(HeadPlateThickness);
            var bottomPlateCornerLeft = topPlateCornerLeft - BasisX.Multiply(HeadPlateRadiusWithoutBody);
            var bottomLeft = new XYZ(bottomPlateCornerLeft.X, bottomPlateCornerLeft.Y, bottomRight.Z);

            // Creamos el perfil cerrado de la plancha metálica
            var steelPlate = new CurveLoop();
            steelPlate.Append(Line.CreateBound(bottomRight, topRight));
            steelPlate.Append(Line.CreateBound(topRight, topPlateCornerRight));
            steelPlate.Append(Line.CreateBound(topPlateCornerRight, topPlateCornerLeft));
            steelPlate.Append(Line.CreateBound(topPlateCornerLeft, bottomPlateCornerLeft));
            steelPlate.Append(Line.CreateBound(bottomPlateCornerLeft, bottomLeft));
            steelPlate.Append(Line.CreateBound(bottomLeft, bottomRight));
            steelPlate.Transform(transform);

            // Creamos el perfil cerrado del revestimiento plástico
            var bottomRightPlasticSleeve = origin + BasisX.Multiply(SteelBodyOuterRadius);
            var topRightPlasticSleeve = bottomRightPlasticSleeve + BasisZ.Multiply(EffectiveDepth);
            // This point lands at radius (HeadPlateRadius + PlasticSleeveRadius) / 2. For example,
            // plate radius 1.0 and sleeve radius 0.8 give 0.9.
            var topCenter = topRightPlasticSleeve + BasisX.Multiply(HeadPlateRadiusWithoutBody + ((PlasticSleeveRadius - HeadPlateRadius) / 2.0));
            // The sleeve bottom corner sits at PlasticSleeveRadius from the axis, at origin level.
            var bottomCenter = new XYZ(bottomRight.X + PlasticSleeveRadius, bottomRight.Y, bottomRight.Z);

            var plasticSleeve = new CurveLoop();
            plasticSleeve.Append(Line.CreateBound(bottomRightPlasticSleeve, topRightPlasticSleeve));
            plasticSleeve.Append(Line.CreateBound(topRightPlasticSleeve, topCenter));
            plasticSleeve.Append(Line.CreateBound(topCenter, bottomCenter));
            plasticSleeve.Append(Line.CreateBound(bottomCenter, bottomRightPlasticSleeve));
            plasticSleeve.Transform(transform);

            // Generamos una referencia al punto eje en la coordenada original ya que obtendremos
            // una nueva al transformar el perfil cerrado en la lista de geometrías
            var frame = new Frame(origin, BasisX, BasisY, BasisZ);
            // The frame is built at the untransformed origin and then transformed, so the revolve
            // axis lines up with the already transformed profiles.
            frame.Transform(transform);

            // Only the sleeve gets the colour-coded material and style; the steel solid is
            // revolved without options.
            SolidOptions plasticSleeveSolidOptions = new SolidOptions
                (GraphicStylesUtils.GetMaterialForAnchorByColorCode(document, Dimension.ColorCode),
                 GraphicStylesUtils.GetGraphicStyleForAnchorByColorCode(document, Dimension.ColorCode));

            // Realizamos la creación del átomo 3D con una rotación de 360 grados
            return new List<GeometryObject>()
            {
                GeometryCreationUtilities.CreateRevolvedGeometry(frame,new [] { steelPlate }, 0.0,2 * System.Math.PI),
                GeometryCreationUtilities.CreateRevolvedGeometry(frame,new [] { plasticSleeve }, 0.0,2 * System.Math.PI,plasticSleeveSolidOptions),
                Line.CreateBound(origin, origin + BasisZ.Multiply(FullHeight)).CreateTransformed(transform)
            };
        }
    }
}
