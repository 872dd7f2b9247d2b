/*
 * Builds a geometric model of a hanger family instance and the parts attached to it: rod supports,
 * channel struts and seismic braces. BrateRioHangerSet takes the hanger's nested sub-components as
 * its related elements and derives everything else lazily on first read. Supports feed the
 * zone-of-influence lines, the support elevation and the seismic filter, and seismics in turn feed
 * the component id set. Each part type has a static builder that returns null when the element
 * lacks a parameter or location it needs, and the set drops those nulls with OfType. Lengths and
 * elevations are Revit internal decimal feet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using MelleVik.Commands;
using MelleVik.MepSystems;
using ObroLix.HELPERS;
using ElementLocation = BradeLia.Revit.ElementDistillation.ElementLocation;


namespace ObroLix.Hangers.DataModel
{
    internal class BrateRioHangerSet : BradeLia.Revit.ElementSets.HangerSet
    {
        /// <summary>
        /// Hides the base Hanger with a typed view; it is null when the base element is not a
        /// FamilyInstance.
        /// </summary>
        internal new FamilyInstance 
            Hanger => base.Hanger as FamilyInstance;

        /// <summary>
        /// Null when the hanger is hosted by anything other than a Level, which in turn makes
        /// AnchorElevation null.
        /// </summary>
        internal Level HostLevel => Hanger.Host as Level;

        internal List<BrateRioSupport> Supports => _supports.Value;
        internal List<BrateRioSeismic> Seismics => _seismics.Value;
        internal List<BrateRioStrut> Struts => _struts.Value;
        internal List<Line> ZoneOfInfluenceClashLines => _zoneOfInfluenceClashLines.Value;
        internal HashSet<ElementId> ComponentIds => _componentIds.Value;

        internal Parameter RelativeAttachmentElevation => _relativeAttachmentElevation.Value;
        internal double? SupportInsertionElevation => _supportInsertionElevation.Value;
        internal double? AnchorElevation =>_anchorElevation.Value;

        private readonly View _view;

        /// <summary>
        /// Each Lazy factory runs on the first read of its property, so the order of assignments in
        /// the constructor does not matter. Dependencies resolve at read time: reading ComponentIds
        /// runs Seismics, which runs Supports.
        /// </summary>
        private Lazy<List<BrateRioSupport>> _supports;
        private Lazy<List<BrateRioSeismic>> _seismics;
        private Lazy<List<BrateRioStrut>> _struts;
        internal Lazy<List<Line>> _zoneOfInfluenceClashLines;
        private Lazy<HashSet<ElementId>> _componentIds;
        private Lazy<Parameter> _relativeAttachmentElevation;
        private Lazy<double?> _supportInsertionElevation;
        private Lazy<double?> _anchorElevation;

        /// <summary>
        /// The base receives the hanger's nested sub-components resolved to elements; these become
        /// RelatedElements, the source for supports and struts. Seismic braces are not taken from
        /// here and are found spatially instead.
        /// </summary>
        internal BrateRioHangerSet(FamilyInstance hanger, View view = null)
            : base(hanger, hanger.GetSubComponentIds()
                .Select(x => hanger.Document.GetElement(x))
                .ToList())
        {
            _view = view;
            // Union drops duplicate ids, and the set also takes in each seismic brace's own nested
            // sub-components so they count as part of this hanger.
            _componentIds = new Lazy<HashSet<ElementId>>(() => new HashSet<ElementId>(
                RelatedElements.Select(x => x.Id)
                    .Union(Seismics.Select(x => x.FamilyInstance.Id))
                    .Union(Seismics.SelectMany(x => x.FamilyInstance.GetSubComponentIds()))));
            _relativeAttachmentElevation = new Lazy<Parameter>(() => hanger.LookupParameter(ParameterName.Anchor1Elevation));
            _anchorElevation = new Lazy<double?>(() => getHangerAnchorElevation());
            _supportInsertionElevation = new Lazy<double?>(() => getHangerSupportElevation());
            _supports = new Lazy<List<BrateRioSupport>>(() => GetSupports());
            _seismics = new Lazy<List<BrateRioSeismic>>(() => GetSeismics());
            _struts = new Lazy<List<BrateRioStrut>>(() => GetStruts());
            _zoneOfInfluenceClashLines = new Lazy<List<Line>>(() => GetZonesOfInfluenceLines());
        }


        /// <summary>
        /// Produces four horizontal lines per support, each twice the radius long and centred on
        /// the support's top end: along X, along Y and along both 45-degree diagonals. For a radius
        /// of 2 ft the X line runs from top+2X to top-2X.
        /// </summary>
        private List<Line> GetZonesOfInfluenceLines()
        {
            var output = new List<Line>();

            foreach (var support in Supports)
            {
                var zoneOfInfluenceRadiusParam = Hanger.Symbol.LookupParameter(ParameterName.ZoneOfInfluenceRadius1);
                // A missing radius, or a missing hanger location point below, returns an empty
                // list for the whole hanger, discarding lines already gathered for earlier
                // supports.
                if (zoneOfInfluenceRadiusParam == null || !zoneOfInfluenceRadiusParam.HasValue) return [];

                var radius = zoneOfInfluenceRadiusParam.AsDouble();
                // End point 1 is the upper end because BuildSupport draws the line upward from the
                // rod bottom.
                var supportTop = support.LocationLine.GetEndPoint(1);

                if(supportTop == null) return [];
                if (ElementLocation.GetLocationPoint(Hanger) == null) return [];
                
                var ext = new List<Line>
                {
                    Line.CreateBound(supportTop + radius * XYZ.BasisX, supportTop - radius * XYZ.BasisX),
                    Line.CreateBound(supportTop + radius * XYZ.BasisY, supportTop - radius * XYZ.BasisY),
                    Line.CreateBound(supportTop + radius * (XYZ.BasisX + XYZ.BasisY).Normalize(), supportTop - radius * (XYZ.BasisX + XYZ.BasisY).Normalize()),
                    Line.CreateBound(supportTop + radius * (XYZ.BasisX - XYZ.BasisY).Normalize(), supportTop - radius * (XYZ.BasisX - XYZ.BasisY).Normalize())
                };
                output.AddRange(ext);
            }

            return output;
        }

        /// <summary>
        /// Adds the attachment parameter to the host level's elevation; a level at 10 ft and a
        /// parameter of 2.5 ft give 12.5 ft.
        /// </summary>
        private double? getHangerAnchorElevation()
        {
            var elevation = HostLevel?.Elevation;
            var relProp = RelativeAttachmentElevation?.AsDouble();

            // A missing attachment parameter yields null rather than the level elevation alone; a
            // missing host level yields null too.
            return relProp == null ? null : elevation + relProp;
        }

        /// <summary>
        /// Every FamilyInstance sub-component is tried; those without a support cut length come
        /// back null and are filtered out.
        /// </summary>
        private List<BrateRioSupport> GetSupports()
        {
            return RelatedElements
                .OfType<FamilyInstance>()
                .Select(x => BrateRioSupport.BuildSupport(Hanger, x))
                .OfType<BrateRioSupport>()
                .ToList();
        }

        /// <summary>
        /// Only instances of the named strut family reach the builder, which can still reject them.
        /// </summary>
        private List<BrateRioStrut> GetStruts()
        {
            return RelatedElements
                .OfType<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == "HW Channel Strut")
                .Select(x => BrateRioStrut.BuildStrut(Hanger, x))
                .OfType<BrateRioStrut>()
                .ToList();
        }

        /// <summary>
        /// Searches the document within the hanger's model bounding box enlarged by 1.0, then keeps
        /// only braces whose insertion point lies on some support's vertical line within a tenth of
        /// an inch, tying each brace to a rod of this hanger.
        /// </summary>
        internal List<BrateRioSeismic> GetSeismics()
        {
            if (Hanger == null) return [];

            return Hanger.Document
                .GetElements(Hanger.get_BoundingBox(null).GetEnlargedBBox(1.0))
                .Where(p => HangerAttachment.IsASeismic(p))
                .Select(x => BrateRioSeismic.BuildSeismic(Hanger, x))
                .OfType<BrateRioSeismic>()
                .Where(x => Supports.Any(y => x.InsertionPoint.IsOnLineBound(y.LocationLine, (Length)@"0.1''")))
                .ToList();
        }

        /// <summary>
        /// Takes the lowest Z of the first support's bounding box in the set's view, or the model
        /// box when no view was given; with no supports the result is NaN, not null.
        /// </summary>
        private double getHangerSupportElevation()
        {
            var support = Supports.FirstOrDefault();
            var boundingBox = support?.FamilyInstance.get_BoundingBox(_view);
            return boundingBox?.Min.Z ?? double.NaN;
        }
    }

    /// <summary>
    /// Shared state for every attached part; only the builders in derived classes set these values.
    /// </summary>
    internal abstract class IBrateRioSubComponent
    {
        internal FamilyInstance Hanger {get; private protected set;}
        internal FamilyInstance FamilyInstance {get; private protected set;}
        /// <summary>
        /// The family name, which the seismic code compares against literal family names.
        /// </summary>
        internal string Name => FamilyInstance.Symbol.FamilyName;
        internal LocationPoint Location => FamilyInstance.Location as LocationPoint;
        internal virtual XYZ InsertionPoint {get; private protected set;}
        internal Line LocationLine {get; private protected set;}
        internal double? ElevationOfLevelBelow {get; private protected set;}
    }

    internal class BrateRioStrut : IBrateRioSubComponent
    {
        private BrateRioStrut() { }

        /// <summary>
        /// Models the strut as a horizontal line through the channel's centre: the hanger point
        /// raised by Attachment1Elevation minus half the profile height, extended half the cut
        /// length each way along X, then turned about Z by the hanger's rotation. Elevation 2 ft,
        /// profile height 0.5 ft and length 3 ft give a 3 ft line centred 1.75 ft above the hanger
        /// point.
        /// </summary>
        internal static BrateRioStrut BuildStrut(FamilyInstance hanger, Element subComponent)
        {
            if (subComponent is not FamilyInstance familyInstance) return null;
            if (familyInstance.LookupParameter(ParameterName.AttachmentCutLength) == null) return null;
            var attachment1Elevation = familyInstance.LookupParameter(ParameterName.Attachment1Elevation);

            if (attachment1Elevation == null) return null;
            if (hanger.Location is not LocationPoint locPt) return null;
            
            var profileHeightParam = familyInstance.Symbol.LookupParameter(ParameterName.ProfileHeight)?.AsDouble();
            
            if (profileHeightParam == null) return null;
            
            var centralAttPt =
                locPt.Point + XYZ.BasisZ * (attachment1Elevation.AsDouble() - (double)profileHeightParam / 2);
            
            var length = subComponent.LookupParameter(ParameterName.AttachmentCutLength)?.AsDouble();
            if (length == null || double.IsNaN(length.Value)) return null;
            
            var line = Line.CreateBound(centralAttPt + length.Value / 2 * XYZ.BasisX, centralAttPt + length.Value / 2 * -XYZ.BasisX);
            
            var transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, locPt.Rotation, centralAttPt);
            var newLine = line.CreateTransformed(transform) as Line;

            // ElevationOfLevelBelow and InsertionPoint both come from the hanger's point, not the
            // strut's.
            return new BrateRioStrut
            {
                Hanger = hanger,
                FamilyInstance = familyInstance,
                ElevationOfLevelBelow = locPt.Point.Z,
                InsertionPoint = locPt.Point,
                LocationLine = newLine
            };
        }
    }
    
    internal class BrateRioSupport : IBrateRioSubComponent
    {
        private BrateRioSupport() { }

        /// <summary>
        /// Models the support as a vertical line at the support's own X and Y, starting at the
        /// hanger's Z plus Bottom Elevation of Rod and rising by the cut length. Hanger Z 10 ft,
        /// rod bottom 1 ft and length 4 ft run from Z 11 to Z 15.
        /// </summary>
        internal static BrateRioSupport BuildSupport(FamilyInstance hanger, Element subComponent)
        {
            if (subComponent is not FamilyInstance familyInstance) return null;
            var length = familyInstance.LookupParameter(ParameterName.Support1CutLength);
            // Elements without the cut length parameter are not treated as supports and yield
            // null.
            if (length == null) return null;
            var botRodParam = familyInstance.LookupParameter("Bottom Elevation of Rod");
            var hangerElevationParam = ((hanger.Location as LocationPoint)!).Point.Z;
            var point = (subComponent.Location as LocationPoint)?.Point;

            var botRodElevation = botRodParam.AsDouble() + hangerElevationParam;
            var modPoint = new XYZ(point.X, point.Y, botRodElevation);
            
            var hangerElevation = (hanger.Location as LocationPoint)?.Point.Z;
            return new BrateRioSupport
            {
                Hanger = hanger, 
                FamilyInstance = familyInstance,
                ElevationOfLevelBelow = hangerElevation,
                InsertionPoint = modPoint,
                LocationLine = Line.CreateBound(modPoint, modPoint + length.AsDouble() * XYZ.BasisZ)
            };
        }
    }
    
    internal class BrateRioSeismic : IBrateRioSubComponent
    {
        internal SeismicSupportDefinition Definition => GetDefinition();

        /// <summary>
        /// The brace type follows the family name; the configuration follows the hanger's rotation
        /// minus the brace's, read in degrees.
        /// </summary>
        private SeismicSupportDefinition GetDefinition()
        {
            var type = Name == "BRATERIO Seismic Support" ? BraceType.BraterioBrace :
                Name == "Gripple Seismic Kit" ? BraceType.Gripple : BraceType.None;
            var rotation = new Angle((Hanger.Location as LocationPoint)!.Rotation - Location.Rotation, AngleUnits.Radians);
            var _90deg = new Angle("90 deg");
            var _45deg = new Angle("45 deg");

            Func<Angle, bool> check90Multiple(Angle offset) => x => Math.Round((x - _45deg)[AngleUnits.Degrees]) % 90 == 0;
            Func<Angle, bool> check180Multiple(Angle offset) => x => Math.Round((x - _90deg)[AngleUnits.Degrees]) % 180 == 0;
            Func<Angle, bool> check180MultipleNoOffset() => x => Math.Round(x[AngleUnits.Degrees], 3) % 180 == 0;

            // Checks run in order: Cross when the angle minus 45 rounds to a multiple of 90 (45,
            // 135, -45), Straight when the angle minus 90 rounds to a multiple of 180 (90, 270),
            // StraightAligned for multiples of 180 (0, 180), otherwise Rectangle, as for 30. The
            // first two round to whole degrees, the third to three decimals.
            var configuration =  check90Multiple(_45deg)(rotation) ? BraceConfiguration.Cross : 
                check180Multiple(_90deg)(rotation) ? BraceConfiguration.Straight : 
                check180MultipleNoOffset()(rotation) ? BraceConfiguration.StraightAligned :
                BraceConfiguration.Rectangle;

            // Uses the instance location point and the brace line's direction, so this relies on
            // the LocationLine set by BuildSeismic.
            var location = Location.Point.AsVector3(9);
            var direction = LocationLine.Direction.AsVector3(9);
            
            return new SeismicSupportDefinition(location, direction, type, configuration, Hanger);
        }

        private BrateRioSeismic()
        {
        }

        /// <summary>
        /// Builds the brace line from the bottom attachment point, the instance point raised by
        /// Attachment1Elevation. The line starts along Y with length Attachment Length plus 4
        /// inches (0.333 ft), is tilted about X by 90 degrees minus the vertical support angle,
        /// then turned about Z by the instance rotation. A vertical angle of 0 gives a vertical
        /// line; 30 degrees tips it to 60 degrees above horizontal.
        /// </summary>
        internal static BrateRioSeismic BuildSeismic(FamilyInstance hanger, Element subComponent)
        {
            if (subComponent is not FamilyInstance familyInstance) return null;
            if (familyInstance.Symbol.FamilyName != "BRATERIO Seismic Support" && familyInstance.Symbol.FamilyName != "Gripple Seismic Kit")
                return null;
            if (familyInstance.Location is not LocationPoint domaLocation) return null;

            var rodElev = familyInstance.LookupParameter(ParameterName.Attachment1Elevation).AsDouble();
            var cutLength = familyInstance.LookupParameter("Attachment Length").AsDouble() + new Length("4''")[LengthUnits.DecimalFeet];
            var fromVertRot = familyInstance.LookupParameter(ParameterName.VerticalSupportAngle).AsDouble();

            var botAtt1 = domaLocation.Point + XYZ.BasisZ * rodElev;

            var vertRot = new Angle("90 deg") - new Angle(fromVertRot, AngleUnits.Radians);
            var rotation = new Angle(domaLocation.Rotation, AngleUnits.Radians);

            var transform1 = Transform.CreateRotationAtPoint(XYZ.BasisX, vertRot[AngleUnits.Radians], botAtt1);
            var transform2 = Transform.CreateRotationAtPoint(XYZ.BasisZ, rotation[AngleUnits.Radians], botAtt1);

            if (Line.CreateBound(botAtt1, botAtt1 + XYZ.BasisY * cutLength).CreateTransformed(transform1).CreateTransformed(transform2) is not Line seismicLine)
                return null;

            // The line is shifted sideways in plan by one sixth of a foot for BRATERIO braces and
            // one sixteenth for Gripple kits, along the brace's own plan direction.
            var costMult = familyInstance.Symbol.FamilyName == "BRATERIO Seismic Support" ? 1 / 6.0 : 1 / 16.0;
            var seisPartOffset = costMult * seismicLine.Direction.DirectionInPlane(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));

            var displacedLine = Line.CreateBound(seismicLine.GetEndPoint(0) + seisPartOffset, seismicLine.GetEndPoint(1) + seisPartOffset);

            // InsertionPoint is the undisplaced attachment point, which GetSeismics tests against
            // the support lines.
            return new BrateRioSeismic
            {
                Hanger = hanger,
                FamilyInstance = familyInstance,
                LocationLine = displacedLine,
                InsertionPoint = botAtt1,
                ElevationOfLevelBelow = (familyInstance.Location as LocationPoint)?.Point.Z
            };
        }
    }
}
