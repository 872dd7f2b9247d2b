/*
 * Builds the solids for a set of standard pipe clamps so that they can be shown as direct shape
 * geometry. BuildGeometry checks that the owner's clamp type is one this builder accepts. For each
 * clamp, it looks up the catalog dimensions for the pipe's diameter and sets the clamp's origin
 * one pipe radius from its tier location, toward the pipe axis. CreateGeometry then assembles one
 * half from a jaw, a bracket and a lock, adds a mirrored copy and the bolts, and places everything
 * with that transform.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Clamps;
using DirectShapeModel.Hangers.Clamps;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;

namespace DirectShapeControl.Geometry.Clamps.PipeClamps
{
    [Export(typeof(IPipeClampBuilder))]
    class BasicPipeClampBuilder : IPipeClampBuilder
    {
        /// <summary>
        /// Fixed sizes in the same decimal-feet units as the catalog values. JawHeight serves as
        /// the width of the jaw, bracket and lock and as the bolt height. InterJawDistance both
        /// shifts the first half and is passed to CreateBolt.
        /// </summary>
        private const double JawHeight = 0.0833333358168602;
        private const double BracketWidth = 0.0833333358168602;
        private const double InterJawDistance = 0.01;
        private const double BoltSize = 0.010416666977107525;
        private const double BoltLength = 0.0833333358168602;
        private const double BracketEndAngle = 90;

        /// <summary>
        /// BuildGeometry compares the owner's single ClampType against this list and rejects any
        /// type that is not in it.
        /// </summary>
        public PipeClampTypes[] CompatibleClampsTypes { get; } = {
                                                                     PipeClampTypes.IPPipeClamp,
                                                                     PipeClampTypes.UniversalClamp,
                                                                     PipeClampTypes.EMTConduitClamp,
                                                                     PipeClampTypes.CopperTubingClamp,
                                                                     PipeClampTypes.ODTubingClamp
                                                                 };

        /// <summary>
        /// No public constructor, so outside code cannot create this builder with new.
        /// </summary>
        private BasicPipeClampBuilder() {}

        public IEnumerable<GeometryObject> BuildGeometry(Document doc,
                                                         IClampsOwner clampsOwner,
                                                         Transform transform,
                                                         XYZ center,
                                                         Transform linkTransform)
        {
            // linkTransform is not checked here; it goes straight to
            // GetTransformedLocationCurveLine.
            doc.ThrowIfNull(nameof(doc));
            clampsOwner.ThrowIfNull(nameof(clampsOwner));
            transform.ThrowIfNull(nameof(transform));
            center.ThrowIfNull(nameof(center));
            
            var clampTypes = clampsOwner.ClampType;
            var clampModels = clampsOwner.Clamps;

            // The check is made once for the owner, while the clamps in the loop are only tested
            // against None.
            if ( !CompatibleClampsTypes.Contains(clampTypes))
            {
                throw new InvalidOperationException(string.Format("This builder is not compatible with the specified clamp type: {0}", clampTypes));
            }

            var geometries = new List<GeometryObject>();

            foreach (var clampModel in clampModels)
            {
                // Clamps marked None produce no solids and are skipped without an error.
                if (clampModel.ClampType == PipeClampTypes.None)
                {
                    continue;
                }

                var element = clampModel.GetMepElement(doc);

               
                // The catalog is looked up again for every clamp, using the owner's clamp type
                // rather than the clamp's own. If either the catalog or a dimension for this
                // element's diameter is missing, the else branch throws, and the whole call fails
                // with no partial result.
                if (DirectShapeModel.Clamps.CatalogRegistryClampsExtensions.TryGetClampCatalog( DirectShapeModel.Catalogs.CatalogRegister.Instance,clampTypes, out var catalog) &&
                    catalog.TryGetForPipeDiameter(element, out var clampDimension))
                {
                    var clampThickness = clampDimension.MaterialThickness[LengthUnits.DecimalFeet];
                    var pipeRadius = clampDimension.MaxDiameter[LengthUnits.DecimalFeet] / 2d;
                    var locationOnPipe = clampModel.LocationOnTier;
                    // The clamp location is projected onto the pipe's location line, and the unit
                    // vector toward the projected point is scaled by the radius. Example: location
                    // (0,0,-1), axis along X through the origin, radius 0.1, giving a projection
                    // of (0,0,0), a direction of (0,0,1) and an origin of (0,0,-0.9).
                    var dirToPipe = (((Curve)element.GetTransformedLocationCurveLine(linkTransform)).Project(locationOnPipe).XYZPoint - locationOnPipe)
                                    .Normalize()
                                    .Multiply(pipeRadius);
                    // The copy means that setting Origin below does not change the caller's
                    // transform, which is reused for every clamp in the loop.
                    var newTransform = clampModel.IsInverted ? ClampGeometryUtils.TurnOver(transform) : new Transform(transform);
                    newTransform.Origin = locationOnPipe.Add(dirToPipe);
                    
                    geometries.AddRange(CreateGeometry(JawHeight,
                                                       clampThickness,
                                                       pipeRadius,
                                                       newTransform));
                }
                else
                {
                    throw new InvalidOperationException("Cannot create a clamp pipe. There is no available clamp type for the pipe`s diameter.");
                }
            }

            return geometries;
        }

        /// <summary>
        /// All solids are built in local coordinates first and moved into place only in the last
        /// step.
        /// </summary>
        private IEnumerable<GeometryObject> CreateGeometry(double width, double thickness, double oRadius, Transform transform)
        {
          
            // The shift is applied to the jaw, bracket and lock before mirroring, so the mirrored
            // copies carry it too. The bracket's connectionPoint output is not used here.
            var interjawTranslation = Transform.CreateTranslation(new XYZ(InterJawDistance, 0, 0));

            var solids = new List<Solid>
                             {
                                 SolidUtils.CreateTransformed(ClampGeometryUtils.CreateJaw(width, thickness, oRadius, null),
                                                              interjawTranslation),
                                 SolidUtils.CreateTransformed(ClampGeometryUtils.CreateBracket(width,
                                                                                               thickness,
                                                                                               oRadius,
                                                                                               out var connectionPoint,
                                                                                               0,
                                                                                               BracketEndAngle.ToRadians(),
                                                                                               0),
                                                              interjawTranslation),
                                 SolidUtils.CreateTransformed(ClampGeometryUtils.CreateLock(width, thickness, oRadius, 0), interjawTranslation)
                             };

            // Only the three solids of the first half are mirrored here. The bolts are appended
            // afterwards, so they are not doubled.
            var jaw2 = solids.Select(x => x.MirrorSolid(null)).ToList();
            solids.AddRange(jaw2);

            // The bolts get InterJawDistance, BoltSize, JawHeight and BoltLength directly, not
            // values derived from the jaw solids.
            solids.AddRange(ClampGeometryUtils.CreateBolt(thickness,
                                                          oRadius,
                                                          InterJawDistance,
                                                          BoltSize,
                                                          JawHeight,
                                                          BoltLength));

            // Every solid, including the bolts, is placed by the per-clamp transform whose origin
            // was set in BuildGeometry.
            return solids.Select(solid => SolidUtils.CreateTransformed(solid, transform)).ToList();
        }
    }
}
