/*
 * Places hanger insertion points along a run or rack of parallel runs from custom offset rules,
 * then fills long gaps with spacing points. Offsets are gathered first at the run starts, then at
 * the run ends, then on each side of the middle fittings, all into the shared addedOffsets list.
 * That order matters because each new offset is rejected if an earlier one already lies between
 * its fitting and itself, and because the middle pass skips fittings the edge passes recorded in
 * processedFittings. Points falling on fittings are removed, spacing points are added, and the
 * result is deduplicated and sorted along the run.
 */
using HangerWorksPro.RunSplitting;
using HangerWorksPro.Settings;
using BradeLia.Maths;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace HangerWorksPro.Spacing
{
   internal class CustomOffsetAndSpacingSequencer
    {
        #region Properties

        private IHangerRule_Settings hangerRule { get; }
        /// <summary>
        /// Middle fittings of the latest middle pass, one per location, sorted along the run; the
        /// fitting filters also read it during spacing.
        /// </summary>
        private List<FittingData> allSortedMiddleFittings { get; set; } = new List<FittingData>();
        /// <summary>
        /// Pairs of fitting and direction whose offset is already placed or covered by a nudged
        /// offset, so processFittingInDirection skips them; cleared at each middle pass.
        /// </summary>
        private List<(string fittingId, Vector3 offsetDirection)> processedMiddleFittings { get; set; } = new List<(string fittingId, Vector3 offsetDirection)>();
        private Offset_Custom_Settings customOffsetSettings { get; }
        private FittingDataBuilder fittingDataBuilder { get; }
        /// <summary>
        /// Form types fetched as candidate fittings; Elbow and Cap have no case in getShiftBySize,
        /// so their shift is always zero.
        /// </summary>
        private List<OffsetFormType> validFittingsFormTypes = new List<OffsetFormType>()
        {
            OffsetFormType.TeeWyeCross,
            OffsetFormType.Tap,
            OffsetFormType.Elbow,
            OffsetFormType.Cap,
            OffsetFormType.TransitionReducer,
            OffsetFormType.UnionWeldCoupling,
            OffsetFormType.Equipment,
            OffsetFormType.Other,
            OffsetFormType.Bend
        };
        /// <summary>
        /// Result list shared by every offset step; GetInsertionPointsWithCustomOffsets clears it
        /// and later returns it by reference, so the spacing step modifies this same list.
        /// </summary>
        private List<Vector3> addedOffsets { get; } = new List<Vector3>();
        /// <summary>
        /// Start and end fittings already used, so the middle pass excludes them and points on them
        /// are removed later.
        /// </summary>
        private List<IHangerSpaceable> processedFittings { get; } = new List<IHangerSpaceable>();

        #endregion

        #region Constructors

        internal CustomOffsetAndSpacingSequencer(IHangerRule_Settings rule)
        {
            this.hangerRule = rule;
            // Custom settings are used as given, Joints settings are converted, and any other
            // selection leaves null, which makes the main method return no points.
            this.customOffsetSettings = rule.Offsets.OffsetSelectionType == OffsetSelectionType.Custom
                ? rule.Offsets.Custom_Settings : rule.Offsets.OffsetSelectionType == OffsetSelectionType.Joints ? Offset_Custom_Settings.GetFromJointsSettings(rule.Offsets.Joints_Settings) : null;
            this.fittingDataBuilder = new FittingDataBuilder(customOffsetSettings);
        }

        #endregion

        #region Main

        /// <summary>
        /// Returns the run passed in together with a new sorted, distinct list of points; state
        /// from any earlier call is reset at the start.
        /// </summary>
        internal (IHangerRun hangerRun, List<Vector3> insertionPoints) GetInsertionPointsWithCustomOffsets(ISequenceRule sequenceRule, IHangerRun hangerRun)
        {
            if (this.customOffsetSettings == null)
                return (hangerRun, new List<Vector3>());

            // Both lists carry over from the previous call, so they must be emptied before a new
            // run is processed.
            this.addedOffsets.Clear();
            this.processedFittings.Clear();

            var offsetRun = hangerRun is HangerWorksPro.RunSplitting.HangerRackRun hangerRackRun
                ? getCustomOffsetsInsertionPoints(hangerRackRun)
                : getCustomOffsetsInsertionPoints(hangerRun as HangerRun);

            var runLine = new InfiniteLine(offsetRun.hangerRun.StartCoord, offsetRun.hangerRun.Direction);
            // offsetRun.insertionPoints is addedOffsets itself, so this removal edits the shared
            // list in place.
            removePointsAppearedOnFittings(offsetRun.insertionPoints, runLine);

            if (this.hangerRule.HasSpacing)
            {
                var spacingPoints = getSpacingInsertionPoints(offsetRun, sequenceRule);
                offsetRun.insertionPoints.AddRange(spacingPoints);
            }
            // Distinct only drops exact duplicates, such as a spacing point landing exactly on an
            // existing offset.
            var insertionPoints = offsetRun.insertionPoints.Distinct().SortInDirection(hangerRun.Direction).ToList();
            return (hangerRun, insertionPoints);
        }

        #endregion

        #region Runs

        private (IHangerRun hangerRun, List<Vector3> insertionPoints) getCustomOffsetsInsertionPoints(HangerWorksPro.RunSplitting.HangerRackRun hangerRackRun)
        {
            var placementLine = hangerRackRun.GroupingLine.AsInfiniteLine();
            var placementBoundaries = new LineSegment(hangerRackRun.StartCoord, hangerRackRun.EndCoord);

            // Runs that start earliest along the rack are handled first, so their offsets can
            // block later, farther ones through offsetNeeded.
            foreach (var run in hangerRackRun.ParallelRuns.SortInDirection(hangerRackRun.Direction, x => x.StartCoord))
                getStartOffsets(run, placementLine, placementBoundaries);

            // End offsets walk the other way, sorting by end coordinate against the rack
            // direction.
            foreach (var run in hangerRackRun.ParallelRuns.SortInDirection(hangerRackRun.Direction.Negate(), x => x.EndCoord))
                getEndOffsets(run, placementLine, placementBoundaries);

            getMiddleOffsets_FromCOF(hangerRackRun, placementLine, placementBoundaries);

            return (hangerRackRun, this.addedOffsets);
        }
        private (IHangerRun hangerRun, List<Vector3> insertionPoints) getCustomOffsetsInsertionPoints(HangerWorksPro.RunSplitting.HangerRun hangerRun)
        {
            var placementLine = hangerRun.GroupingLine.AsInfiniteLine();
            var placementBoundaries = new LineSegment(hangerRun.StartCoord, hangerRun.EndCoord);

            getStartOffsets(hangerRun, placementLine, placementBoundaries);
            getEndOffsets(hangerRun, placementLine, placementBoundaries);
            getMiddleOffsets_FromCOF(hangerRun, placementLine, placementBoundaries);

            return (hangerRun, this.addedOffsets);
        }
        private void getStartOffsets(HangerWorksPro.RunSplitting.HangerRun run, InfiniteLine placementLine, LineSegment placementBoundaries)
        {
            // Only fittings whose edge point projects inside the placement segment are taken; the
            // fitting type passed to the filter is ignored.
            var startFittings = run.GetStartFittings(this.validFittingsFormTypes, (edgePoint, type) => fittingFilter(edgePoint, placementLine, placementBoundaries));
            var startEdgePoint = run.StartCoord.ProjectOnto(placementLine);
            // With no edge fitting, an offset is added only when the run start lies on either
            // boundary within 1/32 inch, which suits a run ending at an elbow or cap.
            if (startFittings.Count == 0)
            {
                if (startEdgePoint.IsAlmostEqualTo_Point(placementBoundaries.Start, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch) || startEdgePoint.IsAlmostEqualTo_Point(placementBoundaries.End, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch))
                    addStartEndOffset(startEdgePoint, run.Direction, placementBoundaries);
                return;
            }

            this.processedFittings.AddRange(startFittings);

            // Each fitting's distance from the edge is its minimum allowable offset plus its size
            // shift; ToDictionary throws if two entries share a FittingId.
            var fittingsShifts = this.fittingDataBuilder.GetFittingsData(startFittings, placementLine)
                .ToDictionary(fd => fd.FittingId, fd => fd.MinimumAllowableOffset + getShiftBySize(fd, run.Direction, true));

            // Smallest shifts go first. With shifts of 1.0 and 1.5 ft, the point at 1.0 is added
            // and then lies between the edge and 1.5, so the second is rejected.
            foreach (var fittingId in fittingsShifts.OrderBy(x => x.Value).Select(x => x.Key))
            {
                var offsetCoord = startEdgePoint + (float)fittingsShifts[fittingId] * run.Direction;
                if (offsetNeeded(startEdgePoint, offsetCoord, placementBoundaries))
                    addedOffsets.Add(offsetCoord);
            }
        }
        private void getEndOffsets(HangerWorksPro.RunSplitting.HangerRun run, InfiniteLine placementLine, LineSegment placementBoundaries)
        {
            var endFittings = run.GetEndFittings(this.validFittingsFormTypes, (edgePoint, type) => fittingFilter(edgePoint, placementLine, placementBoundaries));
            var endEdgePoint = run.EndCoord.ProjectOnto(placementLine);
            if (endFittings.Count == 0)
            {
                if (endEdgePoint.IsAlmostEqualTo_Point(placementBoundaries.End, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch) || endEdgePoint.IsAlmostEqualTo_Point(placementBoundaries.Start, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch))
                    addStartEndOffset(endEdgePoint, run.Direction.Negate(), placementBoundaries);
                return;
            }

            this.processedFittings.AddRange(endFittings);

            var fittingsShifts = this.fittingDataBuilder.GetFittingsData(endFittings, placementLine)
                .ToDictionary(fd => fd.FittingId, fd => fd.MinimumAllowableOffset + getShiftBySize(fd, run.Direction.Negate(), true));


            foreach (var fittingId in fittingsShifts.OrderBy(x => x.Value).Select(x => x.Key))
            {
                // The same rule as the start, with every distance measured against the run
                // direction.
                var offsetCoord = endEdgePoint + (float)fittingsShifts[fittingId] * run.Direction.Negate();
                if (offsetNeeded(endEdgePoint, offsetCoord, placementBoundaries))
                    addedOffsets.Add(offsetCoord);
            }
        }
        /// <summary>
        /// Places the elbow/cap offset length inward from a bare run edge, converted to decimal
        /// feet; nothing is added when that setting is disabled.
        /// </summary>
        private void addStartEndOffset(Vector3 edgeCoord, Vector3 runDirection, LineSegment placementBoundaries)
        {
            if (!this.customOffsetSettings.Enabled_ElbowCap)
                return;

            var offsetCoord = edgeCoord + (float)this.customOffsetSettings.OffsetLength_ElbowCap[LengthUnits.DecimalFeet] * runDirection;
            if (offsetNeeded(edgeCoord, offsetCoord, placementBoundaries))
                this.addedOffsets.Add(offsetCoord);
        }

        #region Helper Methods

        /// <summary>
        /// Checks only position: the edge point, projected onto the placement line, must lie
        /// between the boundaries within 1/32 inch.
        /// </summary>
        private static bool fittingFilter(Vector3 edgePoint, InfiniteLine placementLine, LineSegment placementBoundaries)
        {
            var edgePointOnPlacementLine = edgePoint.ProjectOnto(placementLine);
            return edgePointOnPlacementLine.IsBetweenPoints(placementBoundaries.Start, placementBoundaries.End, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch);
        }
        /// <summary>
        /// For edge offsets, FACE spans the whole fitting from start to end, and other types use
        /// the distance to the fitting end facing the run. Middle offsets use the middle rule
        /// instead.
        /// </summary>
        private static double getStraightShiftByFitting(FittingData fittingData, Vector3 runDirection, FittingTypes fittingType, bool isEdgeOffset)
        {
            if (!isEdgeOffset) return getMiddleShiftByFitting(fittingData, runDirection, fittingType);
            return fittingType switch
            {
                FittingTypes.FACE => fittingData.FittingStart.DistanceTo(fittingData.FittingEnd),
                _ => getShiftByDirection(fittingData, runDirection),
            };
        }
        private static double getShiftByFitting(FittingData fittingData, Vector3 runDirection, FittingTypes fittingType, bool isEdgeOffset)
        {
            if (fittingData.IsStraightShift) return getStraightShiftByFitting(fittingData, runDirection, fittingType, isEdgeOffset);

            // Non-straight edge fittings use the edge rule, and middle fittings use the middle
            // rule.
            return isEdgeOffset ? getEdgeShiftByFitting(fittingData, runDirection, fittingType) : getMiddleShiftByFitting(fittingData, runDirection, fittingType);
        }
        /// <summary>
        /// FACE moves the offset from the fitting location to its end face on the offset side;
        /// other types keep it at the location.
        /// </summary>
        private static double getMiddleShiftByFitting(FittingData fittingData, Vector3 runDirection, FittingTypes fittingType)
        {
            return fittingType switch
            {
                FittingTypes.FACE => getShiftByDirection(fittingData, runDirection),
                _ => 0,
            };
        }
        private static double getEdgeShiftByFitting(FittingData fittingData, Vector3 runDirection, FittingTypes fittingType)
        {
            // Center line pulls the offset back toward the edge by the location-to-end distance,
            // because the edge point sits at the fitting end and not at its center.
            if (fittingType == FittingTypes.CENTER_LINE)
                return -getShiftByDirection(fittingData, runDirection);

            if (fittingData.OffsetFormType == OffsetFormType.TransitionReducer)
                return fittingData.FittingStart.DistanceTo(fittingData.FittingEnd);

            return 0;
        }
        /// <summary>
        /// Picks the end that lies in runDirection from the location. With the location at 0, the
        /// start at +0.25 and the end at −0.25 ft along +x, the result is 0.25.
        /// </summary>
        private static double getShiftByDirection(FittingData fittingData, Vector3 runDirection)
        {
            runDirection = runDirection.Normalize();
            return fittingData.FittingLocation.DirectionTo(fittingData.FittingStart).Normalize().IsAlmostEqualTo_Direction(runDirection, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
                ? fittingData.FittingLocation.DistanceTo(fittingData.FittingStart)
                : fittingData.FittingLocation.DistanceTo(fittingData.FittingEnd);
        }
        #endregion

        private void getMiddleOffsets_FromCOF(IHangerRun run, InfiniteLine placementLine, LineSegment placementBoundaries)
        {
            // Edge fittings already used are excluded, leaving only fittings between the run ends.
            var middleFittings = run.GetFittings(this.validFittingsFormTypes, (edgePoint, type) => fittingFilter(edgePoint, placementLine, placementBoundaries))
                .Except(this.processedFittings);
            if (middleFittings.Count() == 0) return;

            this.processedMiddleFittings.Clear();
            // Fittings sharing a location collapse into the one with the smallest minimum
            // allowable offset, then all are ordered along the run.
            this.allSortedMiddleFittings = this.fittingDataBuilder.GetFittingsData(middleFittings, placementLine)
                .GroupBy(x => x.FittingLocation)
                .Select(x => x.OrderBy(y => y.MinimumAllowableOffset).FirstOrDefault()).SortInDirection(run.Direction, x => x.FittingLocation).ToList();
            // Each fitting gets an offset candidate on both sides, forward first.
            foreach (var fittingData in this.allSortedMiddleFittings)
            {
                processFittingInDirection(fittingData, run.Direction, placementBoundaries);
                processFittingInDirection(fittingData, run.Direction.Negate(), placementBoundaries);
            }

        }

        private void processFittingInDirection(FittingData fittingData, Vector3 offsetDirectionFromFitting, LineSegment placementBoundaries)
        {
            // The exact vector comparison works because callers always pass run.Direction or its
            // Negate.
            if (this.processedMiddleFittings.Any(x => x.fittingId == fittingData.FittingId && x.offsetDirection == offsetDirectionFromFitting))
                return;

            var shift = fittingData.MinimumAllowableOffset + getShiftBySize(fittingData, offsetDirectionFromFitting, false);
            var offsetCoord = fittingData.FittingLocation + (float)shift * offsetDirectionFromFitting;

            if (offsetNeeded(fittingData.FittingLocation, offsetCoord, placementBoundaries))
            {
                // A nearby fitting may let this offset move so it also serves that fitting.
                var newOffsetCoord = getNudgedOffsetIfNeeded(fittingData, offsetCoord, offsetDirectionFromFitting);
                this.addedOffsets.Add(newOffsetCoord);
            }
        }

        /// <summary>
        /// A new offset must lie on the placement segment, and no existing offset may sit between
        /// its fitting and it; otherwise the existing one already covers that side.
        /// </summary>
        private bool offsetNeeded(Vector3 fittingLocation, Vector3 newOffsetLocation, LineSegment runBoundaries)
            => newOffsetLocation.IsOnLine_Segment(runBoundaries, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch) &&
                this.addedOffsets.All(x => !x.IsBetweenPoints(fittingLocation, newOffsetLocation, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch));

        #endregion

        #region Spacing

        /// <summary>
        /// Builds the gaps longer than the spacing, from the run start to the first point, between
        /// neighbours, and from the last point to the run end. With no points the whole run forms
        /// one gap. Each gap is filled by the sequence rule.
        /// </summary>
        private List<Vector3> getSpacingInsertionPoints((IHangerRun hangerRun, List<Vector3> insertionPoints) runAndPoints, ISequenceRule sequenceRule)
        {
            var run = runAndPoints.hangerRun;
            var placementLine = new InfiniteLine(run.StartCoord, run.Direction);
            var spacing = this.hangerRule.Spacing[LengthUnits.DecimalFeet];
            var segments = new List<(Vector3 Start, Vector3 End)>();

            if (runAndPoints.insertionPoints.Count == 0)
            {
                segments.Add((run.StartCoord, run.EndCoord));
            }
            else
            {
                var sortedPoints = runAndPoints.insertionPoints.SortInDirection(run.Direction, x => x).ToList();
                // The 1e-6 tolerance means a gap exactly equal to the spacing gets no extra
                // hangers.
                if (run.StartCoord.DistanceTo(sortedPoints.FirstOrDefault(), run.Direction).IsGreaterThan(spacing, 1e-6))
                    segments.Add((run.StartCoord, sortedPoints.FirstOrDefault()));

                for (int i = 0; i < sortedPoints.Count - 1; i++)
                {
                    if (sortedPoints[i].DistanceTo(sortedPoints[i + 1], run.Direction).IsGreaterThan(spacing, 1e-6))
                        segments.Add((sortedPoints[i], sortedPoints[i + 1]));
                }

                if (sortedPoints.LastOrDefault().DistanceTo(run.EndCoord, run.Direction).IsGreaterThan(spacing, 1e-6))
                    segments.Add((sortedPoints.LastOrDefault(), run.EndCoord));
            }

            var newPoints = new List<Vector3>();
            foreach (var segment in segments)
            {
                var length = new Length(segment.Start.DistanceTo(segment.End), LengthUnits.FractionalFootInches);
                // The sequence is laid out from the gap start in run direction; its points may
                // repeat gap endpoints, which Distinct later merges if exact.
                var distribution = sequenceRule.GetSequence(length, segment.Start, run.Direction).Distribution;
                // Spacing points landing on fittings are dropped the same way offsets are.
                removePointsAppearedOnFittings(distribution, placementLine);
                newPoints.AddRange(distribution);
            }

            return newPoints;
        }

        private void removePointsAppearedOnFittings(List<Vector3> points, InfiniteLine runLine)
        {
            // Middle fittings are tested by their location and start/end span, and the used edge
            // fittings by their element origin and Start/End.
            points.RemoveAll(point =>  this.allSortedMiddleFittings.Any(fitting => isAppearedOnFitting(point, fitting.FittingLocation, fitting.FittingStart, fitting.FittingEnd, runLine)));
            points.RemoveAll(point => this.processedFittings.Any(fitting => isAppearedOnFitting(point, fitting.Element_MEP.VectorBasis.Origin, fitting.Start, fitting.End, runLine)));
        }

        private static bool isAppearedOnFitting(Vector3 point, Vector3 fittingLocation, Vector3 fittingStart, Vector3 fittingEnd, InfiniteLine runLine)
        {
            // A point counts as on a fitting if it matches the location within 1/32 inch or lies
            // within the fitting's span.
            return fittingLocation.IsAlmostEqualTo_Point(point, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch) || isBetweenFitting(point, fittingStart, fittingEnd, runLine);
        }

        private static bool isBetweenFitting(Vector3 point, Vector3 fittingStart, Vector3 fittingEnd, InfiniteLine runLine)
        {
            // Zero-length fittings and fittings with either end off the run line, such as
            // branches, never claim a span.
            return !fittingStart.IsAlmostEqualTo_Point(fittingEnd, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
                && point.IsBetweenPoints(fittingStart, fittingEnd, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
                && fittingStart.IsOnLine_Infinite(runLine, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
                && fittingEnd.IsOnLine_Infinite(runLine, GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch);
        }
        /// <summary>
        /// Moves an offset back toward its fitting so it also serves as the offset of another
        /// middle fitting in the same direction. Example along +x: the fitting is at 0 with offset
        /// 1.0, and candidate B at 0.5 has a minimum of 0.4. B is 0.5 behind the offset, which is
        /// at least 0.4, so the offset moves to 0.9 and B's +x side is marked done.
        /// </summary>
        private Vector3 getNudgedOffsetIfNeeded(FittingData currentFittingData, Vector3 currentOffset, Vector3 directionToNudge)
        {
            // Candidates leave out fittings already recorded in either direction, and the current
            // fitting.
            var fittingsToCheck = this.allSortedMiddleFittings.Where(x => this.processedMiddleFittings.All(y => y.fittingId != x.FittingId) && x.FittingId != currentFittingData.FittingId).ToList();
            // Only when no candidate exists is the current fitting recorded as done in this
            // direction.
            if (fittingsToCheck.Count == 0)
            {
                this.processedMiddleFittings.Add((currentFittingData.FittingId, directionToNudge));
                return currentOffset;
            }

            // Keeps fittings behind the offset by at least their own minimum allowable offset,
            // nearest to the offset first.
            var nudgedLocations = fittingsToCheck.Select(x => (x.FittingLocation.DistanceTo_Signed(currentOffset, directionToNudge), x))
                .Where(x => x.Item1.IsGreaterThan(0, 1e-6) && x.Item1.IsGreaterThanEqualTo((float)x.x.MinimumAllowableOffset, 1e-6)).OrderBy(x => x.Item1);

            var newOffset = currentOffset;
            foreach (var result in nudgedLocations)
            {
                var nudgedLocation = result.x.FittingLocation + (float)result.x.MinimumAllowableOffset * directionToNudge;
                // Stops once a nudged point would fall at or behind the current fitting, which
                // would leave it with no offset on this side.
                if (currentFittingData.FittingLocation.DistanceTo_Signed(nudgedLocation, directionToNudge).IsLessThanEqualTo(0, 1e-6))
                    break;

                newOffset = nudgedLocation;
                this.processedMiddleFittings.Add((result.x.FittingId, directionToNudge));
            }

            return newOffset;
        }

        #endregion

        #region HelperMehods

        /// <summary>
        /// Returns the size part of a shift from the form type and its enabled setting; a disabled
        /// or unlisted type gives zero, so the offset falls at the minimum allowable distance
        /// alone.
        /// </summary>
        private double getShiftBySize(FittingData fittingData, Vector3 runDirection, bool isEdgeOffset)
        {
            var shift = 0.0;
            switch (fittingData.OffsetFormType)
            {
                case OffsetFormType.Bend:
                    // Bends use the elbow/cap setting and only shift when straight, always
                    // measured as FACE.
                    if (this.customOffsetSettings.Enabled_ElbowCap && fittingData.IsStraightShift)
                        shift = getStraightShiftByFitting(fittingData, runDirection, FittingTypes.FACE, isEdgeOffset);
                    break;
                case OffsetFormType.TeeWyeCross:
                    if (this.customOffsetSettings.Enabled_CrossJunctionTap)
                        shift = getShiftByFitting(fittingData, runDirection, this.customOffsetSettings.FittingType_CrossJunctionTap, isEdgeOffset);
                    break;
                case OffsetFormType.Tap:
                    if (this.customOffsetSettings.Enabled_Tap)
                        shift = getShiftByFitting(fittingData, runDirection, this.customOffsetSettings.FittingType_Tap, isEdgeOffset);
                    break;
                case OffsetFormType.TransitionReducer:
                    if (this.customOffsetSettings.Enabled_TransitionUnion)
                        shift = getShiftByFitting(fittingData, runDirection, this.customOffsetSettings.FittingType_TransitionUnion, isEdgeOffset);
                    break;
                case OffsetFormType.UnionWeldCoupling:
                    if (this.customOffsetSettings.Enabled_UnionWeldCoupling)
                        shift = getShiftByFitting(fittingData, runDirection, this.customOffsetSettings.FittingType_UnionWeldCoupling, isEdgeOffset);
                    break;
                case OffsetFormType.Equipment:
                    if (this.customOffsetSettings.Enabled_Equipment)
                        shift = getShiftByFitting(fittingData, runDirection, this.customOffsetSettings.FittingType_Equipment, isEdgeOffset);
                    break;
                case OffsetFormType.Other:
                    if (this.customOffsetSettings.Enabled_Other)
                        shift = getShiftByFitting(fittingData, runDirection, this.customOffsetSettings.FittingType_Other, isEdgeOffset);
                    break;
            }
            return shift;
        }

        #endregion
    }
}
