/*
 * Lets the user pick points on trapeze hangers and moves the MEP elements held by the matching
 * tier up or down so they rest on its channel. StartGalrinixAttachingBySelectedTiers opens one
 * transaction and an options bar, then PickTiersAndAttachGalrinix keeps asking for picks until a
 * pick returns null. Each pick gives the hanger's settings and transform.
 * FindAndAttachGalrinixByPickedTierPoint then finds the tier whose channel band holds the picked
 * height, and AttachGalrinixToTier uses GetTierLine and GetClosestPointToTier to work out each
 * vertical move. The options bar's final state decides whether to commit or roll back, and the
 * hanger settings cache is cleared on every path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils.Cache;
using BradeLia;
using BradeLia.Maths;
using ObroLix.HELPERS;
using System;
using System.Linq;
using Galrinix.Revit;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Logging;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.Model.TrapezeHanger;
using System.Collections.Generic;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Hangers.Clamps;
using BradeLia.Revit.ElementDistillation;

namespace DirectShapeControl.Utils
{
    internal static class TrapezeHangerTierUtils
    {
        #region Methods

        internal static Result StartGalrinixAttachingBySelectedTiers(UIDocument uIDocument)
        {
            var result = Result.Cancelled;
            var editTrapezeTierAssignmentOptionsBar = new EditAssignmentOptionBar(
                true,
                Constants.UI.ATTACH_GALRINIX_TO_TIER_TEXT);

            // One transaction wraps the whole pick loop, so every move made across several picks
            // is committed or rolled back together.
            using (var transaction = new Transaction(uIDocument.Document, Constants.Transactions.ATTACH_GALRINIX_ON_BOTH_SIDES_TRANSACTION))
            {
                transaction.Start();

                try
                {
                    // The bar is shown before picking so the user can finish or cancel. Its State
                    // is only read after the pick loop returns.
                    RibbonController.ShowOptionsBar(editTrapezeTierAssignmentOptionsBar);

                    PickTiersAndAttachGalrinix(uIDocument);

                    // Commit or rollback
                    if (editTrapezeTierAssignmentOptionsBar.State == EditAssignmentOptionBarState.FINISH)
                    {
                        transaction.Commit();
                    }
                    else
                    {
                        transaction.RollBack();
                    }

                    // Succeeded is returned even when the user's choice rolled the changes back.
                    // Only an exception gives Failed.
                    result = Result.Succeeded;
                }
                catch (Exception exc)
                {
                    Log.Instance.Error(exc);

                    // Rollback transaction
                    transaction.RollBack();

                    result = Result.Failed;
                }
                finally
                {
                    // Clear hanger settings cache for updater
                    HangerSettingsCache.Instance(uIDocument.Document).ClearCache();

                    // Deactivate the event bar
                    RibbonController.HideOptionsBar();
                }
            }

            return result;
        }

        /// <summary>
        /// Walks tiers bottom up, accumulating offsets into each tier's Z, and attaches GalriNix on the
        /// first double-sided tier whose channel band contains the picked point.
        /// </summary>
        internal static void FindAndAttachGalrinixByPickedTierPoint(
            Document document, 
            TrapezeHangerSettings hangerSettings,
            Transform transform,
            XYZ pickPoint)
        {
            // Tier heights build on each other. With offsets 1.0 and 0.5, the second tier sits at
            // Z 1.5 in hanger space.
            var zCoord = 0.0;

            foreach (var tier in hangerSettings.Trapezes)
            {
                zCoord += tier.Offset;
                
                // Rods or wires with no mep
                if (tier.RodCover <= 1)
                {
                    // The offset was already added above, so tiers over a skipped tier still sit
                    // at their raised heights.
                    continue;
                }

                // Mape a current tier with transformed line
                var tierLine = tier.GetTierLine(zCoord, hangerSettings, transform);

                // A pick matches when it lies at or below the tier line by no more than the total
                // channel height, within 1e-6. For example, a line at Z 10 with a channel height
                // of 0.3 accepts picks from 9.7 to 10.
                if (tier.IsDoubleSided && ScalarMath.IsBetween_Inclusive(tierLine.Origin.Z - pickPoint.Z, 0, tier.GetTotalChannelHeight(), 0.000_001))
                {
                    AttachGalrinixToTier(document, tier, tierLine, hangerSettings.IncludeInsulation.GetValueOrDefault());
                    // Only the first matching tier is used, and tiers above it are not checked.
                    return;
                }
            }
        }

        internal static void AttachGalrinixToTier(
            Document document,
            TrapezeModel tier,
            Line tierLine,
            bool includeInsulation)
        {
            // Ids that no longer resolve to an element are skipped.
            foreach (var mep in tier.MepIds.Select(mId => document.GetElement(mId)).Where(m => m != null))
            {
                var closestPointsPair = mep.GetLocationCurveLine().GetClosestPointToTier(tierLine, tier);
                var tierPoint = closestPointsPair.TierPoint;
                var mepPoint = closestPointsPair.MepPoint;

                // Half the outer height, including insulation when requested, is the distance from
                // the MEP centerline to its surface.
                var combinedHeight = MepUtils.GetOuterMepSize(mep, includeInsulation, true).Height / 2;

                // A double-sided tier counts as inverted when its line is above the MEP point, so
                // the MEP hangs below it. Otherwise the stored flag decides, and null counts as
                // false.
                var isTierInverted = tier.IsDoubleSided ?
                            tierLine.Origin.Z > mepPoint.Z :
                            tier.IsInverted.GetValueOrDefault();

                // The target moves by half the height so that the MEP surface, not its centerline,
                // meets the tier: the center goes up when the MEP sits on top and down when it
                // hangs below.
                tierPoint += XYZ.BasisZ.Multiply(isTierInverted ? -combinedHeight : combinedHeight);

                // Only the vertical difference is used, so the MEP keeps its X and Y.
                var shift = XYZ.BasisZ.Multiply(tierPoint.Z - mepPoint.Z);

                mep.Location.Move(shift);
            }
        }

        internal static Line GetTierLine(this TrapezeModel tier, double tierOffset, MultiHangerSettings multiHangerSettings, Transform transform)
        {
            // The shifts stay zero and the base point stays at the origin when the settings own
            // neither rods nor wires.
            var wireStartShift = 0.0;
            var wireEndShift = 0.0;
            var rightEndShift = 0.0;
            var basePoint = XYZ.Zero;

            if (multiHangerSettings is IRoddedTrapezeClampsOwner roddedOwner)
            {
                // RodStart and RodCover pick the first and last rod under the tier. For example,
                // start 1 with cover 3 reads rods 1 and 3.
                wireStartShift = roddedOwner.Rods[tier.RodStart].Shift;
                wireEndShift = roddedOwner.Rods[tier.RodStart + tier.RodCover - 1].Shift;
                rightEndShift = roddedOwner.RightRod.Shift;

                basePoint = roddedOwner.Rods.ShiftByRodsSettings(XYZ.Zero, transform);
            }
            else if (multiHangerSettings is IWiredTrapezeClampsOwner wiredOwner)
            {
                wireStartShift = wiredOwner.TrapezeWireModels[tier.RodStart].Shift;
                wireEndShift = wiredOwner.TrapezeWireModels[tier.RodStart + tier.RodCover - 1].Shift;
                rightEndShift = wiredOwner.RightWire.Shift;

                basePoint = wiredOwner.TrapezeWireModels.ShiftByWiresSettings(XYZ.Zero, transform);
            }
            // Example: with a start shift of 0.2, a last shift of 1.0 and a right end shift of
            // 1.4, X is 0.1 − 0.2 = −0.1 from the base point, at height tierOffset.
            var tierStart = basePoint + new XYZ(wireStartShift / 2, 0, tierOffset) - new XYZ((rightEndShift - wireEndShift) / 2, 0, 0);
            // A width of zero or less falls back to 2, which gives a line reaching one unit on
            // each side of tierStart.
            var length = ScalarMath.IsLessThanEqualTo(tier.TrapezeWidth, 0, 0.000_001) ? 2 : tier.TrapezeWidth;
            var point1 = tierStart + new XYZ(length / 2, 0, 0); // tierStart + X * Tierwidth
            var point2 = tierStart - new XYZ(length / 2, 0, 0); // tierStart - X * Tierwidth

            // The line is built in hanger space and then moved into model coordinates by the
            // hanger transform.
            return Line.CreateBound(point1, point2).CreateTransformed(transform) as Line;
        }

        internal static ClosestPointsPairBetweenTierAndMep GetClosestPointToTier(this Line mepLocationLine, Line tierLine, TrapezeModel tier)
        {
            IList<ClosestPointsPairBetweenTwoCurves> closestPoints = new List<ClosestPointsPairBetweenTwoCurves>();
            // The flags keep the results within each curve's bounds and ask only for the closest
            // points, not every critical point.
            mepLocationLine.ComputeClosestPoints(tierLine, true, true, false, out closestPoints);

            // The pair with the shortest distance is kept; on a tie the earlier pair wins.
            var closestPairPoints = closestPoints.Aggregate((i1, i2) => i1.Distance < i2.Distance ? i1 : i2);

            // The rule matches AttachGalrinixToTier, but here it is judged from the origin of the
            // MEP line.
            var isTierInverted = tier.IsDoubleSided ?
                        tierLine.Origin.Z > mepLocationLine.Origin.Z :
                        tier.IsInverted.GetValueOrDefault();

            var mepPoint = closestPairPoints.XYZPointOnFirstCurve;
            var tierPoint = closestPairPoints.XYZPointOnSecondCurve;

            //The mep should be attached to the channel, the inside surface of channel
            if (tier.IsDoubleSided && isTierInverted)
            {
                // When the MEP hangs below a double-sided tier, the target drops by the channel
                // height. For example, a tier line at Z 10 with a channel height of 0.3 gives 9.7.
                tierPoint = new XYZ(tierPoint.X, tierPoint.Y, tierPoint.Z - tier.GetTotalChannelHeight());
            }

            return new ClosestPointsPairBetweenTierAndMep(tierPoint, mepPoint);
        }

        private static void PickTiersAndAttachGalrinix(UIDocument uIDocument)
        {
            // The loop keeps asking for picks so that several tiers can be handled inside the one
            // transaction.
            while (true)
            {
                // tierPoint receives the picked point on the tier, and the returned hangerPoint
                // identifies the hanger whose settings and transform are read.
                var hangerPoint = HangerUtils.PickTrapezeHangerPoint(uIDocument, out var tierPoint);

                //Operation was unsuccessful or cancelled by the user.
                if (hangerPoint is null)
                {
                    return;
                }

                // The cast gives null when the settings are not trapeze settings, and the next
                // line checks for that before use.
                var hangerSettings = HangerParametersUtils.GetHangerProperties(hangerPoint) as TrapezeHangerSettings;
                hangerSettings.ThrowNullReferenceIfNull(nameof(hangerSettings));

                var transform = HangerUtils.ExtractHangerTransform(hangerPoint);
                transform.ThrowNullReferenceIfNull(nameof(transform));

                FindAndAttachGalrinixByPickedTierPoint(uIDocument.Document, hangerSettings, transform, tierPoint);
            }
        }

        #endregion
    }
}
