using Autodesk.Revit.DB;
using Dimensions.Engine.DimensionableBIMProElements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Families;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ViewFrames_Revit.Views;
using ViewUtils = ViewFrames_Revit.Views.ViewUtils;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    /// <summary>
    /// This class is for flange BIMProElements
    /// </summary>
    internal class DimensionableBPE_Flange_Family_Revit : IDimensionableBIMProElement_Flange, IDimensionableBIMProElement_Revit
    {
        private BIMProElementPool _elementPool;
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        /// <inheritdoc />
        public bool AddReferencePointsIfNeeded { get; }

        /// <summary>
        /// The flange that we're going to be dimensioning
        /// </summary>
        public FamilyInstance Flange { get; set; }

        /// <summary>
        /// Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family) 
        /// </summary>
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        /// <summary>
        /// Internal Ctor
        /// </summary>
        /// <param name="bimProElement">The <see cref="BIMProElement_Revit"/> object that contains this Dummy Flange</param>
        /// <param name="existingReferencePoints">Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family)</param>
        /// <param name="addReferencePointsIfNeeded">Whether to add any reference point <see cref="FamilyInstance"/> if needed</param>
        /// <param name="elementPool"></param>
        internal DimensionableBPE_Flange_Family_Revit(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance> existingReferencePoints, bool addReferencePointsIfNeeded, BIMProElementPool elementPool) : base(bimProElement)
        {
            ExistingReferencePoints = existingReferencePoints;
            AddReferencePointsIfNeeded = addReferencePointsIfNeeded;
            _elementPool = elementPool;
            // The as cast leaves Flange null when the element is not a family instance, and the
            // face-based fallback then fails.
            Flange = bimProElement.Element as FamilyInstance;
        }

        /// <inheritdoc />
        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var list = new List<IDimensionableReference>();

            // Starts at the traversal depth, so any straight found within the five traversed
            // elements counts on the first pass.
            int _flangeLowestDepth = 5; //Traversal Depth; setting 5 for a maximum feasible number.
            //Find closest family on all flange connectors
            ConnectorData _connectorWithClosestPipe = null;

            var _sortedFlangeConnectorDatas = getSortedConnectorDatas(_elementPool);

            foreach (var connectorData in _sortedFlangeConnectorDatas)
            {
                // Walks up to five connected elements out from this connector, in traversal order,
                // so an element's index in the result is how far it sits from the flange.
                var _traversedElements = Traversal.TraverseToDepth(connectorData, 5);
                var _traversedElementIds = _traversedElements.Select(p => p.Id).ToList();

                foreach (var _traversedElement in _traversedElements)
                {
                    // Elements at or beyond the nearest straight already found are skipped, so a
                    // later connector only wins if it reaches a straight in fewer steps than the
                    // best so far.
                    if (_traversedElements.IndexOf(_traversedElement) >= _flangeLowestDepth)
                        break;

                    if ((_traversedElement as BIMProElement_Revit).IsStraight)
                    {
                        // The index of the straight becomes the new limit. For example, a straight
                        // at index 3 from the first connector and at index 1 from the second makes
                        // the second connector the one closest to a pipe.
                        _flangeLowestDepth = _traversedElementIds.IndexOf(_traversedElement.Id);
                        _connectorWithClosestPipe = connectorData;
                        break;
                    }
                }
            }

            Vector3? _flangeEndCoord = null;

            if (_connectorWithClosestPipe != null)
            {
                //Use the connector that is not closest to the pipe as the flange end
                var _connectorNotClosestPipe = _sortedFlangeConnectorDatas.FirstOrDefault(p => p.Id != _connectorWithClosestPipe.Id);
                if (_connectorNotClosestPipe != null)
                    _flangeEndCoord = _connectorNotClosestPipe.VectorCoordinate;
            }

            /*
                * If no straight was found near the flange, fall back to the flange geometry
                * to determine which of the flange ends to dimension from.
                */
            if (_flangeEndCoord == null)
            {
                /*
                 * Modus operandi: Find the smallest of the faces closest to each connector,
                 * then take the connector that lies farthest from the plane of that face.
                 */
                PlanarFace _smallestFace = null;
                var _planarFaces = GeometryUtils_4_4_2_2.GetPlanarFaces(Flange).OfType<PlanarFace>().ToList();
                foreach (var _connectorData in _sortedFlangeConnectorDatas)
                {
                    // Each connector picks the planar face nearest to it, and the smallest of
                    // those faces wins. A null face on the first pass leaves the fallback unset
                    // until a later connector finds one.
                    var _closestFace = GeometryUtils_4_4_2_2.GetFaceByCoord(_planarFaces, _connectorData.VectorCoordinate.AsXYZ());
                    if (_smallestFace == null)
                        _smallestFace = _closestFace;
                    else if (_closestFace.Area < _smallestFace.Area)
                        _smallestFace = _closestFace;
                }
                if (_smallestFace != null)
                {
                    var _smallestFacePlane = PlaneExtensions.CreateByNormalAndOrigin_Safe(_smallestFace.FaceNormal, _smallestFace.Origin);
                    // The connector farthest from its projection onto that face's plane is taken
                    // as the flange end. A connector lying on the plane measures zero and is
                    // ranked last.
                    _flangeEndCoord = _sortedFlangeConnectorDatas.Select(p => p.VectorCoordinate).OrderByDescending(p => p.DistanceTo(ViewUtils.ProjectOnto(_smallestFacePlane, p.AsXYZ()).AsVector3())).FirstOrDefault();
                }
            }

            if (_flangeEndCoord == null)
            {
                // Last fallback: the first sorted connector, used when neither the pipe search nor
                // the face search gave an end.
                _flangeEndCoord = _sortedFlangeConnectorDatas.FirstOrDefault()?.VectorCoordinate;
            }

            if (_flangeEndCoord == null)
            {
                //This means we haven't found any connectorDatas. return empty list.
                return list;
            }

            //Find closest connector to calculated flange end, then create the reference for that connector as the main one.
            var _sortedFlangeConnector = _sortedFlangeConnectorDatas.OrderBy(p => p.VectorCoordinate.DistanceTo(_flangeEndCoord ?? System.Numerics.Vector3.Zero)).FirstOrDefault();

            //Retrieve or add the reference point to match the flange connectorData
            var _refPoint = this.GetReferencePoint(ExistingReferencePoints, BIMProElement, _sortedFlangeConnector.Id,
                _sortedFlangeConnector.VectorCoordinate.AsXYZ());
            var _newDimRef = new DimensionableReference_Revit(BIMProElement){DimensionableBPE_Builder = nameof(DimensionableBPE_Flange_Family_Revit)};
            _newDimRef.ReferencePoint = _refPoint;
            _newDimRef.Coord = _sortedFlangeConnector.VectorCoordinate.AsXYZ();

            // The shape has to be set from the connector before the size, because width, height or
            // diameter are applied according to that shape.
            Dimensions.Engine.DimensionableBIMProElements.IDimensionableBIMProElement.parseShapeFromConnectorShape(_newDimRef, _sortedFlangeConnector);
            SetReferenceWidthHeightOrDiameterByShape(_newDimRef, _sortedFlangeConnector);

            if (_newDimRef != null)
                list.Add(_newDimRef);

            return list;
        }
    }

    /// <summary>
    /// Class for Hanger BIMProElements
    /// </summary>
    internal class DimensionableBPE_Hanger_Family_Revit : IDimensionableBIMProElement_Hanger, IDimensionableBIMProElement_Revit
    {
        /// <summary>
        /// Gets or sets the FabPro Object
        /// </summary>
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        /// <inheritdoc />
        public bool AddReferencePointsIfNeeded { get; }

        /// <summary>
        /// Gets or sets the reference Family <see cref="FamilyInstance"/> for <see cref="DimensionableBPE_Hanger_Family_Revit"/>
        /// </summary>
        public FamilyInstance Hanger { get; set; }

        /// <summary>
        /// Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family) 
        /// </summary>
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        /// <summary>
        /// Internal Ctor for DimensionableBPE_Hanger_Family_Revit
        /// </summary>
        /// <param name="bimProElement">The <see cref="BIMProElement_Revit"/> object that contains this Hanger</param>
        /// <param name="existingReferencePoints">Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family)</param>
        internal DimensionableBPE_Hanger_Family_Revit(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance> existingReferencePoints) : base(bimProElement)
        {
            ExistingReferencePoints = existingReferencePoints;
            Hanger = bimProElement.Element as FamilyInstance;
        }

        /// <inheritdoc />
        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var list = new List<IDimensionableReference>();

            // A primary connector is preferred and the first sorted connector is the fallback.
            // With no connectors this is null and an empty list is returned.
            var _closestConnector = SortedConnectors.FirstOrDefault(x => x?.IsPrimary == true) ??
                                    SortedConnectors.FirstOrDefault();
            if (_closestConnector == null)
                return list;

            //Retrieve or add the reference point to match the hanger connectorData
            var _refPoint = this.GetReferencePoint(ExistingReferencePoints, BIMProElement, _closestConnector.Id, _closestConnector.VectorCoordinate.AsXYZ());
            var _newDimRef = new DimensionableReference_Revit(BIMProElement){DimensionableBPE_Builder = nameof(DimensionableBPE_Hanger_Family_Revit)};
            _newDimRef.ReferencePoint = _refPoint;
            _newDimRef.Coord = _closestConnector.VectorCoordinate.AsXYZ();

            Dimensions.Engine.DimensionableBIMProElements.IDimensionableBIMProElement.parseShapeFromConnectorShape(_newDimRef, _closestConnector);
            SetReferenceWidthHeightOrDiameterByShape(_newDimRef, _closestConnector);

            if (_newDimRef != null)
                list.Add(_newDimRef);

            return list;
        }
    }

    /// <summary>
    /// Class for Offset BIMProElements
    /// </summary>
    internal class DimensionableBPE_Offset_Family_Revit : IDimensionableBIMProElement_Offset, IDimensionableBIMProElement_Revit
    {
        /// <summary>
        /// Gets or sets the FabPro Object
        /// </summary>
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        /// <inheritdoc />
        public bool AddReferencePointsIfNeeded { get; }

        /// <summary>
        /// Gets or sets the reference Family <see cref="FamilyInstance"/> for <see cref="DimensionableBPE_Offset_Family_Revit"/>
        /// </summary>
        public FamilyInstance Offset { get; set; }

        /// <summary>
        /// Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family) 
        /// </summary>
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        /// <summary>
        /// Internal Ctor for DimensionableBPE_Offset_Family_Revit
        /// </summary>
        /// <param name="bimProElement">The <see cref="BIMProElement_Revit"/> object that contains this Offset</param>
        /// <param name="existingReferencePoints">Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family)</param>
        internal DimensionableBPE_Offset_Family_Revit(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance> existingReferencePoints) : base(bimProElement)
        {
            ExistingReferencePoints = existingReferencePoints;
            Offset = bimProElement.Element as FamilyInstance;
        }

        /// <inheritdoc />
        public override List<IDimensionableReference> GetDimensionReferences()
        {
            // Offsets give no dimension references, so callers always get an empty list for them.
            return new List<IDimensionableReference>();
        }
    }

    /// <summary>
    /// Class for Straight BIMProElements
    /// </summary>
    internal class DimensionableBPE_Straight_Family_Revit : IDimensionableBIMProElement_Straight, IDimensionableBIMProElement_Revit
    {
        /// <summary>
        /// Gets or sets the FabPro Object
        /// </summary>
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        /// <inheritdoc />
        public bool AddReferencePointsIfNeeded { get; }

        /// <summary>
        /// Gets or sets the reference Family <see cref="FamilyInstance"/> for <see cref="DimensionableBPE_Straight_Family_Revit"/>
        /// </summary>
        public FamilyInstance Straight { get; set; }

        /// <summary>
        /// Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family) 
        /// </summary>
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        /// <summary>
        /// Internal Ctor for DimensionableBPE_Straight_Family_Revit
        /// </summary>
        /// <param name="bimProElement">The <see cref="BIMProElement_Revit"/> object that contains this Straight</param>
        /// <param name="existingReferencePoints">Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family)</param>
        /// <param name="addReferencePointsIfNeeded">Whether to add any reference point <see cref="FamilyInstance"/> if needed</param>
        internal DimensionableBPE_Straight_Family_Revit(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance> existingReferencePoints, bool addReferencePointsIfNeeded) : base(bimProElement)
        {
            ExistingReferencePoints = existingReferencePoints;
            AddReferencePointsIfNeeded = addReferencePointsIfNeeded;
            Straight = bimProElement.Element as FamilyInstance;
        }

        /// <inheritdoc />
        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var list = new List<IDimensionableReference>();
            
            /*Modus Operendi: default point is on the first connector of the family
             * we have to find the closest connector to this default point, add this as the closest connector list
             * grab the references from this and only this connector.
             * Then, from the remain rest of the connectors, grab the ONE connector that's closest to the closest connector we in the list, add that to the list
             * grab the references from the second connector and only the second connector.
             */
            var _firstInputPoint = SortedConnectors.FirstOrDefault(conn => conn.RevitConnectorType != RevitConnectorType.Curve)?.VectorCoordinate ?? Vector3.Zero;

            ConnectorData _closestFirst = null;
            ConnectorData _closestSecond = null;
            
            //determine the 2 closest elements
            foreach (var _connectorData in SortedConnectors)
            {
                // Connectors with an invalid shape can carry no size, so they are never chosen.
                if (_connectorData.Shape == ConnectorShape.Invalid.ToString())
                    continue;

                if(_closestFirst == null)
                    _closestFirst = _connectorData;
                else if(_closestFirst.VectorCoordinate.DistanceTo(_firstInputPoint) <= _connectorData.VectorCoordinate.DistanceTo(_firstInputPoint))
                {
                    // Of the farther connectors, the nearest one is kept as second.
                    if (_closestSecond == null || _connectorData.VectorCoordinate.DistanceTo(_firstInputPoint) < _closestSecond.VectorCoordinate.DistanceTo(_firstInputPoint))
                        _closestSecond = _connectorData;
                }
                else
                {
                    // A new nearest connector moves the old first down to second, so both slots
                    // stay filled once two valid connectors have been seen.
                    _closestSecond = _closestFirst;
                    _closestFirst = _connectorData;
                }
            }

            if (_closestFirst != null)
            {
                // Each reference is built from its own connector only, so the two ends of the
                // straight are dimensioned separately.
                list.Add(getDimensionableReference_RevitByConnector(Straight, _closestFirst, ExistingReferencePoints));
            }

            if (_closestSecond != null)
            {
                list.Add(getDimensionableReference_RevitByConnector(Straight, _closestSecond, ExistingReferencePoints));
            }

            return list;
        }

        
        /// <summary>
        /// Builds one reference for a single connector, fetching or creating its reference point,
        /// then setting the shape and size from that connector.
        /// </summary>
        private DimensionableReference_Revit getDimensionableReference_RevitByConnector(FamilyInstance straight, ConnectorData connector, Dictionary<string, FamilyInstance> existingReferencePoints)
        {
            var _refPoint = this.GetReferencePoint(existingReferencePoints, BIMProElement, connector.Id, connector.VectorCoordinate.AsXYZ());
            var _newDimRef = new DimensionableReference_Revit(BIMProElement){DimensionableBPE_Builder = nameof(DimensionableBPE_Straight_Family_Revit)};
            _newDimRef.ReferencePoint = _refPoint;
            _newDimRef.Coord = connector.VectorCoordinate.AsXYZ();

            Dimensions.Engine.DimensionableBIMProElements.IDimensionableBIMProElement.parseShapeFromConnectorShape(_newDimRef, connector);
            SetReferenceWidthHeightOrDiameterByShape(_newDimRef, connector);

            return _newDimRef;
        }
    }

    /// <summary>
    /// Class for Tap BIMProElements
    /// </summary>
    internal class DimensionableBPE_Tap_Family_Revit : IDimensionableBIMProElement_Tap, IDimensionableBIMProElement_Revit
    {
        /// <summary>
        /// Gets or sets the FabPro Object
        /// </summary>
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        /// <inheritdoc />
        public bool AddReferencePointsIfNeeded { get; }

        /// <summary>
        /// Gets or sets the reference Family <see cref="FamilyInstance"/> for <see cref="DimensionableBPE_Tap_Family_Revit"/>
        /// </summary>
        public FamilyInstance Tap { get; set; }

        /// <summary>
        /// Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family) 
        /// </summary>
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        /// <summary>
        /// Internal Ctor for DimensionableBPE_Tap_Family_Revit
        /// </summary>
        /// <param name="bimProElement">The <see cref="BIMProElement_Revit"/> object that contains this Tap</param>
        /// <param name="existingReferencePoints">Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family)</param>
        /// <param name="addReferencePointsIfNeeded">Whether to add any reference point <see cref="FamilyInstance"/> if needed</param>
        internal DimensionableBPE_Tap_Family_Revit(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance> existingReferencePoints, bool addReferencePointsIfNeeded) : base(bimProElement)
        {
            ExistingReferencePoints = existingReferencePoints;
            AddReferencePointsIfNeeded = addReferencePointsIfNeeded;
            Tap = bimProElement.Element as FamilyInstance;
        }

        /// <inheritdoc />
        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var list = new List<IDimensionableReference>();

            // Only Revit-backed connectors carry the native connector that is needed for AllRefs.
            // If no primary connector is found this is null and an empty list is returned.
            var _tapEndRevitConnector = SortedConnectors.OfType<ConnectorData_Revit>().FirstOrDefault(p => p?.IsPrimary == true)?.Connector; 
            if (_tapEndRevitConnector == null)
                return list;

            var _center = _tapEndRevitConnector.Origin;
            // When the tap is joined to a pipe or duct, the dimension point moves onto the host
            // curve's centre line so the tap is measured along the run. Otherwise it stays at the
            // tap connector's origin.
            foreach (Connector _referencedConnector in _tapEndRevitConnector.AllRefs)
            {
                if (_referencedConnector.ConnectorType == ConnectorType.Curve)
                {
                    if (_referencedConnector.Owner is MEPCurve _mepCurve)
                    {
                        if (_mepCurve.Location is LocationCurve _loc)
                        {
                            // Only the first curve connector with a location curve is used. Any
                            // later ones are ignored because the loop breaks here.
                            _center = _loc.Curve.Project(_tapEndRevitConnector.Origin).XYZPoint;
                            break;
                        }
                    }
                }
            }

            // The reference point stays keyed by the tap connector's id even though it is placed
            // at the projected centre, so it can be found again on later runs.
            var _refPoint = this.GetReferencePoint(ExistingReferencePoints, BIMProElement, _tapEndRevitConnector.Id, _center);
            var _newDimRef = new DimensionableReference_Revit(BIMProElement){DimensionableBPE_Builder = nameof(DimensionableBPE_Tap_Family_Revit)};
            _newDimRef.ReferencePoint = _refPoint;
            _newDimRef.Coord = _center;

            // The shape and size come from the first sorted connector, which may not be the
            // primary tap connector used for the position.
            var _closestConnector = SortedConnectors.FirstOrDefault();
            Dimensions.Engine.DimensionableBIMProElements.IDimensionableBIMProElement.parseShapeFromConnectorShape(_newDimRef, _closestConnector);
            SetReferenceWidthHeightOrDiameterByShape(_newDimRef, _closestConnector);
            if (_newDimRef != null)
                list.Add(_newDimRef);

            return list;
        }
    }

    /// <summary>
    /// Class for Straight revit <see cref="MEPCurve"/> BIMProElements
    /// </summary>
    internal class DimensionableBPE_Straight_MEPCurve_Revit : IDimensionableBIMProElement_Straight, IDimensionableBIMProElement_Revit
    {
        /// <summary>
        /// Gets or sets the FabPro Object
        /// </summary>
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        /// <inheritdoc />
        public bool AddReferencePointsIfNeeded { get; }

        /// <summary>
        /// Gets or Sets the Straight <see cref="MEPCurve"/> element
        /// </summary>
        public MEPCurve Straight { get; set; }

        /// <summary>
        /// Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family) 
        /// </summary>
        public Dictionary<string, FamilyInstance> ExistingReferencePoints { get; } = new Dictionary<string, FamilyInstance>();

        /// <summary>
        /// Internal Ctor for DimensionableBPE_Straight_MEPCurve_Revit
        /// </summary>
        /// <param name="bimProElement">The <see cref="BIMProElement_Revit"/> object that contains this Straight</param>
        /// <param name="existingReferencePoints">Dictionary keyed on hostconnectorId with any <see cref="FamilyInstance"/> that matches that hosting Connector (i.e. Refpoint in Revit Family)</param>
        /// <param name="addReferencePointsIfNeeded">Whether to add any reference point <see cref="FamilyInstance"/> if needed</param>
        internal DimensionableBPE_Straight_MEPCurve_Revit(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance> existingReferencePoints, bool addReferencePointsIfNeeded) : base(bimProElement)
        {
            ExistingReferencePoints = existingReferencePoints;
            AddReferencePointsIfNeeded = addReferencePointsIfNeeded;
            Straight = bimProElement.Element as MEPCurve;
        }

        /// <inheritdoc />
        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var list = new List<IDimensionableReference>();

            /*Modus Operendi: default point is on the first connector of the curve
             * we have to find the closest connector to this default point, add this as the closest connector list
             * Then, from the remain rest of the connectors, grab the ONE connector that's closest to the closest connector we in the list, add that to the list
             */
            var firstInputPoint = SortedConnectors?.FirstOrDefault(conn => conn.RevitConnectorType != RevitConnectorType.Curve)?.VectorCoordinate ?? Vector3.Zero;

            //Set the default 2 closest Connectors
            ConnectorData closestFirst = null;
            ConnectorData closestSecond = null;

            //determine the 2 closest elements
            foreach (var connectorData in SortedConnectors.Where(conn => conn.RevitConnectorType != RevitConnectorType.Curve))
            {
                if (closestFirst == null)
                    closestFirst = connectorData;
                else if (closestFirst.VectorCoordinate.DistanceTo(firstInputPoint) <= connectorData.VectorCoordinate.DistanceTo(firstInputPoint))
                {
                    closestSecond = connectorData;
                }
                else
                {
                    closestSecond = closestFirst;
                    closestFirst = connectorData;
                }
            }

            //Add references based on the 2 closest connector datas
            if (closestFirst != null)
            {
                list.Add(getDimensionableReference_RevitByConnector(Straight, closestFirst, ExistingReferencePoints));
            }

            if (closestSecond != null)
            {
                list.Add(getDimensionableReference_RevitByConnector(Straight, closestSecond, ExistingReferencePoints));
            }

            return list;
        }

        /// <summary>
        /// Builds one reference for a single curve end connector, with the point, shape and size
        /// all taken from that connector.
        /// </summary>
        private DimensionableReference_Revit getDimensionableReference_RevitByConnector(MEPCurve straight, ConnectorData connector, Dictionary<string, FamilyInstance> existingReferencePoints)
        {
            var refPoint = this.GetReferencePoint(existingReferencePoints, BIMProElement, connector.Id, connector.VectorCoordinate.AsXYZ());
            var newDimRef = new DimensionableReference_Revit(BIMProElement){DimensionableBPE_Builder = nameof(DimensionableBPE_Straight_MEPCurve_Revit)};
            newDimRef.ReferencePoint = refPoint;
            newDimRef.Coord = connector.VectorCoordinate.AsXYZ();

            Dimensions.Engine.DimensionableBIMProElements.IDimensionableBIMProElement.parseShapeFromConnectorShape(newDimRef, connector);
            SetReferenceWidthHeightOrDiameterByShape(newDimRef, connector);

            return newDimRef;
        }
    }
}
