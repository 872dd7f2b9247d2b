/*
 * Moves hanger DirectShapes, or the beam or column they attach to, sideways in the XY plane after
 * a side-clamp setting changes. ChangeHangerPositionBySidePanel picks a handler by hanger settings
 * type; each handler finds which rod or strap side changed, builds a probe point, looks for the
 * nearest intersected family instance and asks BeamsLogicManager for a ClampCalculationResult.
 * When that result is usable, the handler sets SnappingRequireUpdate on the new settings and calls
 * MoveHangerBySidePanel, which goes through MoveElement and commits the move inside its own
 * transaction. The class also holds general helpers: a structural-framing category test and an XY
 * line intersection that recovers Z along the target line.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;
using HangerUtils = DirectShapeControl.Utils.HangerUtils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Maths;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.Utils
{
    /// <summary>
    /// Static helpers, several of them extension methods on Revit Element and Line.
    /// </summary>
    internal static class TopClampUtils
    {
        /// <summary>
        /// This method moves a DirectShape horizontally (always in the XY plane) using the AttachmentPoint and ClampAttachmentPoint 
        /// to determine a vector.
        /// </summary>
        private static void MoveHangerBySidePanel(Document doc, Element element, ClampCalculationResult calculationInfo, XYZ currentPoint, double delta)
        {   // Project both points onto the XY plane
            // Both points are flattened so the move never changes elevation, whatever the Z of the
            // clamp point or the probe.
            XYZ aligmentPoint = GeometryUtils.ProjectOntoXYPlane(calculationInfo.ClampAttachmentPoint);
            currentPoint = GeometryUtils.ProjectOntoXYPlane(currentPoint);

            // Unnormalised vector from the current point to the clamp attachment point; its length
            // is the base move distance.
            XYZ dir = aligmentPoint - currentPoint;

            // Check that movement is not needed
            if (aligmentPoint.IsAlmostEqualTo(currentPoint) || ScalarMath.IsAlmostEqualTo(dir.GetLength(), delta, 0.001))
                return;

            // Calculate move distance
            double moveDistance = calculationInfo.CloseClampAttachment == SideTopClampAttachment.Center ? dir.GetLength() : dir.GetLength() + delta;
            // With Center attachment the element lands on the attachment point. Otherwise delta is
            // added, so a negative delta stops short: length 2.0 with delta -0.25 gives a move of
            // 1.75 toward the attachment point.
            MoveElement(doc, dir, moveDistance, element.Id);
        }

        /// <summary>
        /// Same XY projection as MoveHangerBySidePanel, but the distance depends on IsClose rather
        /// than on the attachment kind, and there is no early return when no move is needed.
        /// </summary>
        internal static void MoveElementByAttachToBeamFunctionality(Document doc, Element element, ClampCalculationResult calculationInfo, XYZ currentTopPoint, double delta)
        {
            XYZ aligmentPoint = GeometryUtils.ProjectOntoXYPlane(calculationInfo.ClampAttachmentPoint);
            currentTopPoint = GeometryUtils.ProjectOntoXYPlane(currentTopPoint);
            XYZ dir = aligmentPoint - currentTopPoint;

            // Example: a gap of 3.0 with delta 0.5 moves 2.5 when IsClose is set, and 3.5
            // otherwise.
            double moveDistance = calculationInfo.IsClose ? dir.GetLength() - delta : dir.GetLength() + delta;
            MoveElement(doc, dir, moveDistance, element.Id);
        }

        /// <summary>
        /// Entry point: compares old and new settings of the same hanger and sends the work to the
        /// handler for the settings type; the first matching branch wins and any other combination
        /// does nothing.
        /// </summary>
        internal static void ChangeHangerPositionBySidePanel(
             Document doc,
             HangerSettings settings,
             HangerSettings oldSettings,
             DirectShape hanger)
        {
            Transform hangerTransform;
            // If the transform cannot be read, the method leaves the hanger untouched instead of
            // letting the exception escape.
            try { hangerTransform = HangerUtils.ExtractHangerTransform(hanger); }
            catch { return; }

            // Rod point data is required here even for duct straps, whose handler does not use it;
            // without any points nothing moves.
            var pointsData = HangerParametersUtils.GetRodsPointData(hanger);
            if (!pointsData.Any()) return;

            // Mono hangers are handled only when ClampTopOfBeam or CloseClampAttachment differs.
            // Trapeze and duct strap handlers detect the change themselves, and round straps are
            // handled whenever the new settings are RoundStrapHangerSettings, with no old-settings
            // check.
            if (settings is MonoHangerSettings mhsNew && oldSettings is MonoHangerSettings mhsOld && IsRodChanged(mhsOld.Rod, mhsNew.Rod))
                ChangeMonoRodHangerPositionBySidePanel(doc, hanger, hangerTransform, mhsNew, mhsOld, pointsData);

            else if (settings is TrapezeHangerSettings tsNew && oldSettings is TrapezeHangerSettings tsOld)
                ChangeTrapezeHangerPositionBySidePanel(doc, hanger, hangerTransform, tsNew, tsOld, pointsData);

            else if (settings is RoundStrapHangerSettings rsNew)
                ChangeRoundStrapHangerPositionBySidePanel(doc, hanger, hangerTransform, rsNew, pointsData);

            else if (settings is DuctStrapHangerSettings dsNew && oldSettings is DuctStrapHangerSettings dsOld)
                ChangeDuctStrapHangerPositionBySidePanel(doc, hanger, hangerTransform, dsNew, dsOld);
        }

        /// <summary>
        /// Returns false for a null element or an element without a category, so it can be called
        /// on any lookup result.
        /// </summary>
        public static bool IsBeamCategory(this Element element)
        {
            if (element == null || element.Category == null)
            {
                return false;
            }

            // Matches by category id value against the structural framing built-in category.
            return element.Category.Id.Value == (int)BuiltInCategory.OST_StructuralFraming;
        }

        /// <summary>
        /// Intersects the target line with an infinite-like line through point, both flattened to
        /// XY, then puts the Z back by interpolating along the target line. The bool is false when
        /// there is no intersection or, in the non-perpendicular case, when the hit lies outside
        /// the pipe's own XY extent.
        /// </summary>
        public static (XYZ result, bool hasIntersection) FindIntersection(this Line targetLine, Line pipeLine, XYZ point, bool isPerpendicular = false)
        {
            bool isValid = true;

            XYZ endPoint0 = targetLine.GetEndPoint(0);
            XYZ endPoint1 = targetLine.GetEndPoint(1);
            XYZ projEnd0 = GeometryUtils.ProjectOntoXYPlane(endPoint0);
            XYZ projEnd1 = GeometryUtils.ProjectOntoXYPlane(endPoint1);
            XYZ projPoint = GeometryUtils.ProjectOntoXYPlane(point);
            // The pipe direction is flattened before normalising, so only its plan direction
            // matters.
            XYZ dir = new XYZ(pipeLine.Direction.X, pipeLine.Direction.Y, 0).Normalize();
            // Rotating (x, y) to (-y, x) gives the plan direction at 90 degrees to the pipe, used
            // when isPerpendicular is set.
            XYZ useDir = isPerpendicular ? new XYZ(-dir.Y, dir.X, 0).Normalize() : dir;
            // A segment reaching 1000000 units to each side of the point stands in for an
            // unbounded line, so only the target segment bounds the intersection.
            Line pipeProjLine = Line.CreateBound(projPoint - useDir * 1000000, projPoint + useDir * 1000000);
            Line targetProjLine = Line.CreateBound(projEnd0, projEnd1);

            // When the intersection is not valid, the caller gets XYZ.Zero together with false.
            var intersect = targetProjLine.IntersectLine(pipeProjLine);
            if (!intersect.IsValid()) return (XYZ.Zero, false);

            // Only the first intersection point is used.
            XYZ intersectionPoint = intersect.InteresectionPoints.FirstOrDefault();

            // This range check applies only along the pipe; a perpendicular probe is not limited
            // by the pipe's ends.
            if (!isPerpendicular)
            {
                XYZ pipeProjEnd0 = GeometryUtils.ProjectOntoXYPlane(pipeLine.GetEndPoint(0));
                XYZ pipeProjEnd1 = GeometryUtils.ProjectOntoXYPlane(pipeLine.GetEndPoint(1));
                // Pipe axis in plan; projOnPipe is the distance of the hit from the pipe start
                // along this axis, and values below 0 or above the plan length fall outside the
                // pipe.
                XYZ pipeProjDir = (pipeProjEnd1 - pipeProjEnd0);
                double pipeLength = pipeProjDir.GetLength();

                // Проекция точки пересечения на трубу
                double projOnPipe = (intersectionPoint - pipeProjEnd0).DotProduct(pipeProjDir.Normalize());

                // Проверка: пересечение не за пределами трубы
                if (projOnPipe < 0 || projOnPipe > pipeLength)
                    isValid = false;
            }

            // Position of the hit along the target segment, measured in plan from its first
            // endpoint.
            double projDist = (projEnd1 - projEnd0).GetLength();
            double interDist = (intersectionPoint - projEnd0).DotProduct((projEnd1 - projEnd0).Normalize());
            // A target segment shorter than 0.000001 in plan gets ratio 0, which takes the first
            // endpoint's Z and avoids dividing by zero.
            double ratio = projDist < 0.000001 ? 0.0 : interDist / projDist;
            // Clamping keeps Z within the two endpoint elevations even if the hit lies slightly
            // beyond an end.
            ratio = Math.Max(0.0, Math.Min(1.0, ratio)); // Клампим, чтобы не вылезти за пределы

            // Example: endpoint Z values 10 and 12 with the hit at a quarter of the plan length
            // give Z 10.5.
            double interpolatedZ = endPoint0.Z + ratio * (endPoint1.Z - endPoint0.Z);
            XYZ finalPoint = new XYZ(intersectionPoint.X, intersectionPoint.Y, interpolatedZ);

            return (finalPoint, isValid);
        }

        /// <summary>
        /// Handles a single-rod hanger. The probe point is the first rod point lowered by the rod
        /// length, and the element to move is chosen by IsAlongMove.
        /// </summary>
        private static void ChangeMonoRodHangerPositionBySidePanel(Document doc, DirectShape hanger, Transform hangerTransform, MonoHangerSettings mhs, MonoHangerSettings oldMhs, List<PointData> pointsData)
        {
            var point = pointsData.FirstOrDefault().Point.AsXYZ() - new XYZ(0, 0, mhs.Rod.Length);

            RodModel rod = mhs.Rod;
            // The clamp geometry builder is looked up by the rod's side clamp name; if no
            // IHangerClampBuilder exists under that name, nothing moves.
            var сlampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rod.SideHangerClamp) as IHangerClampBuilder;
            if (сlampBuilder == null) return;

            // The search radius comes from the clamp's maximum tolerance for this rod diameter,
            // and the search is limited to the linked model when the rod attachment type says so.
            var intersectedElement = GeometryUtils.GetСlosestIntersectedFamilyInstanceByCylinder(
                                                                     doc,
                                                                     point,
                                                                     сlampBuilder.GetMaxTolerance(rod.Diameter),
                                                                     float.MaxValue,
                                                                     mhs.RodAttachmentSettings.Type == RodAttachment.LINKED_MODEL,
                                                                     mhs.RodAttachmentSettings.AttachedToUniqueId);
            if (intersectedElement == null) return;

            Element beamOrColl = null;
            // Only the first MepIds entry is used as the beam or column; an empty id, or one not
            // found in the document, stops the move.
            var beamId = mhs.MepIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(beamId)) beamOrColl = doc.GetElement(beamId);
            if (beamOrColl == null) return;

            // The literal true here differs from the trapeze handler, which passes false with an
            // unlowered point.
            ClampCalculationResult calculationInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc,
                                                                                                             point,
                                                                                                             intersectedElement,
                                                                                                             rod.ClampTopOfBeam.GetValueOrDefault(),
                                                                                                             hangerTransform,
                                                                                                             true,
                                                                                                             beamOrColl.GetLocationCurveLine(),
                                                                                                             null,
                                                                                                             true,
                                                                                                             rod.CloseClampAttachment);

            // An invalid calculation leaves both the hanger and the beam in place and the snapping
            // flag unchanged.
            if (!calculationInfo.IsValid)
                return;

            // The flag is set before the move is attempted, even if MoveHangerBySidePanel then
            // finds that no move is needed.
            mhs.SnappingRequireUpdate = true;
            // When IsAlongMove is set the hanger itself moves; otherwise the beam or column is
            // moved. The clamp's minimum tolerance becomes delta, which lengthens the move unless
            // the attachment is Center.
            MoveHangerBySidePanel(doc, calculationInfo.IsAlongMove ? hanger : beamOrColl, calculationInfo, point, сlampBuilder.GetMinTolerance(rod.Diameter));
        }

        private static void ChangeTrapezeHangerPositionBySidePanel(
            Document doc,
            DirectShape hanger,
            Transform hangerTransform,
            TrapezeHangerSettings settings,
            TrapezeHangerSettings oldSettings,
            List<PointData> pointsData)
        {

            // Only the first changed rod is considered; if none changed, nothing happens.
            TrapezeRodModel rod = GetModifiedRod(oldSettings, settings);
            if (rod == null) return;
            int rodIndex = settings.Rods.IndexOf(rod);

            // For a hanger facing south-east the rod index is mirrored: 0 becomes the last index
            // and any other index becomes 0. The middle rod of a three-rod trapeze is left alone;
            // for example, with three rods index 2 becomes 0 and index 0 becomes 2.
            if (GeometryUtils.IsInSouthEastDirection(hangerTransform))
                if (settings.Rods.Count != 3 || rodIndex != 1)
                    rodIndex = (rodIndex == 0) ? settings.Rods.Count - 1 : 0;

            // The rod point is found by Id matching the possibly mirrored index rather than by
            // list position.
            var point = pointsData.FirstOrDefault(p => p.Id == rodIndex).Point.AsXYZ();

            var сlampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rod.SideHangerClamp) as IHangerClampBuilder;
            if (сlampBuilder == null) return;

            // The search point is lowered by the rod length, but the clamp calculation below
            // receives the unlowered rod point.
            double maxTolerance = сlampBuilder.GetMaxTolerance(rod.Diameter);
            var intersectedElement = GeometryUtils.GetСlosestIntersectedFamilyInstanceByCylinder(
                                                                     doc,
                                                                     point - new XYZ(0, 0, rod.Length),
                                                                     maxTolerance,
                                                                     float.MaxValue,
                                                                     settings.RodAttachmentSettings.Type == RodAttachment.LINKED_MODEL,
                                                                     settings.RodAttachmentSettings.AttachedToUniqueId);
            if (intersectedElement == null) return;

            Element beamOrColl = null;
            var beamId = settings.MepIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(beamId)) beamOrColl = doc.GetElement(beamId);
            if (beamOrColl == null) return;

            ClampCalculationResult calculationInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc,
                                                                                                             point,
                                                                                                             intersectedElement,
                                                                                                             rod.ClampTopOfBeam.GetValueOrDefault(),
                                                                                                             hangerTransform,
                                                                                                             false,
                                                                                                             beamOrColl.GetLocationCurveLine(),
                                                                                                             null,
                                                                                                             true,
                                                                                                             rod.CloseClampAttachment);

            // Unlike the other handlers, trapezes move only when the result is along-move, and
            // then only the hanger, never the beam.
            if (!calculationInfo.IsValid || !calculationInfo.IsAlongMove)
                return;

            settings.SnappingRequireUpdate = true;
            MoveHangerBySidePanel(doc, hanger, calculationInfo, point, сlampBuilder.GetMinTolerance(rod.Diameter));
        }

        private static void ChangeDuctStrapHangerPositionBySidePanel(
            Document doc,
            DirectShape hanger,
            Transform hangerTransform,
            DuctStrapHangerSettings newSettings,
            DuctStrapHangerSettings oldSettings)
        {

            // 0 means the left upper attachment changed and 1 the right; with neither changed the
            // method returns before any lookup.
            int? part = FindNeededStrapPart(oldSettings, newSettings);

            // In hanger-local coordinates the probe sits half the MEP height below the origin.
            var pointOffset = XYZ.Zero - XYZ.BasisZ.Multiply((newSettings.MepHeight * 0.5));
            // Example: width 1.0 and gauge thickness 0.05 give an offset of 0.55, so the left
            // probe is at local X -0.55 and the right at +0.55.
            var offsetValue = ((0.5 * newSettings.Width) + newSettings.MetalGaugeThickness);

            if (!part.HasValue) return;

            // Point for calculating the possibility of shifting.
            // Since multiple offsets and shifts are performed during the calculation process, it is easier to create
            // this point here and find exactly the part that needed to be shifted
            XYZ point = XYZ.Zero;
            StrapUpperAttachmentSettings attSetting;
            if (part == 0)
            {
                point = pointOffset - XYZ.BasisX.Multiply(offsetValue);
                attSetting = newSettings.LeftUpperAttachmentSettings;
            }
            else
            {
                point = pointOffset + XYZ.BasisX.Multiply(offsetValue);
                attSetting = newSettings.RightUpperAttachmentSettings;
            }

            var xOffset = XYZ.BasisX.Multiply(offsetValue);
            // The probe is placed on the side of the changed part and then mapped into model space
            // by the hanger transform.
            point = pointOffset + (part == 0 ? -xOffset : xOffset);
            point = hangerTransform.OfPoint(point);

            var сlampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(attSetting.SideHangerClamp) as IHangerClampBuilder;
            if (сlampBuilder == null) return;

            Element beamOrColl = null;
            var beamId = newSettings.MepIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(beamId)) beamOrColl = doc.GetElement(beamId);
            if (beamOrColl == null) return;

            // For straps the search radius and the move tolerance both start from the clamp's
            // width shift instead of a rod diameter.
            double widthTolerance = сlampBuilder.GetWidthShift();
            var intersectedElement = GeometryUtils.GetСlosestIntersectedFamilyInstanceByCylinder(
                                                                     doc,
                                                                     point,
                                                                     widthTolerance,
                                                                     float.MaxValue,
                                                                     newSettings.RodAttachmentSettings.Type == RodAttachment.LINKED_MODEL,
                                                                     newSettings.RodAttachmentSettings.AttachedToUniqueId);

            // ClampTopOfBeam is always false here because strap attachment settings are not asked
            // for it.
            ClampCalculationResult calculationInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc,
                                                                                                             point,
                                                                                                             intersectedElement,
                                                                                                             false,
                                                                                                             hangerTransform,
                                                                                                             true,
                                                                                                             beamOrColl.GetLocationCurveLine(),
                                                                                                             null,
                                                                                                             true,
                                                                                                             attSetting.CloseClampAttachment);

            // An attachment point at the origin together with BeamTypes.None is treated as no
            // result and ends the method.
            if (calculationInfo.ClampAttachmentPoint.IsAlmostEqualTo(XYZ.Zero) && calculationInfo.BeamType == BeamTypes.None)
                return;

            // Only the left part adds the gauge thickness when IsClose is set; an along-move
            // result then replaces the whole value with 0.0625.
            if (part != 1 && calculationInfo.IsClose) widthTolerance += newSettings.MetalGaugeThickness;
            if (calculationInfo.IsAlongMove) widthTolerance = 0.0625;


            newSettings.SnappingRequireUpdate = true;
            // The tolerance is passed negated, so for non-Center attachments the move stops that
            // far short of the attachment point.
            MoveHangerBySidePanel(doc, calculationInfo.IsAlongMove ? hanger : beamOrColl, calculationInfo, point, -widthTolerance);
        }

        private static void ChangeRoundStrapHangerPositionBySidePanel(Document doc, DirectShape hanger, Transform hangerTransform, RoundStrapHangerSettings settings, List<PointData> pointsData)
        {
            // Round straps read the clamp name from UpperAttachmentSettings and do not compare old
            // and new settings.
            var сlampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.UpperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            if (сlampBuilder == null) return;

            var point = pointsData.FirstOrDefault().Point.AsXYZ();

            Element beamOrColl = null;
            var beamId = settings.MepIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(beamId)) beamOrColl = doc.GetElement(beamId);
            if (beamOrColl == null) return;

            // The first rod point is projected onto the beam's transformed location line, so the
            // search starts on the beam axis rather than at the rod.
            point = GeometryUtils.GetTransformedLocationLine(doc, beamOrColl).Project(point).XYZPoint;
            double widthTolerance = сlampBuilder.GetWidthShift();
            var intersectedElement = GeometryUtils.GetСlosestIntersectedFamilyInstanceByCylinder(
                                                                     doc,
                                                                     point,
                                                                     widthTolerance,
                                                                     float.MaxValue,
                                                                     settings.RodAttachmentSettings.Type == RodAttachment.LINKED_MODEL,
                                                                     settings.RodAttachmentSettings.AttachedToUniqueId);


            ClampCalculationResult calculationInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc,
                                                                                                             point,
                                                                                                             intersectedElement,
                                                                                                             false,
                                                                                                             hangerTransform,
                                                                                                             true,
                                                                                                             beamOrColl.GetLocationCurveLine(),
                                                                                                             null,
                                                                                                             true,
                                                                                                             settings.UpperAttachmentSettings.CloseClampAttachment);

            // Same no-result test as the duct strap handler: an origin attachment point with
            // BeamTypes.None stops the move.
            if (calculationInfo.ClampAttachmentPoint.IsAlmostEqualTo(XYZ.Zero) && calculationInfo.BeamType == BeamTypes.None)
                return;

            settings.SnappingRequireUpdate = true;
            // Along-move results use the fixed 0.0625 instead of the clamp width shift, negated
            // below like the duct strap case.
            widthTolerance = calculationInfo.IsAlongMove ? 0.0625 : widthTolerance;
            MoveHangerBySidePanel(doc, calculationInfo.IsAlongMove ? hanger : beamOrColl, calculationInfo, point, -widthTolerance);
        }

        /// <summary>
        /// Returns the first new rod whose clamp settings differ from the rod at the same position,
        /// or null when none differ.
        /// </summary>
        private static TrapezeRodModel GetModifiedRod(TrapezeHangerSettings oldSettings, TrapezeHangerSettings newSettings)
        {
            // Получаем списки старых и новых стержней
            List<TrapezeRodModel> oldRods = oldSettings.Rods;
            List<TrapezeRodModel> newRods = newSettings.Rods;

            // Если количество отличается, значит, добавили или удалили стержень
            if (oldRods.Count != newRods.Count)
            {
                // When the rod count changed, only positions 0 and 1 are compared, so a change
                // further along the list is not detected here.
                if (IsRodChanged(oldRods[0], newRods[0])) return newRods[0];
                if (IsRodChanged(oldRods[1], newRods[1])) return newRods[1];
            }
            else
            {
                // Перебираем все стержни и проверяем изменения
                for (int i = 0; i < newRods.Count; i++)
                {
                    // With equal counts every position is checked in order and the lowest changed
                    // index wins.
                    if (IsRodChanged(oldRods[i], newRods[i]))
                        return newRods[i];
                }
            }

            return null;
        }

        private static bool IsRodChanged(RodModel oldRod, RodModel newRod)
        {
            // Only the top-of-beam flag and the close-clamp attachment count as a change; other
            // rod properties are ignored.
            if (oldRod.ClampTopOfBeam != newRod.ClampTopOfBeam || oldRod.CloseClampAttachment != newRod.CloseClampAttachment) return true;
            return false;
        }

        private static int? FindNeededStrapPart(DuctStrapHangerSettings oldSettings, DuctStrapHangerSettings newSettings)
        {
            // Left is checked first, so if both sides changed the left part is returned.
            if (IsStrapUpperAttachmentSettingsChanged(oldSettings.LeftUpperAttachmentSettings, newSettings.LeftUpperAttachmentSettings))
                return 0;
            if (IsStrapUpperAttachmentSettingsChanged(oldSettings.RightUpperAttachmentSettings, newSettings.RightUpperAttachmentSettings))
                return 1;

            return null;
        }

        private static bool IsStrapUpperAttachmentSettingsChanged(StrapUpperAttachmentSettings oldSettings, StrapUpperAttachmentSettings newSettings)
        {
            // Only the close-clamp attachment is compared for strap sides.
            return oldSettings.CloseClampAttachment != newSettings.CloseClampAttachment;
        }

        /// <summary>
        /// Trying to move element along direction on distance.
        /// </summary>
        private static void MoveElement(Document doc, XYZ dir, double moveDistance, ElementId elemId)
        {
            // The direction is normalised so the translation length equals moveDistance exactly; a
            // negative distance moves the element the opposite way.
            var projDir = dir.Normalize();
            var translation = projDir.Multiply(moveDistance);
            // The move is wrapped in its own named transaction, so every handler that reaches this
            // call commits it on its own.
            TransactionUtils.WrapInTransaction(doc, () => ElementTransformUtils.MoveElement(doc, elemId, translation), Constants.Transactions.MoveHangerByAttachToBeam);
        }
    }
}
