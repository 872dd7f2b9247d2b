/*
 * Wraps one Revit hanger family instance as an attachment that records the MEP elements it carries
 * on each tier, its tier lines, rod positions, the elements above it that cut it off, and its
 * seismic supports. The first constructor derives all of this from the model. It registers the
 * hanger in the shared SystemGraphCollection, keeps connectables whose location curves pass
 * through a thin prism around the hanger, and groups them by the hanger's attachment elevations.
 * It then builds tier lines according to the family name, ray-traces cutoff elements and sorts
 * seismic supports by orientation. The second constructor rebuilds the same state from values
 * computed earlier, and the later methods write Revit parameters and move elements, so they need
 * an open transaction.
 */
#region Namespaces
using Autodesk.Revit.DB;
using ObroLix;
using ObroLix.Hangers;
using ObroLix.Hangers.DataModel;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace MelleVik.MepSystems
{
    /// <summary>
    /// State is filled by either constructor and then changed through the Add, Remove, Move and
    /// Change methods; the static helpers classify elements by family name and need no instance.
    /// </summary>
    public class HangerAttachment : IAttachment
    {
        public enum ConnectablesTierLocation
        {
            Above,
            Below,
            Both
        }

        /// <summary>
        /// For each element, gets its outer points twice (Height option, flag true then false),
        /// sorts each set by descending Z, and takes the first (maximum) and last (minimum) Z of
        /// each set. For example, points at Z 10.2, 10.0 and 9.5 in the first set give Item2 = 10.2
        /// and Item4 = 9.5. If either point list is empty, the nullable Z is null and .Value throws
        /// InvalidOperationException; CalculateConnectables catches this and logs it.
        /// </summary>
        internal static List<(Element, double, double, double, double)> GetSupportedElementsWithElevations(XYZ _origin,
            List<Element> _supportedElements)
        {
            var _result = new List<(Element, double, double, double, double)>();

            foreach (Element _mepElement in _supportedElements)
            {
                List<XYZ> _highestPoints = HangerHelpers.GetOuterPoints(new List<Element> { _mepElement }, _origin,
                    OuterPointsCalcOption.Height, true);

                // Sorting descending makes FirstOrDefault the top point and LastOrDefault the
                // bottom point of each set.
                IOrderedEnumerable<XYZ> _sortedHighestPoints =
                    _highestPoints.OrderByDescending(p => p.Z);

                List<XYZ> _lowestPoints = HangerHelpers.GetOuterPoints(new List<Element> { _mepElement }, _origin,
                    OuterPointsCalcOption.Height, false);

                IOrderedEnumerable<XYZ> _sortedLowestPoints =
                    _lowestPoints.OrderByDescending(p => p.Z);

                double? _highestVertexTopAsBuilt = _sortedHighestPoints.FirstOrDefault()?.Z;
                double? _lowestVertexTopAsBuilt = _sortedLowestPoints.FirstOrDefault()?.Z;


                double? _highestVertexBottomAsBuilt = _sortedHighestPoints.LastOrDefault()?.Z;
                double? _lowestVertexBottomAsBuilt = _sortedLowestPoints.LastOrDefault()?.Z;

                // Tuple order matters to IsElementAtElevation: Item2 and Item3 are the top Z of
                // the first and second point sets, and Item4 and Item5 are their bottom Z.
                _result.Add((_mepElement, _highestVertexTopAsBuilt.Value, _lowestVertexTopAsBuilt.Value,
                    _highestVertexBottomAsBuilt.Value, _lowestVertexBottomAsBuilt.Value));
            }

            return _result;
        }


        /// <summary>
        /// Keeps only elements with a LocationCurve that has at least one segment inside the hanger
        /// prism; point-based or unlocated elements are never returned. A hanger with no usable
        /// width parameter gives a null solid and therefore an empty list.
        /// </summary>
        internal static List<Element> GetSupportedElements(FamilyInstance hanger, IEnumerable<Element> mepElements,
            double verticalTolerance = 0.0)
        {
            var _supportedElements = new List<Element>();
            // Horizontal tolerance is zero, so the prism width equals the width parameter exactly.
            var _solid = GetHangerSolid(hanger, 0, verticalTolerance);

            if (_solid == null)
            {
                return _supportedElements;
            }

            _supportedElements = mepElements.Where(p =>
            {
                if (p.Location is LocationCurve _locationCurve)
                {
                    // CurveSegmentsInside returns the parts of the curve lying inside the solid; a
                    // count above zero means the curve passes through the prism.
                    return _solid.IntersectWithCurve(_locationCurve.Curve,
                               new SolidCurveIntersectionOptions { ResultType = SolidCurveIntersectionMode.CurveSegmentsInside })
                           .SegmentCount > 0;
                }
                return false;
            }).ToList();


            return _supportedElements;
        }


        /// <summary>
        /// Calculates a thin solid spanning the height of the hanger, used to find the elements it supports.
        /// </summary>
        /// <param name="hanger"></param>
        /// <param name="horizontalTolerance"></param>
        /// <param name="verticalTolerance"></param>
        internal static Solid GetHangerSolid(FamilyInstance hanger, double horizontalTolerance = 0.0,
            double verticalTolerance = 0.0)
        {
            // Precondition: the hanger must be point-located and have a model bounding box,
            // because the point and the bounding-box Z values are dereferenced a few lines below.
            var _hangerLocation = (hanger.Location as LocationPoint)?.Point;
            // A null view gives the model bounding box; its Min.Z becomes the prism's base and
            // Max.Z − Min.Z its height.
            var _hangerBoundingBox = hanger.get_BoundingBox(null);
            var _hangerElev = _hangerBoundingBox?.Min.Z;
            var _hangerMaxElev = _hangerBoundingBox?.Max.Z;
            // The prism starts at the hanger's plan position but at the bottom of its bounding box
            // rather than at the location point's Z.
            var _startingPoint = new XYZ(_hangerLocation.X, _hangerLocation.Y, _hangerElev.Value);

            //define the normal to the plane
            var hangerNormal = ((hanger.FacingOrientation.CrossProduct(hanger.HandOrientation))).Negate();

            //Get width from the instance, then from the type.
            var _widthParam = hanger.get_Parameter(new Guid("1fd3fc89-70ec-472e-928d-d89f02df408d"))?.AsDouble();
            // Lookup order: the instance parameter first, then the same GUID on the type when it
            // is missing or zero, then a second GUID on the type.
            if (_widthParam == null || _widthParam.Value == 0)
            {
                _widthParam = hanger.Symbol.get_Parameter(new Guid("1fd3fc89-70ec-472e-928d-d89f02df408d"))?.AsDouble();
            }

            // The second type GUID is tried only when the first type value is still missing or
            // zero.
            if (_widthParam == null || _widthParam.Value == 0)
            {
                _widthParam = hanger.Symbol.get_Parameter(new Guid("e7a44e80-163c-470d-bf5f-c9a45a2663ee"))?.AsDouble();
            }

            // Only a missing parameter returns null here; a zero from the last lookup passes
            // through and gives a prism whose width is just twice the horizontal tolerance.
            if (_widthParam == null)
            {
                return null;
            }
            // The height is taken from the bounding box, not from a parameter.
            double _length = _hangerMaxElev.Value - _hangerElev.Value;

            // After the two directions, the arguments are 1/48 ft (a quarter inch in Revit's
            // internal feet), the width widened by the tolerance on both sides, and the height
            // plus 0.5 ft. For example, width 1.0, tolerance 0.1 and height 3.0 give 1.2 and 3.5.
            return ObroLix.HELPERS.GeometryUtils_4_4_2_2.CreateRectangularPrism(_startingPoint, hangerNormal, hanger.FacingOrientation,
                1.0 / 48.0,
                _widthParam.Value + (2 * horizontalTolerance), _length + 0.5);
        }

        /// <summary>
        /// Returns an empty list for a null hanger, an empty or null candidate list, or an element
        /// that is not a hanger. Otherwise it asks BrateRioHangerSet for the hanger's seismics and
        /// returns their family instances. Any exception is logged and the method returns null.
        /// </summary>
        internal static List<FamilyInstance> CalculateSeismicSupports(FamilyInstance hanger,
            List<FamilyInstance> allSeismicElements, bool includeSubComponents = false)
        {
            // An empty candidate list short-circuits. In the first constructor, a hanger built
            // before any seismic attachment is registered in AttachmentDict therefore gets no
            // seismic supports, so construction order matters.
            if (hanger == null
                || allSeismicElements == null
                || allSeismicElements.Count == 0 || !IsAHanger(hanger))
            {
                return new List<FamilyInstance>();
            }

            try
            {
                var _brateRioHangerSet = new BrateRioHangerSet(hanger, null);

                return _brateRioHangerSet.Seismics.Select(x => x.FamilyInstance).ToList();
            }
            catch (Exception _exception)
            {
                // The exception is logged and not rethrown, so execution falls through to the null
                // return.
                Log.Instance.Error(_exception);
            }

            return null;
        }

        /// <summary>
        /// Keys are 1-based tier numbers. The first constructor numbers non-empty attachment levels
        /// consecutively; the second copies the keys it is given.
        /// </summary>
        public Dictionary<int, List<IConnectable>> ConnectablesByTierDict { get; set; }
            = new Dictionary<int, List<IConnectable>>();

        /// <summary>
        ///     One element for single hangers. Two elements for asymmetric/double hangers.
        /// </summary>
        public List<Element> CutoffElevationElements { get; set; } = new List<Element>();


        /// <summary>
        ///     The seismic supports that are supposed to be attached to this hanger.
        /// </summary>
        public List<SeismicSupport> LongitudinalSeismicSupports { get; set; } = new List<SeismicSupport>();


        /// <summary>
        ///     A list of lines that represents each tier on this hanger
        /// </summary>
        public List<Line> TierList { get; private set; } = new List<Line>();

        /// <summary>
        ///     The seismic supports that are supposed to be attached to this hanger.
        /// </summary>
        public List<SeismicSupport> SplayedSeismicSupports { get; set; } = new List<SeismicSupport>();

        /// <summary>
        ///     The seismic supports that are supposed to be attached to this hanger.
        /// </summary>
        public List<SeismicSupport> TransverseSeismicSupports { get; set; } = new List<SeismicSupport>();

        /// <summary>
        ///     The point where the attachment is located
        /// </summary>
        public SydeNor.MepSystems.Geometry.Point AttachmentPoint { get; private set; }

        /// <summary>
        /// Derives the attachment from the model in this order: location and direction, lock state,
        /// registration and connectables per tier, tier lines by family name, cutoff elements, then
        /// seismic supports. The later steps read Direction and the intersection point set at the
        /// start.
        /// </summary>
        public HangerAttachment(Element element, 
            SystemGraphCollection systemGraphCollection,
            double hangerVerticleProximity,
            RayTracer rayTracer)
        {
            // These defaults remain when the element is not a point-located FamilyInstance, which
            // leaves the origin at (0,0,0) and Direction at zero.
            var _intersectionPoint = new XYZ(0, 0, 0);
            Direction = XYZ.Zero;


            if (element.Location is LocationPoint && element is FamilyInstance)
            {
                _intersectionPoint = (element.Location as LocationPoint).Point;

                var _orientationTransform =
                    (element as FamilyInstance).GetTransform();
                // The instance transform's BasisY becomes Direction; the tier lines below are laid
                // out perpendicular to it through PerpVector.
                Direction = _orientationTransform.BasisY;
            }

            AttachmentPoint = new SydeNor.MepSystems.Geometry.Point(_intersectionPoint.X, _intersectionPoint.Y, _intersectionPoint.Z);

            DictCollection = systemGraphCollection;
            
            Element = element;
            IsHanger = true;
            IsLocked = false;
            
            // Locked is true only when the parameter exists and its integer value is exactly 1.
            var _lockedParameter =
                ParameterHelper.LookupParameterAssert(element, ParameterName.Locked);
            if (_lockedParameter != null)
            {
                var _lockedParameterValue = _lockedParameter.AsInteger();
                IsLocked = _lockedParameterValue.Equals(1) ? true : false;

            }

            // Starts as a single hanger; the double-rod and multi-tier family cases below clear
            // this flag.
            IsSingleHanger = true;

            UniqueId = element.UniqueId;

            var _hanger = element as FamilyInstance;

            ConnectablesByTierDict = new Dictionary<int, List<IConnectable>>();
            if (DictCollection != null)
            {
                // Registers once per UniqueId; if an entry already exists for this element, that
                // earlier object stays in the dictionary.
                if (!DictCollection.AttachmentDict.ContainsKey(UniqueId))
                {
                    DictCollection.AttachmentDict.Add(UniqueId, this);
                }

                //Retrieve the list of Connectables
                var _connectables = (DictCollection?.AllConnectableLists.SelectMany(p => p))
                    .ToList();


                // The result maps each absolute attachment elevation to its elements, with
                // attachments 1 to 5 added in order and empty ones omitted.
                var _itemsByHeight = CalculateConnectables(_hanger,
                    _connectables.Select(p => p.Element as Element).ToList(),
                    hangerVerticleProximity);
                // Because empty attachments are omitted, tier numbers are consecutive: elements
                // only at attachments 1 and 3 produce keys 1 and 2.
                int _index = 1;

                //Create a list of Connectables by Tier.
                foreach (var _itemByHeight in _itemsByHeight)
                {
                    // Maps the Revit elements back to their IConnectable wrappers through their
                    // ElementIds.
                    var _tierConnectableIds = new HashSet<ElementId>(_itemByHeight.Value.Select(p => p.Id));
                    var _connectablesByTier = _connectables.Where(p => _tierConnectableIds.Contains(p.Element.Id))
                        .OfType<IConnectable>().ToList();
                    ConnectablesByTierDict.Add(_index, _connectablesByTier);

                    // Links both ways: the connectable also records this attachment, and the
                    // Contains check prevents adding it twice.
                    foreach (IConnectable _connectable in _connectablesByTier)
                    {
                        if (!_connectable.Attachments.Contains(this))
                        {
                            _connectable.AddAttachment(this);
                        }
                    }
                    _index++;
                }
            }

            TierList = new List<Line>();

            var _levelElevation = 0.0;

            if (_hanger != null && _hanger.Symbol != null && _hanger.Symbol.Family != null)
            {
                // The family name selects the tier layout. Names matching no case add no tier
                // line, which makes TierList.First() below throw InvalidOperationException.
                switch (_hanger.Symbol.Family.Name)
                {
                    case "BRATERIO DVS":
                    case "BRATERIO DST":
                    case "BRATERIO SST":
                        // Double-rod layout: one tier whose line spans CalculatedSupportSpan,
                        // centered on the attachment point, with a rod at each end.
                        IsSingleHanger = false;
                        IsDoubleRodSingleHanger = true;
                        _levelElevation = ParameterHelper.LookupParameter(element, ParameterName.CalculatedSupportSpan).AsDouble();
                        var _baseAttachmentElevationParam =
                            ParameterHelper.LookupParameterAssert(element, ParameterName.Attachment1Elevation);
                        // The attachment point is the location point raised by
                        // Attachment1Elevation.
                        var _attachmentPoint = new XYZ(_intersectionPoint.X, _intersectionPoint.Y,
                            _intersectionPoint.Z + _baseAttachmentElevationParam.AsDouble());
                        // Each rod sits half the span from the attachment point along
                        // Direction.PerpVector(Z). With span 2.0, attachment (0,0,1.5) and a
                        // perpendicular vector of (1,0,0), the rods are at (−1,0,1.5) and
                        // (1,0,1.5).
                        var _plumbPoint1 = _attachmentPoint - Direction.PerpVector(XYZ.BasisZ) * _levelElevation / 2.0;
                        var _plumbPoint2 = _attachmentPoint + Direction.PerpVector(XYZ.BasisZ) * _levelElevation / 2.0;


                        // Rod positions keep only X and Y.
                        RodLocation1UV = new UV(_plumbPoint1.X, _plumbPoint1.Y);
                        RodLocation2UV = new UV(_plumbPoint2.X, _plumbPoint2.Y);
                        //Bounded is required for visibility
                        TierList.Add(GeometryHelper.CreateLineBounded(_plumbPoint1, _plumbPoint2, false));
                        break;

                    case "BRATERIO SVS":
                    case "Gripple Seismic Kit":
                    case "BRATERIO Seismic Support":
                        var _baseAttachmentElevationParam2 =
                            ParameterHelper.LookupParameterAssert(element, ParameterName.Attachment1Elevation);
                        var _attachmentPoint2 = new XYZ(_intersectionPoint.X, _intersectionPoint.Y,
                            _intersectionPoint.Z + _baseAttachmentElevationParam2.AsDouble());
                        var _plumbPoint1_2 = _attachmentPoint2 - Direction.PerpVector(XYZ.BasisZ) * (1.0 / 12.0);
                        var _plumbPoint2_2 = _attachmentPoint2 + Direction.PerpVector(XYZ.BasisZ) * (1.0 / 12.0);

                        RodLocation1UV = new UV(_attachmentPoint2.X, _attachmentPoint2.Y);
                        //Bounded is required for visibility
                        TierList.Add(GeometryHelper.CreateLineBounded(_plumbPoint1_2, _plumbPoint2_2, false));
                        break;

                    case "BRATERIO RT-01":
                    case "BRATERIO RT-02":
                    case "BRATERIO RT-03":
                    case "BRATERIO RT-04":
                    case "BRATERIO RT-05":
                        IsSingleHanger = false;
                        // Multi-tier layout: every tier line spans SupportSpan and sits at its own
                        // attachment elevation.
                        _levelElevation = ParameterHelper.LookupParameterAssert(element, ParameterName.SupportSpan).AsDouble();

                        // Tiers are read from attachment 1 upward, and the first missing elevation
                        // parameter stops the loop. Tiers are therefore contiguous from 1, and
                        // TierList index i − 1 holds attachment i.
                        for (int _attachment = 1; _attachment <= 5; _attachment++)
                        {
                            var _attachmentElevationParam = ParameterHelper.LookupParameter(element,
                                ParameterName.GetAttachmentElevationParameterName(_attachment));

                            if (_attachmentElevationParam == null)
                            {
                                break;
                            }

                            var _attachmentPoint2X = new XYZ(_intersectionPoint.X, _intersectionPoint.Y,
                                _intersectionPoint.Z + _attachmentElevationParam.AsDouble());
                            var _plumbPoint1_2x = _attachmentPoint2X - Direction.PerpVector(XYZ.BasisZ) * _levelElevation / 2.0;
                            var _plumbPoint2_2X = _attachmentPoint2X + Direction.PerpVector(XYZ.BasisZ) * _levelElevation / 2.0;
                            // Rod positions come from the first tier only; the lines of later
                            // tiers lie in the same plan.
                            if (RodLocation1UV == null)
                            {
                                RodLocation1UV = new UV(_plumbPoint1_2x.X, _plumbPoint1_2x.Y);
                                RodLocation2UV = new UV(_plumbPoint2_2X.X, _plumbPoint2_2X.Y);
                            }

                            //Bounded is required for visibility
                            TierList.Add(GeometryHelper.CreateLineBounded(_plumbPoint1_2x, _plumbPoint2_2X, false));
                        }
                        break;
                }


                // Two of the double-rod family names are also flagged as rectangular strap
                // hangers.
                if (new[] { "BRATERIO DST", "BRATERIO SST" }.Contains(_hanger.Symbol.Family.Name))
                {
                    IsRectangularStrapHanger = true;
                }
            }

            // Requires at least one tier line. The location keeps the hanger's X and Y but takes
            // its Z from the first tier line's origin, which is attachment 1's elevation.
            Location = new XYZ(_intersectionPoint.X, _intersectionPoint.Y, TierList.First().Origin.Z);

            // Without a ray tracer, no cutoff elements are searched for and the list stays empty.
            CutoffElevationElements = rayTracer != null ? 
                CalculateCutoffElevationElements(_hanger, rayTracer) 
                : new List<Element>();

            // Calcualte seismic supports and break them down by orientation

            var _allSeismics = DictCollection.AttachmentDict.Values
                .OfType<HangerAttachment>()
                .Where(p => p.IsASeismic())
                .Select(p => p.Element)
                .OfType<FamilyInstance>().ToList();

            var _seismicSupports = CalculateSeismicSupports(_hanger, _allSeismics);

            var _hangerFacingOrientation = _hanger.FacingOrientation;
            var _hangerHandOrientation = _hanger.HandOrientation;

            LongitudinalSeismicSupports = new List<SeismicSupport>();
            TransverseSeismicSupports = new List<SeismicSupport>();
            SplayedSeismicSupports = new List<SeismicSupport>();

            // Each seismic support is compared with the hanger's orientation using a 1° tolerance
            // converted to radians. Parallel to the hanger's facing means longitudinal; parallel
            // to its hand means transverse; anything else is splayed.
            foreach (FamilyInstance _seismicSupport in _seismicSupports)
            {
                XYZ _seismicFacingOrientation = _seismicSupport.FacingOrientation;
                SeismicSupport _seismic = new SeismicSupport(_seismicSupport, this);

                if (_hangerFacingOrientation.IsParallelTo(_seismicFacingOrientation, BradeLia.Maths.ScalarMath.ToRadians(1.0)))
                {
                    LongitudinalSeismicSupports.Add(_seismic);
                }
                else if (_hangerHandOrientation.IsParallelTo(_seismicFacingOrientation,
                             BradeLia.Maths.ScalarMath.ToRadians(1.0)))
                {
                    TransverseSeismicSupports.Add(_seismic);
                }
                else
                {
                    SplayedSeismicSupports.Add(_seismic);
                }
            }
        }

        /// <summary>
        /// Rebuilds an attachment from stored values instead of querying the model for
        /// connectables, tiers or cutoffs. Unlike the first constructor, it does not add itself to
        /// AttachmentDict, and it does not call AddAttachment on the connectables.
        /// </summary>
        public HangerAttachment(Element element, XYZ attachmentPoint, List<Line> tierList,
            SystemGraphCollection systemGraphCollection, List<Element> cutoffElevationElements,
            Dictionary<int, List<IConnectable>> connectablesDict,
            Dictionary<int, List<PointLoad>> pointLoadsByTierDict, bool isSingleHanger, IProjectSettings projectSettings)
        {
            AttachmentPoint = new SydeNor.MepSystems.Geometry.Point(attachmentPoint.X, attachmentPoint.Y, attachmentPoint.Z);
            DictCollection = systemGraphCollection;
            Element = element;
            IsHanger = true;
            IsLocked = false;
            var _lockedParameter =
                ParameterHelper.LookupParameterAssert(element, ParameterName.Locked);
            if (_lockedParameter != null)
            {
                var _lockedParameterValue = _lockedParameter.AsInteger();
                IsLocked = _lockedParameterValue.Equals(1) ? true : false;
            }

            IsSingleHanger = isSingleHanger;
            // tierList must be non-empty, because the Z of its first line becomes the location's
            // Z.
            Location = new XYZ(attachmentPoint.X, attachmentPoint.Y, tierList.First().Origin.Z);
            TierList = tierList;
            UniqueId = element.UniqueId;

            // For a single hanger the one rod is at the attachment point, and RodLocation2UV stays
            // unset.
            if (isSingleHanger)
            {
                RodLocation1UV = new UV(attachmentPoint.X, attachmentPoint.Y);
            }
            else
            {
                // For other hangers the rods are the two ends of the first tier line. For example,
                // origin (0,0), unit direction (1,0,0) and length 2 give rods at (0,0) and (2,0).
                var _line = tierList.First();
                RodLocation1UV = new UV(_line.Origin.X, _line.Origin.Y);
                XYZ _translation = _line.Direction.Normalize() * _line.Length;
                RodLocation2UV = RodLocation1UV + new UV(_translation.X, _translation.Y);
            }

            ConnectablesByTierDict = new Dictionary<int, List<IConnectable>>();
            // Tier keys are copied as given, and AddConnectable creates each tier's list on first
            // use.
            foreach (KeyValuePair<int, List<IConnectable>> _element in connectablesDict)
            {
                foreach (IConnectable _connectable in _element.Value)
                {
                    AddConnectable(_connectable, _element.Key);
                }
            }

            CutoffElevationElements = cutoffElevationElements;

            // Direction is computed after the rod positions here, and the rod positions do not use
            // it.
            Direction = XYZ.Zero;
            var _hanger = element as FamilyInstance;
            if (_hanger != null && element.Location is LocationPoint)
            {
                var _orientationTransform = _hanger.GetTransform();
                Direction = _orientationTransform.BasisY;
            }

            // Calcualte seismic supports and break them down by orientation

            var _allSeismicSupports = DictCollection.AttachmentDict.Values
                .OfType<HangerAttachment>()
                .Where(p => p.IsASeismic())
                .Select(p => p.Element)
                .OfType<FamilyInstance>().ToList();

            // The orientation tests below dereference _hanger, so the element must be a
            // FamilyInstance.
            var _seismicSupports = CalculateSeismicSupports(_hanger, _allSeismicSupports);

            var _hangerFacingOrientation = _hanger.FacingOrientation;
            var _hangerHandOrientation = _hanger.HandOrientation;

            LongitudinalSeismicSupports = new List<SeismicSupport>();
            TransverseSeismicSupports = new List<SeismicSupport>();
            SplayedSeismicSupports = new List<SeismicSupport>();

            foreach (FamilyInstance _seismicSupport in _seismicSupports)
            {
                XYZ _seismicFacingOrientation = _seismicSupport.FacingOrientation;
                SeismicSupport _seismic = new SeismicSupport(_seismicSupport, this);

                if (_hangerFacingOrientation.IsParallelTo(_seismicFacingOrientation, BradeLia.Maths.ScalarMath.ToRadians(1.0)))
                {
                    LongitudinalSeismicSupports.Add(_seismic);
                }
                else if (_hangerHandOrientation.IsParallelTo(_seismicFacingOrientation,
                             BradeLia.Maths.ScalarMath.ToRadians(1.0)))
                {
                    TransverseSeismicSupports.Add(_seismic);
                }
                else
                {
                    SplayedSeismicSupports.Add(_seismic);
                }
            }
        }

        /// <summary>
        /// Returns absolute attachment elevation → supported elements for up to five attachments.
        /// Each element is assigned to the lowest-numbered attachment it matches and is not
        /// repeated in later attachments. Any exception is logged, and the dictionary is returned
        /// as it stands then.
        /// </summary>
        private static Dictionary<double, List<Element>> CalculateConnectables(FamilyInstance hanger,
            List<Element> mepElements, double verticalTolerance = 0.0)
        {
            var _itemsByHeight = new Dictionary<double, List<Element>>();
            try
            {
                var _hangerPoint = (hanger.Location as LocationPoint)?.Point;
                var _intersectedItemIds = GetSupportedElements(hanger, mepElements, verticalTolerance);

                double? _attachment1Elevation = null;
                double? _attachment2Elevation = null;
                double? _attachment3Elevation = null;
                double? _attachment4Elevation = null;
                double? _attachment5Elevation = null;

                // Parameters are matched by their display name, and any attachment parameter not
                // found on the instance stays null.
                foreach (Parameter _parameter in hanger.Parameters)
                {
                    switch (_parameter.Definition.Name)
                    {
                        case ("Attachment 1 Elevation"):
                            _attachment1Elevation = _parameter.AsDouble();
                            break;
                        case ("Attachment 2 Elevation"):
                            _attachment2Elevation = _parameter.AsDouble();
                            break;
                        case ("Attachment 3 Elevation"):
                            _attachment3Elevation = _parameter.AsDouble();
                            break;
                        case ("Attachment 4 Elevation"):
                            _attachment4Elevation = _parameter.AsDouble();
                            break;
                        case ("Attachment 5 Elevation"):
                            _attachment5Elevation = _parameter.AsDouble();
                            break;
                    }
                }

                // ProjectElevation turns the level-relative parameters into absolute Z values. If
                // the host is not a Level, this value is null, every sum below becomes null, and
                // the result is empty.
                var _hostLevelElevation = (hanger.Host as Level)?.ProjectElevation;

                // Adding two nullables gives null if either is null, so a missing attachment also
                // yields a null sum.
                _attachment1Elevation = _attachment1Elevation + _hostLevelElevation;
                _attachment2Elevation = _attachment2Elevation + _hostLevelElevation;
                _attachment3Elevation = _attachment3Elevation + _hostLevelElevation;
                _attachment4Elevation = _attachment4Elevation + _hostLevelElevation;
                _attachment5Elevation = _attachment5Elevation + _hostLevelElevation;

                // Any exception thrown here, for example from an element whose outer points are
                // empty, happens before the final Adds and leaves the result empty.
                var _intersectedElements =
                    GetSupportedElementsWithElevations(_hangerPoint, _intersectedItemIds);

                // Holds the ids already assigned to an earlier attachment, so each element is
                // counted at most once.
                var _gathered = new HashSet<ElementId>();

                // Example: attachment 1 at 10.0 on a level at 0.0 with tolerance 0.05 takes an
                // element whose bottom Z is 9.97. A null elevation gives an empty list under key
                // 0.
                var _elementsAtAttachment1Elevation = !_attachment1Elevation.HasValue
                    ? new KeyValuePair<double, List<Element>>(0, new List<Element>())
                    : //Guard for null Attachment 1 Elevation value.
                    new KeyValuePair<double, List<Element>>(_attachment1Elevation.Value,
                        _intersectedElements
                            .Where(p => IsElementAtElevation(p, _attachment1Elevation.Value, verticalTolerance) && !_gathered.Contains(p.Item1.Id))
                            .Select(p => p.Item1).ToList());
                // Records the ids claimed by attachment 1 so the filters for attachments 2 to 5
                // skip them.
                foreach (var _element in _elementsAtAttachment1Elevation.Value.Select(p => p.Id))
                {
                    if (!_gathered.Contains(_element))
                    {
                        _gathered.Add(_element);
                    }
                }

                // Attachments 2 to 5 repeat the same pattern, and each excludes everything
                // gathered before it.
                var _elementsAtAttachment2Elevation = !_attachment2Elevation.HasValue
                    ? new KeyValuePair<double, List<Element>>(0, new List<Element>())
                    : //Guard for null Attachment 2 Elevation value.
                    new KeyValuePair<double, List<Element>>(_attachment2Elevation.Value,
                        _intersectedElements
                            .Where(p => IsElementAtElevation(p, _attachment2Elevation.Value, verticalTolerance) && !_gathered.Contains(p.Item1.Id))
                            .Select(p => p.Item1).ToList());
                foreach (var _element in _elementsAtAttachment2Elevation.Value.Select(p => p.Id))
                {
                    if (!_gathered.Contains(_element))
                    {
                        _gathered.Add(_element);
                    }
                }

                var _elementsAtAttachment3Elevation = !_attachment3Elevation.HasValue
                    ? new KeyValuePair<double, List<Element>>(0, new List<Element>())
                    : //Guard for null Attachment 3 Elevation value.
                    new KeyValuePair<double, List<Element>>(_attachment3Elevation.Value,
                        _intersectedElements
                            .Where(p => IsElementAtElevation(p, _attachment3Elevation.Value, verticalTolerance) && !_gathered.Contains(p.Item1.Id))
                            .Select(p => p.Item1).ToList());
                foreach (var _element in _elementsAtAttachment3Elevation.Value.Select(p => p.Id))
                {
                    if (!_gathered.Contains(_element))
                    {
                        _gathered.Add(_element);
                    }
                }

                var _elementsAtAttachment4Elevation = !_attachment4Elevation.HasValue
                    ? new KeyValuePair<double, List<Element>>(0, new List<Element>())
                    : //Guard for null Attachment 4 Elevation value.
                    new KeyValuePair<double, List<Element>>(_attachment4Elevation.Value,
                        _intersectedElements
                            .Where(p => IsElementAtElevation(p, _attachment4Elevation.Value, verticalTolerance) && !_gathered.Contains(p.Item1.Id))
                            .Select(p => p.Item1).ToList());
                foreach (var _element in _elementsAtAttachment4Elevation.Value.Select(p => p.Id))
                {
                    if (!_gathered.Contains(_element))
                    {
                        _gathered.Add(_element);
                    }
                }

                var _elementsAtAttachment5Elevation = !_attachment5Elevation.HasValue
                    ? new KeyValuePair<double, List<Element>>(0, new List<Element>())
                    : //Guard for null Attachment 5 Elevation value.
                    new KeyValuePair<double, List<Element>>(_attachment5Elevation.Value,
                        _intersectedElements
                            .Where(p => IsElementAtElevation(p, _attachment5Elevation.Value, verticalTolerance) && !_gathered.Contains(p.Item1.Id))
                            .Select(p => p.Item1).ToList());
                foreach (var _element in _elementsAtAttachment5Elevation.Value.Select(p => p.Id))
                {
                    if (!_gathered.Contains(_element))
                    {
                        _gathered.Add(_element);
                    }
                }

                // Empty attachments are left out. Two attachments at the same elevation cannot
                // collide as keys, because the first claims every element at that height and the
                // second's empty list is skipped.
                if (_elementsAtAttachment1Elevation.Value.Count > 0)
                {
                    _itemsByHeight.Add(_elementsAtAttachment1Elevation.Key, _elementsAtAttachment1Elevation.Value);
                }

                if (_elementsAtAttachment2Elevation.Value.Count > 0)
                {
                    _itemsByHeight.Add(_elementsAtAttachment2Elevation.Key, _elementsAtAttachment2Elevation.Value);
                }

                if (_elementsAtAttachment3Elevation.Value.Count > 0)
                {
                    _itemsByHeight.Add(_elementsAtAttachment3Elevation.Key, _elementsAtAttachment3Elevation.Value);
                }

                if (_elementsAtAttachment4Elevation.Value.Count > 0)
                {
                    _itemsByHeight.Add(_elementsAtAttachment4Elevation.Key, _elementsAtAttachment4Elevation.Value);
                }

                if (_elementsAtAttachment5Elevation.Value.Count > 0)
                {
                    _itemsByHeight.Add(_elementsAtAttachment5Elevation.Key, _elementsAtAttachment5Elevation.Value);
                }
            }
            catch (Exception _exception)
            {
                Log.Instance.Error(_exception);
            }

            return _itemsByHeight;
        }

        /// <summary>
        /// Finds the elements directly above the hanger with the ray tracer and returns up to two,
        /// in ray order. A ray that finds nothing is skipped, so a miss on the first ray moves the
        /// second ray's element to index 0.
        /// </summary>
        public List<Element> CalculateCutoffElevationElements(FamilyInstance hanger, RayTracer rayTracer)
        {
            var _cutoffElements = new List<Element>();

            var _hangerPoint = (hanger.Location as LocationPoint)?.Point;
            // Passed to the ray tracer as the search depth (1/12 ft) and the maximum return
            // distance (15 ft).
            double _maxSearchDepth = 1.0 / 12.0;
            double _maxReturnDistance = 15.0;

            //Retrieve hanger height param to fetch a height for the ray tracer to use
            var _heightParam = hanger.get_Parameter(new Guid("1fd3fc89-70ec-472e-928d-d89f02df408d"))?.AsDouble();
            // The instance value is tried first, then the type value when it is missing or zero;
            // the type value may itself be zero.
            if (_heightParam == null || _heightParam.Value == 0)
            {
                _heightParam = hanger.Symbol.get_Parameter(new Guid("1fd3fc89-70ec-472e-928d-d89f02df408d"))?.AsDouble();
            }

            //If the height parameter was not found, just use the hanger location
            if (_heightParam != null)
            {
                // Both ray origins are offset from the location point by half the parameter value,
                // along the vectors PerpVector returns for +Z and −Z. A value of zero puts both
                // origins at the location point.
                var _up = _hangerPoint - hanger.FacingOrientation.PerpVector(XYZ.BasisZ) * (_heightParam.Value / 2.0);
                var _down = _hangerPoint -
                            hanger.FacingOrientation.PerpVector(-XYZ.BasisZ) * (_heightParam.Value / 2.0);

                var _hangerZOnePoint = rayTracer.FindNearestPointOnElementAbovePoint(_up,
                    _maxSearchDepth, _maxReturnDistance);

                var _hangerZTwoPoint = rayTracer.FindNearestPointOnElementAbovePoint(_down,
                    _maxSearchDepth, _maxReturnDistance);

                // Index order matters: UpdateReferenceElevations applies element 0 to
                // Anchor1Elevation and element 1 to Anchor2Elevation.
                if (_hangerZOnePoint?.NearestElement != null)
                {
                    _cutoffElements.Add(_hangerZOnePoint.NearestElement);
                }

                if (_hangerZTwoPoint?.NearestElement != null)
                {
                    _cutoffElements.Add(_hangerZTwoPoint.NearestElement);
                }
            }
            else
            {
                // Without the parameter, a single ray from the location point gives at most one
                // cutoff element.
                var _rayTraceResult =
                    rayTracer.FindNearestPointOnElementAbovePoint(_hangerPoint, _maxSearchDepth, _maxReturnDistance);

                if (_rayTraceResult?.NearestElement != null)
                {
                    _cutoffElements.Add(_rayTraceResult.NearestElement);
                }
            }

            return _cutoffElements;
        }

        /// <summary>
        /// Creates the tier's list on first use. There is no duplicate check, and the connectable
        /// is not told about this attachment.
        /// </summary>
        public void AddConnectable(IConnectable connectable, int tierId)
        {
            if (!ConnectablesByTierDict.ContainsKey(tierId))
            {
                ConnectablesByTierDict.Add(tierId, new List<IConnectable>());
            }

            ConnectablesByTierDict[tierId].Add(connectable);
        }

        /// <summary>
        /// Appends without checking for duplicates. Passing the property's own list throws, because
        /// a list cannot be modified while it is being enumerated.
        /// </summary>
        public void AddLongitudinalSeismicSupports(List<SeismicSupport> seismicSupports)
        {
            foreach (SeismicSupport _seismicSupport in seismicSupports)
            {
                LongitudinalSeismicSupports.Add(_seismicSupport);
            }
        }

        public void AddSplayedSeismicSupports(List<SeismicSupport> seismicSupports)
        {
            foreach (SeismicSupport _seismicSupport in seismicSupports)
            {
                SplayedSeismicSupports.Add(_seismicSupport);
            }
        }

        public void AddTransverseSeismicSupports(List<SeismicSupport> seismicSupports)
        {
            foreach (SeismicSupport _seismicSupport in seismicSupports)
            {
                TransverseSeismicSupports.Add(_seismicSupport);
            }
        }


        /// <summary>
        /// Does nothing if the hanger has no SeismicSupports parameter; otherwise it writes the
        /// formatted summary with a retry count of 4.
        /// </summary>
        public void SetSeismicSupportParameterValue()
        {
            var _parameter =
                ParameterHelper.LookupParameter(Element, ParameterName.SeismicSupports);
            if (_parameter != null)
            {
                var _seismicSupportsString =
                    GetFormattedSeismicSupportsString(LongitudinalSeismicSupports, SplayedSeismicSupports,
                        TransverseSeismicSupports);
                ParameterHelper.SetParameterValueWithRetry(_parameter, _seismicSupportsString, 4);
            }
        }


        /// <summary>
        ///     Moves a tier and the attached seismic supports by the given elevation change.
        /// </summary>
        /// <param name="tierIndex"></param>
        /// <param name="elevationChange"></param>
        public void ChangeTierElevation(int tierIndex, double elevationChange)
        {
            // tierIndex is 1-based and must be within 1..TierList.Count. Parameters are written
            // before TierList is indexed, so an index out of range throws only after the model has
            // been changed.
            Parameter _parameter = null;

            // Tier 1 prefers the dedicated Attachment1Elevation name and falls back to the
            // generated name; other tiers use only the generated name.
            if (tierIndex.Equals(1))
            {
                _parameter = ParameterHelper.LookupParameter(Element, ParameterName.Attachment1Elevation);

                if (_parameter == null)
                {
                    _parameter = ParameterHelper.LookupParameter(Element, ParameterName.GetAttachmentElevationParameterName(tierIndex));
                }
            }
            else
            {
                _parameter = ParameterHelper.LookupParameter(Element, ParameterName.GetAttachmentElevationParameterName(tierIndex));
            }

            // The change is relative: the parameter gains elevationChange, so 1.0 with a change of
            // −0.25 becomes 0.75.
            var _adjustmentValue = _parameter.AsDouble() + elevationChange;
            ParameterHelper.SetParameterValueWithRetry(_parameter, _adjustmentValue, 4);

            // Every seismic support's Attachment1Elevation moves by the same amount, whichever
            // tier is changed.
            foreach (SeismicSupport _seismicSupport in LongitudinalSeismicSupports)
            {
                var _seismicElevationParameter = ParameterHelper.LookupParameterAssert(_seismicSupport.Element, ParameterName.Attachment1Elevation);
                var _adjustementValue = _seismicElevationParameter.AsDouble() + elevationChange;
                ParameterHelper.SetParameterValueWithRetry(_seismicElevationParameter, _adjustementValue, 4);
            }

            foreach (SeismicSupport _seismicSupport in TransverseSeismicSupports)
            {
                var _seismicElevationParameter = ParameterHelper.LookupParameterAssert(_seismicSupport.Element, ParameterName.Attachment1Elevation);
                var _adjustementValue = _seismicElevationParameter.AsDouble() + elevationChange;
                ParameterHelper.SetParameterValueWithRetry(_seismicElevationParameter, _adjustementValue, 4);
            }

            foreach (SeismicSupport _seismicSupport in SplayedSeismicSupports)
            {
                var _seismicElevationParameter = ParameterHelper.LookupParameterAssert(_seismicSupport.Element, ParameterName.Attachment1Elevation);
                var _adjustementValue = _seismicElevationParameter.AsDouble() + elevationChange;
                ParameterHelper.SetParameterValueWithRetry(_seismicElevationParameter, _adjustementValue, 4);
            }

            Line _newLine;
            // The tier line is rebuilt from its moved origin with the same direction and length.
            // For example, an origin at Z 10.0 with a change of 0.5 goes to 10.5.
            var _point = TierList[tierIndex - 1].Origin + XYZ.BasisZ * elevationChange;
            _newLine = GeometryHelper.CreateLineBounded(_point,
                _point + TierList[tierIndex - 1].Direction * TierList[tierIndex - 1].Length, true);


            // If the helper returns no line, the old tier line is kept even though the parameters
            // have already moved.
            if (_newLine != null)
            {
                TierList[tierIndex - 1] = _newLine;
            }
        }

        /// <summary>
        /// Creates a new ElementLocation on every read.
        /// </summary>
        public ElementLocation CurrentLocation => new ElementLocation(Element);

        /// <summary>
        /// Builds a comma-separated list of PrefabID values with counts, reading transverse, then
        /// longitudinal, then splayed supports. A value seen more than once gets its count in
        /// brackets: transverse A, A and longitudinal B give "A[2],B". No supports give an empty
        /// string.
        /// </summary>
        public static string GetFormattedSeismicSupportsString(List<SeismicSupport> longitudinalSeismicSupports,
            List<SeismicSupport> splayedSeismicSupports, List<SeismicSupport> transverseSeismicSupports)
        {
            var _supportTypeStrings = new List<string>();
            foreach (SeismicSupport _support in transverseSeismicSupports)
            {
                var _paramValue = ParameterHelper.LookupParameterAssert(_support.Element, ParameterName.PrefabID);
                _supportTypeStrings.Add(_paramValue.AsString());
            }

            foreach (SeismicSupport _support in longitudinalSeismicSupports)
            {
                var _paramValue = ParameterHelper.LookupParameterAssert(_support.Element, ParameterName.PrefabID);
                _supportTypeStrings.Add(_paramValue.AsString());
            }

            foreach (SeismicSupport _support in splayedSeismicSupports)
            {
                var _paramValue = ParameterHelper.LookupParameterAssert(_support.Element, ParameterName.PrefabID);
                _supportTypeStrings.Add(_paramValue.AsString());
            }

            var _seismicSupportsString = "";
            var _supportCounts = new Dictionary<string, int>();
            foreach (string _type in _supportTypeStrings)
            {
                if (!_supportCounts.ContainsKey(_type))
                {
                    _supportCounts[_type] = 0;
                }

                _supportCounts[_type]++;
            }

            // The comma goes before every entry except the first, so there is no trailing
            // separator.
            if (_supportCounts.Count > 0)
            {
                var _first = true;
                foreach (var _pair in _supportCounts)
                {
                    if (_first)
                    {
                        _first = false;
                    }
                    else
                    {
                        _seismicSupportsString += ",";
                    }

                    if (_pair.Value > 1)
                    {
                        _seismicSupportsString += string.Format("{0}[{1}]", _pair.Key, _pair.Value);
                    }
                    else
                    {
                        _seismicSupportsString += _pair.Key;
                    }
                }
            }

            return _seismicSupportsString;
        }


        /// <summary>
        /// Texts searched for in the LoadResult parameter.
        /// </summary>
        public static readonly string AnchorZoneFailure = "Anchor zone failure";
        public static readonly string AnchorOrRodFailure = "Anchor/Rod failure";
        public static readonly string LowerAttachmentFailure = "Lower attachment failure";
        public static readonly string NothingSupported = "Nothing Supported";

        /// <summary>
        /// Overloaded means the LoadResult text contains either the rod failure text or the lower
        /// attachment failure text; the match is a case-sensitive substring test. A missing or
        /// empty value counts as not overloaded.
        /// </summary>
        public bool IsOverloaded()
        {
            if (Element != null)
            {
                var _loadResultParameter = ParameterHelper.LookupParameter(Element, ParameterName.LoadResult);
                if (_loadResultParameter != null)
                {
                    var _loadResultValue = _loadResultParameter.AsString();
                    if (!string.IsNullOrEmpty(_loadResultValue))
                    {
                        if (_loadResultValue.Contains(HangerAttachment.AnchorOrRodFailure) 
                            || _loadResultValue.Contains(HangerAttachment.LowerAttachmentFailure))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// True if any of the three seismic lists has an entry.
        /// </summary>
        public bool HasSeismics => LongitudinalSeismicSupports.Any()
                                   || SplayedSeismicSupports.Any()
                                   || TransverseSeismicSupports.Any();

        public bool IsASeismic()
        {
            return IsASeismic(Element);
        }

        /// <summary>
        /// Decides by the type's family name; any element that is not a FamilyInstance is not
        /// seismic.
        /// </summary>
        public static bool IsASeismic(Element element)
        {
            if (element is FamilyInstance _familyInstance)
            {
                return IsASeismic(_familyInstance?.Symbol?.FamilyName);
            }

            return false;
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the two seismic family names.
        /// </summary>
        public static bool IsASeismic(string elementName)
        {
            return elementName == "BRATERIO Seismic Support"
                   || elementName == "Gripple Seismic Kit";
        }

        /// <summary>
        /// A fabrication part counts if its own IsAHanger() is true. Otherwise only a family
        /// instance whose family name passes the string test qualifies.
        /// </summary>
        public static bool IsAHanger(Element element)
        {
            if (!(element is FabricationPart _fabricationPart) || _fabricationPart.IsAHanger() == false)
            {
                if (element is FamilyInstance _familyInstance)
                {
                    return IsAHanger(_familyInstance?.Symbol?.FamilyName);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// The name must be in the combined hanger and seismic name list but must not be a seismic
        /// name, so seismic supports are excluded.
        /// </summary>
        public static bool IsAHanger(string elementName)
        {
            return HWFamilyName
                       .GetAllHangerAndSeismicSupportFamilyNames()
                       .Contains(elementName)
                   && !IsASeismic(elementName);
        }

        /// <summary>
        /// Same approach as IsAHanger, but checked against the strap family name list, and only for
        /// family instances.
        /// </summary>
        public static bool IsAStrap(Element element)
        {
            if (element is FamilyInstance _familyInstance)
            {
                return IsAStrap(_familyInstance?.Symbol?.FamilyName);
            }

            return false;
        }

        public static bool IsAStrap(string elementName)
        {
            return HWFamilyName
                       .GetStrapHangerFamilyNames()
                       .Contains(elementName)
                   && !IsASeismic(elementName);
        }


        /// <summary>
        /// Cleared for the double-rod and multi-tier families in the first constructor; in the
        /// second it is taken as given.
        /// </summary>
        public bool IsSingleHanger { get; private set; }
        public bool IsDoubleRodSingleHanger { get; set; }
        public bool IsRectangularStrapHanger { get; set; }

        /// <summary>
        /// Moves the hanger element, shifts each tier line by the same vector, and moves each
        /// seismic support whose id is not already in modifiedElementIds. This method never adds
        /// ids to that set, so the caller must fill it to avoid moving a support twice.
        /// </summary>
        public void Move(XYZ xyTranslation, ICollection<ElementId> modifiedElementIds)
        {
            Element.Location.Move(xyTranslation);
            for (var _i = 0; _i < TierList.Count; _i++)
            {
                Line _line = TierList[_i];
                Line _newLine;
                var _point = _line.Origin + xyTranslation;
                // Each tier line keeps its direction and length; a null result from the helper
                // leaves the old line in place.
                _newLine = GeometryHelper.CreateLineBounded(_point, _point + _line.Direction * _line.Length, true);

                if (_newLine != null)
                {
                    TierList[_i] = _newLine;
                }
            }

            foreach (SeismicSupport _seismicSupport in LongitudinalSeismicSupports)
            {
                if (modifiedElementIds.Contains(_seismicSupport.Element.Id))
                {
                    continue;
                }

                _seismicSupport.Element.Location.Move(xyTranslation);
            }

            foreach (SeismicSupport _seismicSupport in TransverseSeismicSupports)
            {
                if (modifiedElementIds.Contains(_seismicSupport.Element.Id))
                {
                    continue;
                }

                _seismicSupport.Element.Location.Move(xyTranslation);
            }

            foreach (SeismicSupport _seismicSupport in SplayedSeismicSupports)
            {
                if (modifiedElementIds.Contains(_seismicSupport.Element.Id))
                {
                    continue;
                }

                _seismicSupport.Element.Location.Move(xyTranslation);
            }
        }


        /// <summary>
        /// The shared collection: its AttachmentDict, keyed by UniqueId, is where attachments find
        /// each other's seismic supports.
        /// </summary>
        public SystemGraphCollection DictCollection { get; set; }


        /// <summary>
        ///     The direction of the attachment point (the 'Y' orientation of the attachment point.)
        /// </summary>
        public XYZ Direction { get; private set; }


        /// <summary>
        ///     The element this object represents.
        /// </summary>
        public Element Element { get; private set; }


        /// <summary>
        ///     Determine whether this object is a hanger or not.
        /// </summary>
        public bool IsHanger { get; private set; }


        /// <summary>
        ///     Determine whether this object is locked or not.
        /// </summary>
        public bool IsLocked { get; private set; }

        /// <summary>
        ///     The Location of the attachment point.
        /// </summary>
        public XYZ Location { get; private set; }

        /// <summary>
        /// The plan (X,Y) positions of the rods. RodLocation2UV stays null for the single-rod
        /// families and for single hangers built by the second constructor.
        /// </summary>
        public UV RodLocation1UV { get; private set; }
        public UV RodLocation2UV { get; private set; }


        /// <summary>
        /// Optionally unlinks this attachment from every connectable, then empties all tiers. The
        /// hard cast requires each connectable to be a ConnectableBase.
        /// </summary>
        public void RemoveAllConnectables(bool isRemoveAttachmentFromConnectables)
        {
            if (isRemoveAttachmentFromConnectables)
            {
                foreach (var _connectableByTier in ConnectablesByTierDict.Keys)
                {
                    foreach (IConnectable _connectable in ConnectablesByTierDict[_connectableByTier])
                    {
                        ((ConnectableBase)_connectable).RemoveAttachment(UniqueId, false);
                    }
                }
            }

            ConnectablesByTierDict.Clear();
        }

        /// <summary>
        /// Removes the first match in the first tier that contains one, then returns. The tier's
        /// key stays even when its list becomes empty, and a connectable that is not a
        /// ConnectableBase is removed without being unlinked.
        /// </summary>
        public void RemoveConnectable(string connectableUniqueId, bool isRemoveAttachmentFromConnectable)
        {
            foreach (var _connectableByTier in ConnectablesByTierDict.Keys)
            {
                var _connectable = ConnectablesByTierDict[_connectableByTier].Where(c => c.UniqueId == connectableUniqueId).FirstOrDefault();
                if (_connectable != null)
                {
                    if (isRemoveAttachmentFromConnectable && _connectable is ConnectableBase) 
                    {
                        (_connectable as ConnectableBase).RemoveAttachment(UniqueId, false);
                    }

                    ConnectablesByTierDict[_connectableByTier].Remove(_connectable);
                    return;
                }
            }
        }


        /// <summary>
        /// Removes at most one matching entry from each of the three lists. Unlike
        /// RemoveAllSeismicSupports, it does not rewrite the SeismicSupports parameter.
        /// </summary>
        public void RemoveSeismicSupport(string seismicSupportUniqueId)
        {
            var _seismicSupport = LongitudinalSeismicSupports.FirstOrDefault(s => s.UniqueId.Equals(seismicSupportUniqueId));
            if (_seismicSupport != null)
            {
                LongitudinalSeismicSupports.Remove(_seismicSupport);
            }

            _seismicSupport = SplayedSeismicSupports.FirstOrDefault(s => s.UniqueId.Equals(seismicSupportUniqueId));
            if (_seismicSupport != null)
            {
                SplayedSeismicSupports.Remove(_seismicSupport);
            }

            _seismicSupport = TransverseSeismicSupports.FirstOrDefault(s => s.UniqueId.Equals(seismicSupportUniqueId));
            if (_seismicSupport != null)
            {
                TransverseSeismicSupports.Remove(_seismicSupport);
            }
        }

        public void RemoveAllSeismicSupports()
        {
            // Copying to a temporary list before removing avoids changing a list while it is being
            // enumerated.
            var _toRemove = new List<SeismicSupport>();
            foreach (var _entry in LongitudinalSeismicSupports) {
                _toRemove.Add(_entry);
            }
            _toRemove.ForEach(x => LongitudinalSeismicSupports.Remove(x));

            _toRemove.Clear();
            foreach (var _entry in SplayedSeismicSupports)
            {
                _toRemove.Add(_entry);
            }
            _toRemove.ForEach(x => SplayedSeismicSupports.Remove(x));

            _toRemove.Clear();
            foreach (var _entry in TransverseSeismicSupports)
            {
                _toRemove.Add(_entry);
            }
            _toRemove.ForEach(x => TransverseSeismicSupports.Remove(x));

            // After the lists are emptied, the summary parameter is cleared to match.
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(Element, ParameterName.SeismicSupports), string.Empty, 4);
        }


        /// <summary>
        ///     Get the height of the struts to account for when determining if supports/attachments would be in strut.
        ///     This is double the height of the attachment profile on hangers that have Double Strut enabled.
        /// </summary>
        /// <param name="tierID"></param>
        /// <returns></returns>
        public double GetDoubleStrutProfileHeight(int tierID)
        {
            // Returns 0 for single and double-rod hangers, and for any tier whose attachment type
            // is missing or not double strut.
            var _profileHeight = 0.0;
            if (!IsSingleHanger && !IsDoubleRodSingleHanger)
            {
                var _type = Element.Document.GetElement(Element.GetTypeId());
                if (_type != null)
                {
                    // The type parameter for this tier points to the attachment profile element.
                    var _attachmentParam = ParameterHelper.LookupParameter(_type, ParameterName.GetAttachmentParameterName(tierID));
                    if (_attachmentParam != null)
                    {
                        var _attachmentId = _attachmentParam.AsElementId();
                        if (_attachmentId != ElementId.InvalidElementId)
                        {
                            var _attachmentElement = Element.Document.GetElement(_attachmentId);
                            if (_attachmentElement != null)
                            {
                                var _tierIsDoubleStrutBool = ParameterHelper.LookupParameterAssert(_attachmentElement, ParameterName.DoubleStrut).AsInteger();
                                if (_tierIsDoubleStrutBool.Equals(1))
                                {
                                    // Doubles the profile height when DoubleStrut is 1; for
                                    // example, a profile height of 0.135 gives 0.27.
                                    _profileHeight = ParameterHelper.LookupParameterAssert(_attachmentElement, ParameterName.ProfileHeight).AsDouble() * 2;
                                }
                            }
                        }
                    }
                }
            }

            return _profileHeight;
        }


        /// <summary>
        ///     Get the diameter of a support connection I.E. the thickness of the pipe.
        /// </summary>
        /// <param name="supportType"></param>
        /// <returns></returns>
        public double GetSupportDiameter(SeismicSupport.SupportTypes supportType)
        {
            // Support types on the left, and longitudinal types without a side, read Support1.
            // Right-side types read Support2, except on single hangers, which have only Support1.
            // Any other type returns 0.
            var _diameter = 0.0;
            var _type = Element.Document.GetElement(Element.GetTypeId());
            if (_type != null)
            {
                var _strngParameterName = string.Empty;
                switch (supportType)
                {
                    case SeismicSupport.SupportTypes.BackLeftLongitudinal:
                    case SeismicSupport.SupportTypes.BackLongitudinal:
                    case SeismicSupport.SupportTypes.FrontLeftLongitudinal:
                    case SeismicSupport.SupportTypes.FrontLongitudinal:
                    case SeismicSupport.SupportTypes.LeftTransverse:
                        _strngParameterName = ParameterName.Support1;
                        break;

                    case SeismicSupport.SupportTypes.BackRightLongitudinal:
                    case SeismicSupport.SupportTypes.FrontRightLongitudinal:
                    case SeismicSupport.SupportTypes.RightTransverse:
                        _strngParameterName = ParameterName.Support2;
                        if (IsSingleHanger)
                        {
                            _strngParameterName = ParameterName.Support1;
                        }

                        break;
                    default:
                        return 0.0;
                }

                // If the parameter, the referenced element or its "Support Diameter" value is
                // missing, the result stays 0.
                var _supportParam = ParameterHelper.LookupParameter(_type, _strngParameterName);
                if (_supportParam != null)
                {
                    var _supportId = _supportParam.AsElementId();
                    if (_supportId != ElementId.InvalidElementId)
                    {
                        var _supportElement = Element.Document.GetElement(_supportId);
                        if (_supportElement != null)
                        {
                            var _supportDiameterParam = ParameterHelper.LookupParameter(_supportElement, "Support Diameter");
                            if (_supportDiameterParam != null)
                            {
                                _diameter = _supportDiameterParam.AsDouble();
                            }
                        }
                    }
                }
            }

            return _diameter;
        }

        /// <summary>
        /// Copied from the element's UniqueId and used as the key in AttachmentDict and for
        /// unlinking from connectables.
        /// </summary>
        public string UniqueId
        {
            get;
            private set;
        }


        /// <summary>
        ///     Update hanger reference elevations after Cutoff Element Level Adjustments
        /// </summary>
        /// <param name="levelCutoffAdjustments"></param>
        public void UpdateReferenceElevations(Dictionary<string, double> levelCutoffAdjustments)
        {
            // Nothing happens unless the document is modifiable and an adjustment map is given.
            // The hanger's own anchors are updated only when its host is a Level, but the seismic
            // supports are updated in either case.
            if (Element != null 
                && Element.Document != null
                && Element.Document.IsModifiable
                && levelCutoffAdjustments !=null)
            {
                var _hanger = Element as FamilyInstance;
                if (_hanger != null && _hanger.Host is Level)
                {
                    var _hangerLevel = _hanger.Host as Level;
                    
                    if (CutoffElevationElements.Count > 0)
                    {
                        //Check if the first cutoff element is a level and contained in "Advanced Anchor offset materials"
                        var _cutoffLevelZero =  CutoffElevationElements[0] as Level;
                        if (_cutoffLevelZero != null && levelCutoffAdjustments.ContainsKey(_cutoffLevelZero.UniqueId))
                        {
                            var _parameter = ParameterHelper.LookupParameter(Element, ParameterName.Anchor1Elevation);
                            if (_parameter != null)
                            {
                                // The new anchor is level-relative: an adjusted elevation of 12.0
                                // on a hanger level at 10.0 gives 2.0.
                                var _anchor1Elevation = levelCutoffAdjustments[_cutoffLevelZero.UniqueId] - _hangerLevel.ProjectElevation;
                                // The value is written only when it is unset or differs exactly,
                                // which avoids needless parameter writes.
                                if (!_parameter.HasValue || _parameter.AsDouble() != _anchor1Elevation)
                                {
                                    ParameterHelper.SetParameterValueWithRetry(_parameter, _anchor1Elevation, 4);
                                }
                            }
                        }

                        // Cutoff element 1 drives Anchor2Elevation in the same way.
                        if (CutoffElevationElements.Count > 1)
                        {
                            //Check if the second cutoff element is a level and contained in "Advanced Anchor offset materials"
                            var _cutoffLevelOne = CutoffElevationElements[1] as Level;
                            if (_cutoffLevelOne != null && levelCutoffAdjustments.ContainsKey(_cutoffLevelOne.UniqueId))
                            {
                                var _parameter = ParameterHelper.LookupParameter(Element, ParameterName.Anchor2Elevation);
                                if (_parameter != null)
                                {
                                    var _anchor2Elevation = levelCutoffAdjustments[_cutoffLevelOne.UniqueId] - _hangerLevel.ProjectElevation;
                                    if (!_parameter.HasValue || _parameter.AsDouble() != _anchor2Elevation)
                                    {
                                        ParameterHelper.SetParameterValueWithRetry(_parameter, _anchor2Elevation, 4);
                                    }
                                }
                            }
                        }
                    }
                }

                //update the seismic supports' reference levels if necessary
                foreach (SeismicSupport _support in TransverseSeismicSupports)
                {
                    _support.UpdateReferenceElevations(levelCutoffAdjustments);
                }
                foreach (SeismicSupport _support in LongitudinalSeismicSupports)
                {
                    //by setting the value in the parameter, 
                    //the changes will automatically be applied 
                    //when the seismic is processed in the system graph
                    _support.UpdateReferenceElevations(levelCutoffAdjustments);
                }
                foreach (SeismicSupport _support in SplayedSeismicSupports)
                {
                    _support.UpdateReferenceElevations(levelCutoffAdjustments);
                }
            }
        }


        /// <summary>
        /// The family name is compared case-insensitively by prefix, so every multi-tier family in
        /// the constructor's switch counts as a trapeze.
        /// </summary>
        internal bool IsTrapeze()
        {
            if (Element is FamilyInstance _hanger && _hanger.Symbol != null && _hanger.Symbol.Family != null)
            {
                string _familyName = _hanger.Symbol.Family.Name;
                if (!string.IsNullOrEmpty(_familyName) && _familyName.ToUpper().StartsWith("BRATERIO RT"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if any of the element's four Z values lies within the tolerance of the tier,
        /// inclusive. With tolerance 0.05 and a tier at 10.0, a bottom Z of 9.95 matches; with
        /// tolerance 0, only an exact value matches.
        /// </summary>
        internal static bool IsElementAtElevation((Element, double, double, double, double) _element,
            double _tierElevation, double _tolerance)
        {
            return Math.Abs(_element.Item2 - _tierElevation) <= _tolerance
                   || Math.Abs(_element.Item3 - _tierElevation) <= _tolerance
                   || Math.Abs(_element.Item4 - _tierElevation) <= _tolerance
                   || Math.Abs(_element.Item5 - _tierElevation) <= _tolerance;
        }
    }
}
