/*
 * Picks a clamp geometry builder for a hanger by its clamp type, and rebuilds the list of clamp
 * models a multi-hanger carries. The builders are gathered once from the composition container.
 * BuildGeometry hands the work to the first builder whose compatible types include the owner's
 * clamp type, and turns any failure into a logged error and an empty result. RefreshClampSettings
 * walks the trapezes in order and finds where each pipe from the MEP document meets a tier line.
 * It fills the settings' Clamps list with located models that the builders later read.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps;
using DirectShapeModel.Hangers.Clamps;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeControl.Model;

namespace DirectShapeControl.Geometry.Clamps.PipeClamps
{
    public class ClampBuilderManager
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards. Its order decides which
        /// builder wins when two builders list the same type.
        /// </summary>
        private static List<IPipeClampBuilder> _clampBuilders;

        static ClampBuilderManager()
        {
            _clampBuilders = Composition.CompositionContainer.GetExportedValues<IPipeClampBuilder>().ToList();
        }

        public static IEnumerable<GeometryObject> BuildGeometry(
            Document doc,
            IClampsOwner clampsOwner,
            Transform transform,
            Transform linkTransform)
        {
            // Passes the origin as the center.
            return BuildGeometry(doc, clampsOwner, transform, XYZ.Zero, linkTransform);
        }

        public static IEnumerable<GeometryObject> BuildGeometry(Document doc,
            IClampsOwner clampsOwner,
            Transform transform, XYZ center, Transform linkTransform)
        {
            doc.ThrowIfNull(nameof(doc));
            clampsOwner.ThrowIfNull(nameof(clampsOwner));
            transform.ThrowIfNull(nameof(transform));
            center.ThrowIfNull(nameof(center));

            Log.Instance.Trace("Building clamp geometry for " + clampsOwner.Name);

            // Every exception from the lookup or the build ends here. That includes a missing
            // builder for the type, or a builder throwing because one pipe has no catalog size. In
            // either case the whole owner gets no clamp geometry, not just one clamp.
            try
            {
                var clampType = clampsOwner.ClampType;
                var builder = GetClampBuilder(clampType);

                return builder.BuildGeometry(doc, clampsOwner, transform, center, linkTransform);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, "There was an error trying to build clamps geometry for " + clampsOwner.Name + ".");
                return Enumerable.Empty<GeometryObject>();
            }
        }

        public static void RefreshClampSettings(Document hangerDocument, MultiHangerSettings multiHangerSettings, Transform transform)
        {
            hangerDocument.ThrowIfNull(nameof(hangerDocument));
            multiHangerSettings.ThrowIfNull(nameof(multiHangerSettings));
            transform.ThrowIfNull(nameof(transform));

            var documentInfo = HangerUtils.GetDocumentInfo(hangerDocument, multiHangerSettings);
            var mepDocument = documentInfo.MepDocument;
            var linkTransform = documentInfo.GetRevitLinkTransform();

            // Cleared first, so an early return below leaves the hanger with no clamps rather than
            // stale ones.
            multiHangerSettings.Clamps.Clear();

            // A missing catalog stops the refresh only when a real clamp type is chosen. With
            // None, clampCatalog may be unset, which works because it is read only when the type
            // is not None.
            if (!CatalogRegister.Instance.TryGetClampCatalog(multiHangerSettings.ClampType, out var clampCatalog) && multiHangerSettings.ClampType != PipeClampTypes.None)
            {
                return;
            }

            // Offsets accumulate across the trapezes in list order. Each offset is added before
            // the RodCover check, so skipped trapezes still shift later tiers: offsets 1, 2 and 3
            // give running values 1, 3 and 6.
            double offset = 0.0;
            foreach (var trapeze in multiHangerSettings.Trapezes)
            {
                offset += trapeze.Offset;
                if (trapeze.RodCover <= 1) continue;

                var tierCurve = TrapezeHangerTierUtils.GetTierLine(trapeze, offset, multiHangerSettings, transform);
                foreach (var mepPipeElement in trapeze.MepIds
                             .Select(mepId => mepDocument.GetElement(mepId))
                             .Where(mep => mep != null))
                {
                    // Get the curve or line from pipe
                    var mepPipeCurve = ElementLocation.GetTransformedLocationCurveLine(mepPipeElement, linkTransform);
                    if (mepPipeCurve is null)
                    {
                        // Fallback for pipes without a location curve: a line between the first
                        // two End connectors, moved by the link transform like the main path.
                        var mepConnectors = Connectors.GetConnectorsByType(mepPipeElement, ConnectorType.End)
                            .ToList();
                        if (mepConnectors.Count >= 2) // try to get location from connectors
                            mepPipeCurve = Line.CreateBound(linkTransform.OfPoint(mepConnectors[0].Origin),
                                linkTransform.OfPoint(mepConnectors[1].Origin));
                    }

                    if (mepPipeCurve is null) continue; // if, anyway, the curve is null

                    // TierPoint is where the clamp sits; MepPoint only decides inversion on
                    // double-sided trapezes.
                    var closestPoints = TrapezeHangerTierUtils.GetClosestPointToTier(mepPipeCurve, tierCurve, trapeze);
                    var tierRodPosition = closestPoints.TierPoint;
                    var mepIntersectionPoint = closestPoints.MepPoint;

                    // On a double-sided trapeze, a pipe below the tier line's origin is inverted;
                    // otherwise the trapeze flag decides, defaulting to false. The type falls back
                    // to None when the trapeze type does not allow the chosen clamp type.
                    var clampModel = new ClampModel
                    {
                        MepID = mepPipeElement.UniqueId,
                        OwnerTier = trapeze.TierName,
                        IsInverted = trapeze.IsDoubleSided ? tierCurve.Origin.Z > mepIntersectionPoint.Z : trapeze.IsInverted ?? false,
                        ClampType = HangerSettings.GetPossibleClampTypes(trapeze.Type.GetDescription()).Contains(multiHangerSettings.ClampType.GetDescription())
                            ? multiHangerSettings.ClampType
                            : PipeClampTypes.None
                    };
                    clampModel.SetLocation(tierRodPosition);
                    // There are three outcomes. A real type with a catalog size is added with that
                    // size name. Type None is added without a size. A real type with no matching
                    // size is left out and only logged as a warning.
                    if (multiHangerSettings.ClampType != PipeClampTypes.None &&
                        clampCatalog.TryGetForPipeDiameter(mepPipeElement, out var clampDimensions))
                    {
                        clampModel.TypeSize = clampDimensions.Name;
                        multiHangerSettings.Clamps.Add(clampModel);
                    }
                    else if (multiHangerSettings.ClampType == PipeClampTypes.None)
                    {
                        multiHangerSettings.Clamps.Add(clampModel);
                    }
                    else
                    {
                        Log.Instance.Warn($"Unable to determine dimensions for the {clampModel.ClampType} clamp {clampModel.ID} in the hanger {multiHangerSettings.Name}");
                    }
                }
            }
        }

        private static IPipeClampBuilder GetClampBuilder(PipeClampTypes type)
        {
            return _clampBuilders.FirstOrDefault(x => x.CompatibleClampsTypes.Contains(type))
                   ?? throw new InvalidOperationException($"There is no clamp creator for type {type}");
        }
    }
}
