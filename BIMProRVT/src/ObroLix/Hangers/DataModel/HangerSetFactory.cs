/*
 * Groups hangers in a Revit view with the elements they touch or carry, either as HangerSet
 * objects or as HangerClash results. A constructor collects the hangers into _hangers, from the
 * view or from a given element list; later methods read that list, and some replace it.
 * GetHangerSets picks a path by view type. A 3D view pairs each hanger with owner-tagged point and
 * attachment families near its bounding box; any other view buckets elements into a voxel grid and
 * pairs hangers with whatever shares a cell. Both paths then add supported straights.
 * GetHangerClashes instead casts rays along rods, supports and frame edges with a
 * ReferenceIntersector, and keeps the elements hit within each probe's length.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;

using Autodesk.Revit.DB;

using BradeLia.Revit.ElementDistillation;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementSets;
using BradeLia.Geometry.Grid;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Extensions;

using Autodesk.Revit.UI;

using Hangers_Revit;
using MelleVik;
using MelleVik.MepSystems;


using DirectShapeControl.Geometry.Hangers;

using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;

using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using Face = Autodesk.Revit.DB.Face;
using HangerUtils = DirectShapeControl.Utils.HangerUtils;

namespace ObroLix.Hangers.DataModel
{
    internal class HangerSetFactory
    {
        Document _doc;
        View _view;
        /// <summary>
        /// Elements passed to the first constructor. It is null when only a view is given;
        /// getSupportedStraights then returns nothing, and GetIntersectedElements falls back to the
        /// view's elements.
        /// </summary>
        List<Element> _elements;
        /// <summary>
        /// Hangers the current pass works on. The constructors fill it, GetHangerClashes refills it
        /// from the view, and the voxel path replaces it with fabrication hangers only.
        /// </summary>
        List<Element> _hangers;

        /// <summary>
        /// Built on first use with cells one inch wide, given in decimal feet (1/12 ≈ 0.0833 ft).
        /// Only the voxel path reads _grid3D, so no other path pays for building it.
        /// </summary>
        Lazy<Grid3D> _grid3DLoader;
        Grid3D _grid3D => _grid3DLoader.Value;

        /// <summary>
        /// When the clash set is collected from the view, acceptable ids override ignorable ones:
        /// an id in both sets stays clashable.
        /// </summary>
        HashSet<ElementId> _acceptableElements { get; set; } = new HashSet<ElementId>();
        HashSet<ElementId> _ignorableElements { get; set; } = new HashSet<ElementId>();
        /// <summary>
        /// These two sets hold element ids as integers to match voxel Contents. They are only ever
        /// added to, so a second voxel run on the same factory keeps the ids from the first.
        /// </summary>
        HashSet<int> _hangerIds { get; set; } = new HashSet<int>();
        HashSet<int> _elementsToConsider { get; set; } = new HashSet<int>();
        HashSet<int> _elementsToIgnore { get; set; } = new HashSet<int>();

        /// <summary>
        /// The chained view constructor runs first and collects hangers from the whole view. That
        /// list is then replaced by hangers drawn from elements, though direct-shape hangers still
        /// come from the whole document (see getHangers).
        /// </summary>
        public HangerSetFactory(IEnumerable<Element> elements, View view) : this(view)
        {
            // A List<Element> is reused as the same reference rather than copied, so later changes
            // to the caller's list show here.
            _elements = elements is List<Element> es ? es : elements.ToList();
            _hangers = getHangers(elements);
        }

        public HangerSetFactory(View view)
        {
            _view = view;
            _doc = view?.Document;
            _hangers = getHangers();
            _grid3DLoader = new Lazy<Grid3D>(() => new Grid3D(new Length("1''")[LengthUnits.DecimalFeet]));
        }

        /// <summary>
        /// Pairs by owner id for a View3D and by voxel cells otherwise. Supported straights come
        /// from _elements, so on a view-only factory they add nothing.
        /// </summary>
        internal List<HangerSet> GetHangerSets()
        {
            List<HangerSet> _hangerSets = _view is View3D _intersector ? GetNearbyElementsByOwnerId() : GetIntersectedAttachmentsPointsAndStraights_Voxel();
            _hangerSets.ForEach(x => x.RelatedElements.AddRange(getSupportedStraights(x.Hanger, _elements)));
            return _hangerSets;
        }
        /// <summary>
        /// Returns an empty list for null or empty elements, for non-hangers, and for any hanger
        /// that is neither a FabricationPart nor a FamilyInstance, such as a DirectShape hanger.
        /// </summary>
        internal List<Element> getSupportedStraights(Element hanger, IEnumerable<Element> elements)
        {
            if (elements is null || !elements.Any() || !hanger.IsHanger())
            {
                return new List<Element>();
            }

            switch (hanger)
            {
                case FabricationPart _part:
                    Document _doc = hanger.Document;
                    FabricationHostedInfo _hInfo = _part.GetHostedInfo();

                    // A hosted fabrication hanger reports only its host, without consulting
                    // elements. An unhosted one falls back to HangerHelpers matching it against
                    // the given elements.
                    if (_hInfo is not null && _hInfo.HostId != ElementId.InvalidElementId)
                    {
                        return new List<Element>() { _doc.GetElement(_hInfo.HostId) };
                    }

                    return HangerHelpers.GetBearerHangerStraights(_part, elements);
                case FamilyInstance _attachment:
                    // Attachment families are matched only against the straight elements in the
                    // list.
                    return HangerAttachment.GetSupportedElements(_attachment, elements.Where(y => y.IsStraight()), 0);
                default:
                    return new List<Element>();
            }
        }

        /// <summary>
        /// Times the owner-id pairing against the voxel pairing on the same factory and shows
        /// counts and durations in a TaskDialog. The voxel run replaces _hangers, so running the
        /// owner-id pairing first is what lets it see the hangers the constructor collected.
        /// </summary>
        private void GetHangerSetsTesting()
        {
            // Counts come from _elements: hangers by category, attachments and points by their
            // type name.
            string _query = $"Hangers: {_elements.Where(x => x.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationHangers).Count()}" +
                $"\nAttachments: {_elements.Where(x => x is FamilyInstance _attachment && _attachment.Symbol.Name == "FabPro_Attachment").Count()}" +
                $"\nPoints: {_elements.Where(x => x is FamilyInstance _attachment && _attachment.Symbol.Name == "FabPro_FieldPoint").Count()}" +
                $"\n";

            Stopwatch stopwatch = Stopwatch.StartNew();
            List<HangerSet> _rayTracerHangerSets = GetNearbyElementsByOwnerId();
            stopwatch.Stop();

            _query += $"Ray Tracer" + $"\n{_rayTracerHangerSets.Count} Hangers: {stopwatch.Elapsed}";

            stopwatch.Restart();
            List<HangerSet> _voxelHangerSets = GetIntersectedAttachmentsPointsAndStraights_Voxel();
            stopwatch.Stop();

            _query += $"\nVoxel:" + $"\n{_voxelHangerSets.Count} Hangers: {stopwatch.Elapsed}";
            TaskDialog.Show("Intersector Comparison", _query);

            _rayTracerHangerSets.Where(x => !_voxelHangerSets.Any(y => y.Hanger.Id == x.Hanger.Id)).Select(x => x.Hanger.Id).ToList();
        }

        /// <summary>
        /// Marks attachment and field-point family instances among _hangers as acceptable, then
        /// ray-casts with a one-inch tolerance. The acceptable ids only matter when _elements is
        /// empty, since only then is the clashable set filtered with them.
        /// </summary>
        private List<HangerSet> GetIntersectedAttachmentsAndPoints_RayTracer()
        {
            _acceptableElements.UnionWith(_hangers.Where(x => x is FamilyInstance _attachment && (_attachment.Name == "FabPro_Attachment" || _attachment.Name == "FabPro_FieldPoint")).Select(x => x.Id));
            return GetIntersectedElements(new Length("1''")[LengthUnits.DecimalFeet])
                .Where(x => x != null).ToList();
        }

        /// <summary>
        /// Candidates are the document elements inside the hanger's bounding box grown by one inch.
        /// Of those, only point or attachment families whose owner id names this hanger are kept.
        /// </summary>
        private List<Element> getAssosciatedElements(Element hanger)
        {
            return _doc.GetElements(hanger.GetEnlargedBBox((Length)"1''"))
                .Where(y => (y.IsBIMProPointFamily() || y.IsBIMProAttachmentFamily()) && y.HasOwnerIdOf(hanger)).ToList();
        }

        /// <summary>
        /// Every hanger gets a set, even one with no associated elements. The voxel and ray paths,
        /// by contrast, produce no set for a hanger with nothing related.
        /// </summary>
        private List<HangerSet> GetNearbyElementsByOwnerId()
        {
            return _hangers.Select(x => new HangerSet(x, getAssosciatedElements(x))).ToList();
        }

        /// <summary>
        /// Only hangers in the fabrication hangers category of _elements take part here.
        /// Family-instance and direct-shape hangers collected by the constructor drop out of
        /// _hangers.
        /// </summary>
        private List<HangerSet> GetIntersectedAttachmentsPointsAndStraights_Voxel()
        {
            // Pairing candidates are attachment and field-point family instances, matched by Name,
            // plus straight elements.
            _elementsToConsider.UnionWith(_elements.Where(x => x is FamilyInstance _attachment && (_attachment.Name == "FabPro_Attachment" || _attachment.Name == "FabPro_FieldPoint") || x.IsStraight()).Select(x => x.Id.GetValue_Integer()));
            _hangers = _elements.Where(x => x.Category is not null && x.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationHangers).ToList();
            _hangerIds.UnionWith(_hangers.Select(x => x.Id.GetValue_Integer()));

            // Candidates and hangers populate the same grid, so one voxel's Contents can hold
            // hanger ids and candidate ids together, which the filter below relies on.
            _grid3D.PopulateGridByElement(_elementsToConsider, _doc);
            _grid3D.PopulateGridByElement(_hangers);

            // A voxel counts only if it holds at least one hanger id and at least one candidate
            // id. It is grouped under the first hanger id in its Contents: for Contents {H1, H2,
            // A5} the voxel goes to H1, and H2 becomes one of H1's related elements.
            Func<Voxel3D, bool> _hangerVoxels = x => x.Contents.Count > 0 && x.Contents.Where(y => _hangerIds.Contains(y)).Count() >= 1 && x.Contents.Any(y => _elementsToConsider.Contains(y));
            return _grid3D.VoxelPool.Objects.Where(_hangerVoxels)
                .GroupBy(x => x.Contents.Where(y => _hangerIds.Contains(y)).First())
                .Select(x => getHangerSet(x)).ToList();
        }

        /// <summary>
        /// Related elements are every distinct id in the group's voxels except the hanger's own,
        /// resolved back through the document. For voxels {H1, S9} and {H1, A5, S9}, the set is H1
        /// with S9 and A5.
        /// </summary>
        private HangerSet getHangerSet(IGrouping<int, Voxel3D> x)
        {
            return new HangerSet(_doc.GetElement(ElementIdUtils.New(x.Key)), x.SelectMany(y => y.Contents).Where(z => z != x.Key).Distinct().Select(y => _doc.GetElement(ElementIdUtils.New(y))).ToList());
        }

        /// <summary>
        /// Recollects hangers from the view and adds the exclusion list to _ignorableElements
        /// before casting rays. The exclusions only take effect when _elements is empty, because
        /// only then is the clashable set built from the view.
        /// </summary>
        internal List<HangerClash> GetHangerClashes()
        {
            _hangers = getHangers();
            _ignorableElements.UnionWith(this.getHangerClashExclusions().Select(p => p.Id));

            // GetIntersectedElements returns null for a non-3D view, and that case yields an empty
            // list. Null results from HangerClashFactory are dropped.
            return GetIntersectedElements()?.Select(x => HangerClashFactory.Create(x.Hanger, x.RelatedElements)).Where(x => x is not null).ToList() ?? new List<HangerClash>();
        }

        /// <summary>
        /// Builds one HangerSet per probe owner from ray hits. Returns null when the view is not a
        /// View3D; otherwise it returns whatever was collected. An exception inside one hanger is
        /// logged and skips only that hanger.
        /// </summary>
        private List<HangerSet> GetIntersectedElements(double tolerance = 0)
        {
            List<HangerSet> _hangerSets = new List<HangerSet>();
            try
            {
                if (!(this._view is View3D _view3D))
                    return null;
                // Hits are accepted only against this set. It is the given _elements when there
                // are any; otherwise it is everything visible in the view minus ignorable ids,
                // with acceptable ids kept regardless.
                var _clashableElementIds = _elements is not null && _elements.Any() ? new HashSet<ElementId>(_elements.Select(x => x.Id)) : new HashSet<ElementId>(new FilteredElementCollector(_doc, _view.Id).ToElementIds().Where(p => !_ignorableElements.Contains(p) || _acceptableElements.Contains(p)));

                // Linked models are searched as well as the host document.
                ReferenceIntersector _intersector = new ReferenceIntersector(_view3D)
                {
                    FindReferencesInRevitLinks = true
                };

                foreach (Element _hanger in _hangers)
                {
                    try
                    {
                        // Each probe pairs a ray line with the element that owns it; the owner is
                        // what the resulting HangerSet is keyed on.
                        List<(Element, Line)> _seismicData = new List<(Element, Line)>();
                        // A hanger never clashes with itself. Its components (family hangers) and
                        // the MEP elements named in its settings (direct-shape hangers) join this
                        // set below.
                        HashSet<ElementId> _idsToIgnore = new HashSet<ElementId>() { _hanger.Id };

                        switch (_hanger)
                        {
                            case FamilyInstance _hangerFi:
                                BrateRioHangerSet dHS = new BrateRioHangerSet(_hangerFi, _view);
                                _seismicData.AddRange(dHS.Supports.Select(x => ((Element)_hanger, x.LocationLine)));
                                _seismicData.AddRange(dHS.Struts.Select(x => ((Element)_hanger, x.LocationLine)));
                                // Seismic braces keep their own family instance as owner, so their
                                // hits form a separate HangerSet rather than joining the hanger's.
                                _seismicData.AddRange(dHS.Seismics.Select(x => ((Element)x.FamilyInstance, x.LocationLine)));
                                _seismicData.AddRange(dHS.ZoneOfInfluenceClashLines.Select(y => ((Element)_hanger, y)));
                                _idsToIgnore.UnionWith(dHS.ComponentIds);
                                break;
                            case FabricationPart _part when _part.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationHangers:
                                FabricationRodInfo _rodInfo = _part.GetRodInfo();
                                var _partRodLengths = HangerHelpers.GetRodLengthsByGeometry(_part, new());
                                List<Line> _rodLines = new List<Line>();

                                for (int j = 0; j < _rodInfo.RodCount; j++)
                                {
                                    // Lengths measured from geometry are used only when there is
                                    // exactly one per rod; otherwise the rod info's length for
                                    // that rod is used.
                                    double _rodLength = _partRodLengths.Count == _rodInfo.RodCount ? _partRodLengths[j] : _rodInfo.GetRodLength(j);
                                    // The probe's top sits 0.001 ft below the rod end, and its
                                    // bottom is one rod length lower. With a rod end at Z = 10 and
                                    // length 2, the probe runs from 7.999 up to 9.999.
                                    XYZ _rodEnd = _rodInfo.GetRodEndPosition(j) - XYZ.BasisZ * 0.001;
                                    XYZ _rodStart = _rodEnd - _rodLength * XYZ.BasisZ;

                                    _rodLines.Add(Line.CreateBound(_rodStart, _rodEnd));
                                }

                                _seismicData.AddRange(_rodLines.Select(x => ((Element)_hanger, x)));
                                break;
                            case DirectShape _dsHanger:
                                // Both the settings and the transform are required; without
                                // either, the direct shape adds no probes and only its own id is
                                // ignored.
                                HangerSettings _hSettings = _dsHanger.GetHangerProperties();
                                Transform _transform = _dsHanger.ExtractHangerTransform();

                                if (_hSettings is not null && _transform is not null)
                                {
                                    // MEP elements named in the settings are excluded from the
                                    // hits; ids that do not resolve to an element are skipped.
                                    foreach (string _mepId in _hSettings.MepIds)
                                    {
                                        Element _mepEle = _doc.GetElement(_mepId);
                                        if (_mepEle is not null)
                                        {
                                            _idsToIgnore.Add(_mepEle.Id);
                                        }
                                    }
                                    // Get Rods
                                    HangerBuilderManager _hbm = new(_doc, _dsHanger, _hSettings);
                                    _hbm.RefreshAttachmentProperties(_doc, _transform, null);

                                    IEnumerable<RodModel> _rods = null;
                                    // Only trapeze and mono settings supply rods. Other setting
                                    // types leave _rods null and add no rod probes.
                                    switch (_hSettings)
                                    {
                                        case TrapezeHangerSettings _trapezeSettings:
                                            _rods = _trapezeSettings.Rods;
                                            break;
                                        case MonoHangerSettings _monoSettings:
                                            _rods = _monoSettings.RodsData;
                                            break;
                                    }

                                    if (_rods is not null && _rods.Any())
                                    {
                                        foreach (RodModel _rod in _rods)
                                        {
                                            // Each rod yields three probes, 120 degrees apart, on
                                            // a circle of the rod's radius around its point,
                                            // instead of a single probe along its centre.
                                            IEnumerable<(double, double, double)> _points = generateCirclePoints(_rod.Point.X, _rod.Point.Y, _rod.Point.Z, _rod.Diameter / 2, 3);
                                            foreach ((double, double, double) p in _points)
                                            {
                                                XYZ _startPoint = new XYZ(p.Item1, p.Item2, p.Item3);
                                                XYZ _endPoint = new XYZ(p.Item1, p.Item2, p.Item3 - _rod.Length);

                                                if (isLineValid(_startPoint, _endPoint))
                                                {
                                                    // The line is built bottom to top, so its Origin and
                                                    // Direction cast the ray upward from one rod length
                                                    // below the rod point.
                                                    _seismicData.Add((_dsHanger, Line.CreateBound(_endPoint, _startPoint)));
                                                }
                                            }
                                        }
                                    }

                                    // Get Frame
                                    IEnumerable<Solid> _frameSolid = _dsHanger.GetSolids();

                                    if (_frameSolid.Any())
                                    {
                                        foreach (Solid _solid in _frameSolid)
                                        {
                                            foreach (Edge _edge in _solid.Edges)
                                            {
                                                // Only straight edges of the direct shape's solids
                                                // become probes. Arcs and other curves are skipped,
                                                // as are edges too short to form a line.
                                                if (_edge.AsCurve() is Line _edgeline && isLineValid(_edgeline.GetEndPoint(0), _edgeline.GetEndPoint(1)))
                                                {
                                                    _seismicData.Add((_dsHanger, _edgeline));
                                                }
                                            }

                                            // Wire hangers add one probe per cylindrical face,
                                            // running from the face origin along its axis for a
                                            // quarter of the left wire length. With a left wire 8
                                            // ft long, each probe is 2 ft.
                                            if (_hSettings is IWireBased _wirehanger)
                                            {
                                                List<CylindricalFace> _wireFaces = new();
                                                foreach (Face face in _solid.Faces)
                                                {
                                                    if (face is CylindricalFace cylFace)
                                                    {
                                                        _wireFaces.Add(cylFace);
                                                    }
                                                }
                                                if (_wireFaces.Any())
                                                {
                                                    foreach (CylindricalFace _wireFace in _wireFaces)
                                                    {
                                                        XYZ _startPoint = _wireFace.Origin;
                                                        XYZ _endPoint = _startPoint + _wireFace.Axis * (_wirehanger.LeftWire.Length / 4);
                                                        if (isLineValid(_startPoint, _endPoint))
                                                        {
                                                            _seismicData.Add((_dsHanger, Line.CreateBound(_startPoint, _endPoint)));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }

                        // Each probe's ray starts at the line origin and runs along its direction.
                        // Hits are sorted by distance and taken only while within the line length
                        // plus tolerance: a 2 ft probe with zero tolerance keeps a hit at 1.5 ft
                        // and stops at one at 2.1 ft. Invalid hits are then filtered out, probes
                        // with no hit left are dropped, and the rest are grouped by owner id.
                        var _hangerSet = _seismicData.Select(_seismicData =>
                            _intersector.Find(_seismicData.Item2.Origin, _seismicData.Item2.Direction)
                            .Select(x => (x.Proximity, _doc.GetElement(x.GetReference()), _seismicData.Item1))
                            .OrderBy(x => x.Proximity).TakeWhile(x => x.Proximity <= _seismicData.Item2.Length + tolerance)
                            .Where(x => isValidClash(x.Item2, x.Item3, _idsToIgnore, _clashableElementIds)).ToList()
                        ).Where(x => x.Any()).GroupBy(x => x.First().Item3.Id);
                        // Merges all probes of one owner and keeps one element per id, so an
                        // element hit by several probes appears once.
                        Func<IGrouping<ElementId, List<(double, Element, Element)>>, List<Element>> getUniqueClashes =
                            x => x.SelectMany(y => y).GroupBy(y => y.Item2.Id).Select(y => y.First().Item2).ToList();

                        // The owner is read from the first hit in the group, since every hit in a
                        // group shares it.
                        var h = _hangerSet.Select(x => new HangerSet(x.SelectMany(y => y).FirstOrDefault().Item3, getUniqueClashes(x))).Where(x => x.RelatedElements.Count > 0);
                        _hangerSets.AddRange(h);
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return _hangerSets;
        }

        /// <summary>
        /// A hit counts only when its element is clashable and not ignored. If the owner is a
        /// family instance and the element is in one of the listed categories, the hit is also
        /// rejected when the anchor elevation lies between the element's bottom lowered by one inch
        /// and its top. With a box from Z 10.0 to 10.5 the band is 9.9167 to 10.5, so an anchor at
        /// 9.95 is rejected and one at 9.8 is kept.
        /// </summary>
        private bool isValidClash(Element clashedElement, Element hanger, HashSet<ElementId> _ignoredIds, HashSet<ElementId> _acceptedIds)
        {
            if(!_acceptedIds.Contains(clashedElement.Id))
            {
                return false;
            }

            if (_ignoredIds.Contains(clashedElement.Id))
            {
                return false;
            }

            var supportedItems = Hangers_Revit.LegacyCode.BuiltInCategoryGroupings.GetFilterCategoriesForElementAbove();
            if (hanger is FamilyInstance familyNode && supportedItems.Contains((BuiltInCategory)clashedElement.Category.Id.GetValue_Integer()))
            {
                // The box is taken in this factory's view, and a BrateRioHangerSet is rebuilt from
                // the owner for every such hit.
                BoundingBoxXYZ _clashedBox = clashedElement.get_BoundingBox(_view);
                double _clashedFloor = _clashedBox.Min.Z - 1.0 / 12;
                double _clashedCeiling = _clashedBox.Max.Z;

                BrateRioHangerSet dHS = new BrateRioHangerSet(familyNode, _view);

                if (dHS.AnchorElevation >= _clashedFloor && dHS.AnchorElevation <= _clashedCeiling)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Collects elements visible in the view that are model lines, or whose category and type
        /// family name match one of the listed pairs; GetHangerClashes marks these as ignorable.
        /// </summary>
        private List<Element> getHangerClashExclusions()
        {
            Document _doc = _view.Document;

            var _filters = new List<(BuiltInCategory, List<string>)>
            {
                (BuiltInCategory.OST_GenericModel, new List<string> {
                        "FabPro_Attachment",
                        "FabPro_Box",
                        "FabPro_FieldPoint",
                        "FabPro_MissingItem",
                        "FabPro_ReferencePoint",
                        "FabPro_SpoolId",
                        "FabPro_ReferencePoint_Visible",
                        "Trmb_FieldPoints_MarkerGraphic_Hanger Point",
                        "GTP" }),
                (BuiltInCategory.OST_Site, new List<string> { "m_FieldPoint", "m_BrateRio_Robotics_Point" }),
            };

            return new FilteredElementCollector(_doc, _view.Id).Where(p => p is ModelLine ||
            (p.Category is not null && p.GetTypeId() != null && p.GetTypeId() != ElementId.InvalidElementId &&
                _filters.Any(
                filter => isFiltered(p, filter)))).ToList();

            // Family names are compared with InvariantCultureIgnoreCase. A type that is not an
            // ElementType passes a null name.
            bool isFiltered(Element element, (BuiltInCategory Item1, List<string> Item2) filter)
            {
                if ((int)filter.Item1 == element.Category.Id.GetValue_Integer())
                {
                    return filter.Item2.Contains((_doc.GetElement(element.GetTypeId()) as ElementType)?.FamilyName, StringComparison.InvariantCultureIgnoreCase);
                }
                return false;
            }
        }

        /// <summary>
        /// Without elements, fabrication and generic-model hangers come from the view; with
        /// elements, they come only from that list. Generic-model instances count when
        /// HangerAttachment calls them hangers and not seismics. Direct-shape hangers are collected
        /// from the whole document in both cases.
        /// </summary>
        private List<Element> getHangers(IEnumerable<Element> elements = null)
        {
            var fabricationType = elements is null ? new FilteredElementCollector(_doc, _view.Id).Where(x => x.CategoryEquals(BuiltInCategory.OST_FabricationHangers)) : elements.Where(x => x.CategoryEquals(BuiltInCategory.OST_FabricationHangers));
            var _fabricationPartHangers = fabricationType.OfType<FabricationPart>();

            var familyInstanceType = elements is null ? new FilteredElementCollector(_doc, _view.Id).Where(x => x.CategoryEquals(BuiltInCategory.OST_GenericModel)) : elements.Where(x => x.CategoryEquals(BuiltInCategory.OST_GenericModel));
            var _familyInstanceHangers = familyInstanceType.OfType<FamilyInstance>().Where(p => HangerAttachment.IsAHanger(p) && !HangerAttachment.IsASeismic(p));

            var _bimProHangers = _fabricationPartHangers.Union<Element>(_familyInstanceHangers);

            var _directShapeHangers = HangerUtils.GetAllDirectShapeHangers(_doc);

            return _bimProHangers.Union(_directShapeHangers).ToList();
        }

        /// <summary>
        /// Angles step evenly from 0, so three points fall at 0, 120 and 240 degrees. A radius of
        /// 0.02 around (0, 0) gives (0.02, 0), (-0.01, 0.0173) and (-0.01, -0.0173), all at
        /// centerZ.
        /// </summary>
        private IEnumerable<(double, double, double)> generateCirclePoints(double centerX, double centerY, double centerZ, double radius, int numberOfPoints)
        {
            List<(double, double, double)> points = new List<(double, double, double)>();

            for (int i = 0; i < numberOfPoints; i++)
            {
                double angle = (360.0 / numberOfPoints) * i * (Math.PI / 180.0);
                double x = centerX + radius * Math.Cos(angle);
                double y = centerY + radius * Math.Sin(angle);
                double z = centerZ;

                points.Add((x, y, z));
            }

            return points;
        }
        /// <summary>
        /// Screens probe endpoints before Line.CreateBound is called, since that method rejects
        /// lines no longer than the application's short curve tolerance.
        /// </summary>
        private bool isLineValid(XYZ startPoint, XYZ endPoint)
        {
            if (startPoint == null || endPoint == null)
            {
                return false; // Null points are invalid
            }

            if (startPoint.IsAlmostEqualTo(endPoint))
            {
                return false; // Lines with the same start and end point are invalid
            }

            if (startPoint.DistanceTo(endPoint) <= _doc.Application.ShortCurveTolerance)
            {
                return false; // Lines with very short length (close to zero) are invalid
            }

            return true; // All other cases are considered valid
        }
    }
}
