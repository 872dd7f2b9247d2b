/*
 * Works out where a hanger sits and how wide it must span to carry the straight runs it crosses.
 * GetHangerSizes keeps the straights whose two outer connectors bracket the hanger's starting
 * position. getHangerSizes then finds the outermost points of those runs across the run direction
 * and vertically, slides them to the hanger's place along each run, and returns the span between
 * the side extremes with an origin centred between them at the height of the first vertical point.
 * The result and the kept straights come back in HangerSizingResult.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace HangerWorksPro.HangerSizing
{
    /// <summary>
    /// Result of one sizing call: the hanger as given, the straights it supports, the span in
    /// decimal feet and the centred underside origin.
    /// </summary>
    internal class HangerSizingResult<T> where T : IHangerSizable
    {
        internal List<IElementSizable> SupportedStraights { get; }
        internal Length ElementSpanLength { get; }
        internal Vector3 NewOrigin { get; }
        internal T HangerSizable { get; }
        internal HangerSizingResult(T hangerSizable, List<IElementSizable> supportedStraights, Length elementSpanLength, Vector3 newOrigin)
        {
            HangerSizable = hangerSizable;
            SupportedStraights = supportedStraights;
            ElementSpanLength = elementSpanLength;
            NewOrigin = newOrigin;
        }
    }
    internal static class SizingEngine
    {
        internal static HangerSizingResult<T> GetHangerSizes<T>(this T hanger, Vector3 direction, List<IElementSizable> straights, bool includeInsulation) where T : IHangerSizable
        {
            // Straights whose outer connector search does not return exactly two connectors are
            // dropped, because both ends are needed for the between-points test.
            var elementConnectors = straights.Select(x => (element: x, connectors: Connectors.GetOuterConnectorsInDirection(x.Element_MEP, direction))).Where(x => x.connectors.Count == 2);
            // The hanger position must lie between the two connector origins within a small
            // tolerance. If no straight passes, sizing runs on an empty list.
            List<(IElementSizable element, List<IConnector> connectors)> intersectingElements = elementConnectors.Where(x => LogicalFunctions.IsBetweenPoints(hanger.StartingPosition, x.connectors[0].Origin, x.connectors[1].Origin, 0.0225 / 8.64)).ToList();
            var sizes = getHangerSizes(hanger.StartingPosition, direction, intersectingElements, includeInsulation);
            return new HangerSizingResult<T>(hanger, intersectingElements.Select(x => x.element).ToList(), sizes.ElementSpanLength, sizes.NewOrigin);
        }
        private static (Length ElementSpanLength, Vector3 NewOrigin) getHangerSizes(Vector3 hangerOrigin, Vector3 runDirection, List<(IElementSizable element, List<IConnector> connectors)> supportedStraights, bool includeInsulation)
        {
            // Horizontal direction across the run. For a vertical run the cross product with Z is
            // a zero vector.
            Vector3 perpendicularDirection = VectorFunctions.CrossProduct(runDirection, Vector3.UnitZ);

            var widthOuterPoints = GetOuterPoints(supportedStraights, perpendicularDirection, OuterPointsCalcOption.Width, includeInsulation);
            var heightOuterPoints = GetOuterPoints(supportedStraights, Vector3.UnitZ, OuterPointsCalcOption.Height, includeInsulation);

            var translatedWidthPoints = TranslateOuterPoints(widthOuterPoints, hangerOrigin);
            var translatedHeightPoints = TranslateOuterPoints(heightOuterPoints, hangerOrigin);

            // Midpoint of the two side extremes. For example, extremes at -0.25 and 2.25 across
            // the run give a centre at 1.0.
            Vector3 newOrgin = new Vector3(translatedWidthPoints.Average(x => x.X), translatedWidthPoints.Average(x => x.Y), translatedWidthPoints.Average(x => x.Z));

            // Distance between the side extremes measured along the cross direction. For example,
            // two 0.5 ft round pipes centred 2 ft apart give 2.25 - (-0.25) = 2.5 ft.
            double newSpan = translatedWidthPoints.LastOrDefault().DistanceTo(translatedWidthPoints.FirstOrDefault(), perpendicularDirection);

            // Keeps the centred plan position but takes its height from the first point of the
            // pair sorted along +Z.
            Vector3 undersideOrigin = new Vector3(newOrgin.X, newOrgin.Y, translatedHeightPoints.FirstOrDefault().Z);

            return (new Length(newSpan, LengthUnits.DecimalFeet), undersideOrigin);
        }
        /// <summary>
        /// For each element, offsets from its first connector's origin both ways along direction
        /// and tags both points with the element's axis. It then sorts every point along direction
        /// and keeps only the two ends, so the list always has two entries, which are default
        /// tuples if the sorted sequence is empty.
        /// </summary>
        internal static List<(Vector3 point, Vector3 normal)> GetOuterPoints(List<(IElementSizable element, List<IConnector> connectors)> elements, Vector3 direction, OuterPointsCalcOption option, bool IncludeInsulation)
        {
            List<(Vector3 outerPointOne, Vector3 axialDirection)> outerPoints = new List<(Vector3 outerPointOne, Vector3 axialDirection)>();
            foreach (var ele in elements)
            {
                var connectors = ele.connectors;
                var orgConnector = connectors[0];
                // Axis from the second connector to the first, used later to slide points along
                // the run.
                var axialDirection = VectorFunctions.Normalize(connectors[0].Origin - connectors[1].Origin);

                Vector3 point1 = getOuterPoint(ele.element, orgConnector.Origin, direction, option, IncludeInsulation);
                Vector3 point2 = getOuterPoint(ele.element, orgConnector.Origin, VectorFunctions.Negate(direction), option, IncludeInsulation);
                outerPoints.Add((point1, axialDirection));
                outerPoints.Add((point2, axialDirection));
            }
            var sorted = VectorSorting.SortInDirection(outerPoints, direction, x => x.outerPointOne);
            return new List<(Vector3, Vector3)>() { sorted.FirstOrDefault(), sorted.LastOrDefault() };
        }
        private static Vector3 getOuterPoint(IElementSizable element, Vector3 point, Vector3 direction, OuterPointsCalcOption option, bool IncludeInsulation)
        {
            Length translationLenth = new Length(0d); ;
            // Round shapes use half the diameter whatever the option. Other shapes use half the
            // height or width, and an option that is neither leaves zero.
            if (element.ConnectorShape == ConnectorShape.Round)
            {
                translationLenth = element.Diameter / 2;
            }
            else
            {
                if (option == OuterPointsCalcOption.Height)
                    translationLenth = element.Height / 2;
                else if (option == OuterPointsCalcOption.Width)
                    translationLenth = element.Width / 2;
            }
            // Insulation thickness is added only when requested and when the element has
            // insulation, which widens the offset on that side.
            if (IncludeInsulation && element.Element_MEP.Insulation != null)
                translationLenth += element.Element_MEP.Insulation.InsulationThickness;
            // The offset is applied along the normalised direction, so the length of direction
            // does not matter.
            return (point) + (float)translationLenth.Value * VectorFunctions.Normalize(direction);
        }
        internal static List<Vector3> TranslateOuterPoints(List<(Vector3 point, Vector3 normal)> outerPoints, Vector3 hangerOrigin)
        {
            List<Vector3> translatedOuterPoints = new List<Vector3>();
            foreach (var vector in outerPoints)
            {
                // Slides each point along its element's axis by the signed distance that
                // DistanceTo_Signed gives from the hanger origin along that axis. This brings
                // points taken at connector positions to the hanger's place on the run.
                var tranLength = vector.point.DistanceTo_Signed(hangerOrigin, vector.normal);
                Vector3 translatedPoint = vector.point + (float)tranLength * vector.normal;
                translatedOuterPoints.Add(translatedPoint);
            }
            return translatedOuterPoints;
        }
    }
}
