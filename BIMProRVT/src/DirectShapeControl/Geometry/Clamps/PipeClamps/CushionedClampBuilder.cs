/*
 * Builds the solids for cushioned pipe clamps, the only clamp type this builder accepts.
 * BuildGeometry reads the cushioned-clamp catalog once. For each clamp, it finds the dimensions
 * for the pipe's diameter and sets the origin half the cushioned width plus the standoff height
 * from the tier location, toward the pipe axis. CreateGeometry builds a bracket, jaw and lock and
 * mirrors them. It then adds a cushion and bolts sized from the bracket's connection point and
 * places all solids with that transform.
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
    class CushionedClampBuilder : IPipeClampBuilder

    {

        private const double JawHeight = 0.0833333358168602;
        private const double BracketWidth = 0.0833333358168602;
        private const double BoltSize = 0.010416666977107525;
        private const double BracketEndAngle = 80;


        /// <summary>
        /// BuildGeometry rejects any owner whose ClampType is not in this one-element list.
        /// </summary>
        public PipeClampTypes[] CompatibleClampsTypes { get; } = {PipeClampTypes.ClampWithCushion};



        private CushionedClampBuilder()
        {
           
        }

        public IEnumerable<GeometryObject> BuildGeometry(Document doc,
                                                         IClampsOwner clampsOwner,
                                                         Transform transform,
                                                         XYZ center,
                                                         Transform linkTransform)
        {
            doc.ThrowIfNull(nameof(doc));
            clampsOwner.ThrowIfNull(nameof(clampsOwner));
            transform.ThrowIfNull(nameof(transform));
            center.ThrowIfNull(nameof(center));

           
            var clampTypes = clampsOwner.ClampType;
            var clampModels = clampsOwner.Clamps;

            if ( !CompatibleClampsTypes.Contains(clampTypes))
            {
                throw new InvalidOperationException(string.Format("This builder is not compatible with the specified clamp type: {0}", clampTypes));
            }

            var geometries = new List<GeometryObject>();

            // Unlike the basic builder, the catalog is fetched once, outside the loop, and by
            // dimension type rather than by the owner's clamp type.
            var catalog = DirectShapeModel.Clamps.CatalogRegistryClampsExtensions.GetClampCatalog<CushionedClampDimensions>(DirectShapeModel.Catalogs.CatalogRegister.Instance);
            foreach (var clampModel in clampModels)
            {
                // Clamps set to None add no geometry and raise no error.
                if (clampModel.ClampType == PipeClampTypes.None)
                {
                    continue;
                }

                var element = clampModel.GetMepElement(doc);

                // A clamp whose pipe diameter has no catalog entry makes the whole call throw.
                // Solids already built for earlier clamps are not returned.
                if (catalog.TryGetForPipeDiameter(element, out var clampDimension))
                {
                    var clampThickness = clampDimension.MaterialThickness[LengthUnits.DecimalFeet];
                    var pipeRadius = clampDimension.MaxDiameter[LengthUnits.DecimalFeet] / 2d;
                    // Half of the full cushioned width. CreateGeometry uses this same half value
                    // as the radius argument for the bracket, jaw, lock and bolt.
                    var cushionWidth = clampDimension.WidthWithCushion[LengthUnits.DecimalFeet] / 2d;
                    var standOff = clampDimension.StandoffHeight[LengthUnits.DecimalFeet];

                    var locationOnPipe = clampModel.LocationOnTier;
                    // The offset is the half width plus the standoff instead of the pipe radius.
                    // Example: WidthWithCushion 0.3 and StandoffHeight 0.05 give 0.15 + 0.05 = 0.2
                    // along the unit vector from the tier location to its projection on the pipe
                    // line.
                    var dirToPipe = (((Curve)element.GetTransformedLocationCurveLine(linkTransform))
                                     .Project(locationOnPipe).XYZPoint - locationOnPipe)
                        .Normalize()
                        .Multiply(cushionWidth + standOff);
                    
                    
                    
                    // The caller's transform is copied when not inverted, so assigning Origin does
                    // not change it for later clamps.
                    var newTransform = clampModel.IsInverted ? ClampGeometryUtils.TurnOver(transform) : new Transform(transform);
                    newTransform.Origin = locationOnPipe.Add(dirToPipe);

                    geometries.AddRange(CreateGeometry(clampDimension, newTransform));
                }
                else
                {
                    throw new InvalidOperationException("Cannot create a clamp pipe. There is no available clamp type for the pipe`s diameter.");
                }
            }

            return geometries;
        }

        /// <summary>
        /// Reads the dimensions again from the catalog entry instead of taking them from
        /// BuildGeometry, so both methods must convert with the same units.
        /// </summary>
        private static IEnumerable<GeometryObject> CreateGeometry(CushionedClampDimensions dimensions, Transform transform)
        {

            var clampThickness = dimensions.MaterialThickness[LengthUnits.DecimalFeet];
            var pipeRadius = dimensions.MaxDiameter[LengthUnits.DecimalFeet] / 2d;
            var cushionRadius = dimensions.D[LengthUnits.DecimalFeet];
            var cushionWidth = dimensions.WidthWithCushion[LengthUnits.DecimalFeet] / 2d;
            var standOff = dimensions.StandoffHeight[LengthUnits.DecimalFeet];
            
            var connectionPointTranslation = Transform.CreateTranslation(new XYZ(0, 0, 0));

            // Collection initializer elements run in order. The bracket comes first because it
            // assigns connectionPoint, which the jaw needs next. The lock is lifted by the
            // standoff height.
            var solids = new List<Solid>
                                {
                                    ClampGeometryUtils.CreateBracket(JawHeight, clampThickness, cushionWidth, out var connectionPoint, 0, 
                                                                    BracketEndAngle.ToRadians(), 0),
                                    ClampGeometryUtils.CreateJaw(JawHeight, clampThickness, cushionWidth, connectionPoint),
                                    ClampGeometryUtils.CreateLock(JawHeight, clampThickness, cushionWidth, standOff)
                                };

            // Only the bracket, jaw and lock are mirrored. The cushion and bolts are added
            // afterwards as single solids.
            var jaw2 = solids.Select(x => x.MirrorSolid(null)).ToList();
            solids.AddRange(jaw2);

            // The cushion is built from the real pipe radius and the catalog's D value, not from
            // the half cushioned width.
            solids.Add(ClampGeometryUtils.CreateCushion(JawHeight,
                                                        pipeRadius,
                                                        clampThickness,
                                                        cushionRadius));
            
            // Example: a connection point with X = 0.1 gives boltLength 0.2. CreateBolt then
            // receives 0.1 in the position where the basic builder passes InterJawDistance, and
            // 0.4 as the bolt length.
            var boltLength = connectionPoint.X * 2;

            solids.AddRange(ClampGeometryUtils.CreateBolt(clampThickness,
                                                          cushionWidth,
                                                          boltLength / 2,
                                                          BoltSize,
                                                          JawHeight,
                                                          boltLength * 2));


            return solids.Select(solid => SolidUtils.CreateTransformed(solid, transform)).ToList();
        }
    }
}
