/*
 * Static geometry helpers for beams in a Revit model: they carry linked-model transforms and lines
 * into host coordinates, find where two lines would cross, measure a plan-view clamp angle, and
 * pull faces and straight edges from a beam's solid geometry. A beam is treated as linked when its
 * document title differs from the host document's title, and GeometryUtils supplies the link
 * instance whose transform is applied. The face lookup runs solids, then faces, then an extreme
 * horizontal face, then the perpendicular faces sharing its long edges, each step a private
 * helper. No state is kept between calls.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;
using BradeLia.Revit.Data;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.BeamsLogic
{
    public static class BeamUtils
    {
        /// <summary>
        /// Returns the beam's placement transform plus its location line, both in host coordinates;
        /// for a beam in the host document the passed line comes back unchanged.
        /// </summary>
        public static (Transform Transform, Line Line) GetSimpleBeamTypeTransform(
            Document hostDoc,
            FamilyInstance fi,
            Line locationLine)
        {
            // Общие преобразования для стандартных балок
            Transform rotationX = Transform.CreateRotation(XYZ.BasisX, Math.PI / 2);
            Transform rotationZ = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2);

            // Базовый трансформ для хост-документа
            Transform simpleBeamTransform = fi.GetTransform()
                                      .Multiply(rotationZ)
                                      .Multiply(rotationX);

            // Обработка связанных документов
            if (hostDoc.Title != fi.Document.Title)
            {
                Transform linkTransform = GeometryUtils.GetRevitLinkInstanceForElement(hostDoc, fi).GetTransform();
                // Multiply composes right to left, so a point is first turned 90° about X, then
                // 90° about Z, then placed by the instance transform and finally carried from link
                // to host space by the link transform.
                simpleBeamTransform = linkTransform
                    .Multiply(fi.GetTransform())
                    .Multiply(rotationZ)
                    .Multiply(rotationX);

                // The location line is remapped with the same link transform so it agrees with the
                // returned transform.
                locationLine = Line.CreateBound(
                    linkTransform.OfPoint(locationLine.GetEndPoint(0)),
                    linkTransform.OfPoint(locationLine.GetEndPoint(1)));
            }

            return (simpleBeamTransform, locationLine);
        }

        /// <summary>
        /// Treats both lines as unbounded by extending each to ±extensionLength around its midpoint
        /// before intersecting. Example: (0,0,0)-(2,0,0) and (5,1,0)-(5,3,0) give (5,0,0), though
        /// neither segment reaches it; a crossing more than extensionLength from either midpoint is
        /// not found.
        /// </summary>
        public static XYZ GetCornerPointFromLines(Line line1, Line line2, double extensionLength = 1000)
        {
            if (line1 == null || line2 == null)
            {
                // A missing line yields null, the same result as no intersection, so callers must
                // check for null either way.
                return null;
            }

            XYZ line1Direction = (line1.GetEndPoint(1) - line1.GetEndPoint(0)).Normalize();
            XYZ line2Direction = (line2.GetEndPoint(1) - line2.GetEndPoint(0)).Normalize();

            XYZ line1Point = (line1.GetEndPoint(0) + line1.GetEndPoint(1)) * 0.5;
            XYZ line2Point = (line2.GetEndPoint(0) + line2.GetEndPoint(1)) * 0.5;
            Line extendedLine1 = Line.CreateBound(
                line1Point - line1Direction * extensionLength,
                line1Point + line1Direction * extensionLength);
            Line extendedLine2 = Line.CreateBound(
                line2Point - line2Direction * extensionLength,
                line2Point + line2Direction * extensionLength);
            CurveIntersectionResult intersectionResult = extendedLine1.IntersectLine(extendedLine2);
            if (intersectionResult.IsValid())
            {
                return intersectionResult.InteresectionPoints.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Gives the signed plan-view angle from the transform's X axis to the movement direction,
        /// Z ignored. Example: BasisX (1,0,0) and movement (0,1,0) give dot 0, so π/2, and the
        /// cross term 1 &gt; 0 keeps it positive; movement (0,-1,0) gives -π/2.
        /// </summary>
        public static double GetClampAngle(XYZ movementDirection, Transform transform, bool ignoreSouthEastDirection)
        {
            XYZ direction = transform.BasisX.Normalize();

            XYZ movementDirection2D = new XYZ(movementDirection.X, movementDirection.Y, 0).Normalize();
            XYZ direction2D = new XYZ(direction.X, direction.Y, 0).Normalize();

            // Rounding to 6 decimals pulls dot products like 1.0000000002 back to 1, keeping
            // Math.Acos from returning NaN for parallel vectors.
            double revitAngle = Math.Acos(Math.Round(movementDirection2D.DotProduct(direction2D), 6));

            // The Z component of direction2D × movement2D is negative for a clockwise turn, which
            // makes the angle negative; the result is in [-π, π] before the next step.
            if ((direction2D.X * movementDirection2D.Y - direction2D.Y * movementDirection2D.X) < 0)
            {
                revitAngle = -revitAngle;
            }

            // The half turn is added without wrapping, so here the result can exceed π.
            if (!ignoreSouthEastDirection && GeometryUtils.IsInSouthEastDirection(transform))
            {
                revitAngle += Math.PI;
            }

            return revitAngle;
        }

        /// <summary>
        /// True when the point lies left of the start-to-end direction in plan. Example: line
        /// (0,0,0)-(1,0,0), point (0.5,1,0): rightVector is (0,-1,0), dot is negative, so true.
        /// </summary>
        public static bool IsPointLeftOfBeamCenterline(Line line, XYZ point)
        {
            XYZ lineStart = line.GetEndPoint(0);
            XYZ lineEnd = line.GetEndPoint(1);

            // Направление линии
            XYZ lineDirection = (lineEnd - lineStart).Normalize();

            // Вектор от начала линии к точке
            XYZ toPoint = (point - lineStart).Normalize();

            // Вектор "вправо" от линии
            XYZ upVector = XYZ.BasisZ; // Предполагаем, что Z — вертикальная ось
            // direction × Z points to the right of travel; for direction (1,0,0) it is (0,-1,0).
            XYZ rightVector = lineDirection.CrossProduct(upVector).Normalize();

            // Проверяем, в какую сторону смотрит вектор от линии к точке
            double dotProduct = toPoint.DotProduct(rightVector);

            // Если скалярное произведение положительное, точка справа
            return dotProduct < 0;
        }

        /// <summary>
        /// Maps each line's endpoints through the link transform into host coordinates; when the
        /// element is in the host or no link is found, the very same list instance is returned, not
        /// a copy.
        /// </summary>
        public static List<Line> ConvertLinkedLinesToHostCoordinates(Document hostDoc, Element element, List<Line> lines)
        {
            List<Line> resultLines = new List<Line>();

            // Если документ совпадает с хостом, возвращаем исходные линии
            if (hostDoc.Title == element.Document.Title)
            {
                return lines;
            }

            // Получаем RevitLinkInstance, который содержит элемент
            RevitLinkInstance linkInstance = GeometryUtils.GetRevitLinkInstanceForElement(hostDoc, element);

            // Если ссылка не найдена, возвращаем исходные линии
            if (linkInstance == null)
            {
                return lines;
            }

            // Получаем Transform из ссылки
            Transform transform = linkInstance.GetTransform();

            // Преобразуем каждую линию из координат связанного документа в координаты хоста
            foreach (Line line in lines)
            {
                XYZ transformedStart = transform.OfPoint(line.GetEndPoint(0));
                XYZ transformedEnd = transform.OfPoint(line.GetEndPoint(1));

                // Добавляем преобразованную линию в результат
                resultLines.Add(Line.CreateBound(transformedStart, transformedEnd));
            }

            return resultLines;
        }

        /// <summary>
        /// Returns null unless the beam's geometry is one GeometryInstance holding at least one
        /// solid with faces.
        /// </summary>
        public static (List<Face> topFaces, List<Face> bottomFaces, Face frontFace, Face backFace)? GetTopAndBottomBeamFaces(Document hostDoc, Element beamElement)
        {
            Options opt = new Options
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine
            };

            GeometryElement geomElement = beamElement.get_Geometry(opt);
            // Geometry made of solids directly, or of several objects, falls through to null.
            if (geomElement.Count() == 1 && geomElement.FirstOrDefault() is GeometryInstance geoInstance)
            {
                List<Solid> solids = GetSolidsFromGeometryInstance(geoInstance);
                if (!solids.Any())
                {
                    return null;
                }

                List<Face> faces = solids.SelectMany(solid => GetGeometryInfo(solid)).ToList();
                if (!faces.Any())
                {
                    return null;
                }

                // findTop false picks the face reaching the lowest Z, true the one reaching the
                // highest; either can be null if no face passes the filter, and
                // FindPerpendicularFaces then returns an empty list.
                Face topFace = GetExtremeFace(faces, findTop: false);
                Face bottomFace = GetExtremeFace(faces, findTop: true);

                List<Face> bottomFaces = FindPerpendicularFaces(bottomFace, faces);
                List<Face> topFaces = FindPerpendicularFaces(topFace, faces);

                // Tuple items are positional: the first and third come from the findTop true pick,
                // the second and fourth from the findTop false pick.
                return (bottomFaces, topFaces, bottomFace, topFace);
            }
            return null;
        }

        /// <summary>
        /// Longest straight edge of the face, ties broken by the higher endpoint Z; First throws
        /// InvalidOperationException when the face has no straight edges.
        /// </summary>
        public static Line GetLongestLineWithMaxZFormFace(Face face)
        {
            return GetLinesFromFace(face)
               .OrderByDescending(c => c.Length) // Сначала сортируем по длине
               .ThenByDescending(c => Math.Max(c.GetEndPoint(0).Z, c.GetEndPoint(1).Z)) // Затем по Z
               .First();
        }

        /// <summary>
        /// Collects only Line edges from every loop, outer and inner, in loop order; arcs and other
        /// curves are dropped.
        /// </summary>
        public static List<Line> GetLinesFromFace(Face face)
        {
            List<Line> resulLines = new List<Line>();
            // Получаем CurveLoops (внешние и внутренние границы)
            IList<CurveLoop> curveLoops = face.GetEdgesAsCurveLoops();
            foreach (CurveLoop curveLoop in curveLoops)
            {
                foreach (Curve curve in curveLoop)
                {
                    // Проверяем, является ли кривая Line
                    if (curve is Line line && !(curve is Arc))
                    {
                        resulLines.Add(curve as Line);
                    }
                }
            }

            return resulLines;
        }

        /// <summary>
        /// GetInstanceGeometry returns geometry already placed by the instance transform; nested
        /// instances are walked recursively and non-solid objects such as curves are skipped.
        /// </summary>
        private static List<Solid> GetSolidsFromGeometryInstance(GeometryInstance inputGeometryInstance)
        {
            List<Solid> allSolids = new List<Solid>();
            // Проходим по всем объектам геометрии в GeometryInstance
            foreach (GeometryObject child in inputGeometryInstance.GetInstanceGeometry())
            {
                // Если объект - это Solid, добавляем его в список
                if (child is Solid solid)
                {
                    allSolids.Add(solid);
                }
                // Если объект - это вложенный GeometryInstance, рекурсивно вызываем функцию
                else if (child is GeometryInstance nestedInstance)
                {
                    allSolids.AddRange(GetSolidsFromGeometryInstance(nestedInstance));
                }
            }

            return allSolids;
        }

        private static List<Face> GetGeometryInfo(Solid solid)
        {
            List<Face> facesHandles = new List<Face>();
            foreach (Face face in solid.Faces)
            {
                facesHandles.Add(face);
            }
            return facesHandles;
        }

        /// <summary>
        /// Keeps only faces whose every edge chord has |Z| &lt; 0.99 after normalizing, dropping
        /// faces with a near-vertical edge such as beam sides and ends; each remaining face is
        /// triangulated to get its extreme vertex Z, and the larger area wins ties. Returns null
        /// when no face qualifies.
        /// </summary>
        private static Face GetExtremeFace(List<Face> faces, bool findTop)
        {
            return faces
                // Шаг 1: Фильтруем грани, направленные горизонтально
                .Where(face => face.GetEdgesAsCurveLoops()
                .SelectMany(loop => loop)
                .All(curve => Math.Abs((curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize().Z) < 0.99))
                // Шаг 2: Рассчитываем экстремальную точку и площадь для каждой грани
                .Select(face =>
                {
                    Mesh mesh = face.Triangulate();
                    double extremeZ = findTop
                        ? mesh.Vertices.Max(v => v.Z) // Ищем максимальную Z-координату
                        : mesh.Vertices.Min(v => v.Z); // Ищем минимальную Z-координату
                    return new { Face = face, Z = extremeZ, Area = face.Area };
                })
                // Шаг 3: Сортируем грани
                .OrderByDescending(f => findTop ? f.Z : -f.Z) // Основной критерий - высота
                .ThenByDescending(f => f.Area)               // Вторичный критерий - площадь
                .FirstOrDefault()?.Face;                     //крайняя грань элемента
        }

        /// <summary>
        /// Finds planar faces perpendicular to the target that share one of its two longest edges,
        /// matched by endpoints in either order within 1E-06; a null or non-planar target gives an
        /// empty list.
        /// </summary>
        private static List<Face> FindPerpendicularFaces(Face targetFace, List<Face> allFaces)
        {
            List<Face> perpendicularFaces = new List<Face>();
            if (!(targetFace is PlanarFace planarTargetFace))
                return perpendicularFaces;

            XYZ targetNormal = planarTargetFace.FaceNormal.Normalize();
            // For a rectangular top or bottom face the two longest edges are the long sides, so
            // the match yields the side faces.
            List<Curve> targetEdges = targetFace.GetEdgesAsCurveLoops()
                               .SelectMany(cl => cl)
               .OrderByDescending(e => e.Length)
               .Take(2).ToList();

            foreach (Face face in allFaces)
            {
                if (!(face is PlanarFace planarFace) || face == targetFace)
                    continue;

                XYZ normal = planarFace.FaceNormal.Normalize();
                // Only normals within 1E-06 of perpendicular count, so faces slightly tilted from
                // square are left out.
                if (Math.Abs(targetNormal.DotProduct(normal)) < 0.000001)
                {
                    var faceEdges = face.GetEdgesAsCurveLoops().SelectMany(cl => cl).ToList();
                    if (targetEdges.Any(le => faceEdges.Any(fe =>
                    (le.GetEndPoint(0).IsAlmostEqualTo(fe.GetEndPoint(0), 1E-06) && le.GetEndPoint(1).IsAlmostEqualTo(fe.GetEndPoint(1), 1E-06)) ||
                    (le.GetEndPoint(0).IsAlmostEqualTo(fe.GetEndPoint(1), 1E-06) && le.GetEndPoint(1).IsAlmostEqualTo(fe.GetEndPoint(0), 1E-06)))))

                        perpendicularFaces.Add(face);
                }
            }

            return perpendicularFaces;
        }

    }
}
