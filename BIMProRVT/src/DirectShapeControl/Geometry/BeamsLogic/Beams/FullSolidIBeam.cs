using NLog;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Maths;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Geometry.BeamsLogic.Beams
{
    /// <summary>
    /// The MEF export places this class among the IBeam values that BeamsLogicManager.GetInstance
    /// pulls from the composition container.
    /// </summary>
    [Export(typeof(IBeam))]
    public class FullSolidIBeam : BeamIType, IBeam
    {
        /// <summary>
        /// With both flags false, the manager offers this handler for elements with no location
        /// curve, and for elements with a location curve but no swept profile; it skips elements
        /// that have both.
        /// </summary>
        public bool LocationCurveRequired => false;

        public bool SweptProfileRequired => false;

        public BeamTypes BeamType => BeamTypes.IType;

        public ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData)
        { 
            // A missing element or unmatched geometry yields a default result, which the manager
            // does not accept as a match.
            if (inputData.BeamElement == null)
                return new ClampCalculationResult();

            var geometryData = GetGeometry(inputData.HostDoc, inputData.BeamElement);

            if (!geometryData.HasValue)
                return new ClampCalculationResult();

            double beamWidth = geometryData.Value.width;
            Line profileLine = null;
            Line bottomLine = null;

            // Both line pairs are mapped into host-document coordinates before any point
            // arithmetic, so every later point lies in one coordinate system.
            var topLinesConvertedToHostCoords = BeamUtils.ConvertLinkedLinesToHostCoordinates(inputData.HostDoc, inputData.BeamElement, geometryData.Value.topLines);
            var bottomLinesConvertedToHostCoords = BeamUtils.ConvertLinkedLinesToHostCoordinates(inputData.HostDoc, inputData.BeamElement, geometryData.Value.bottomLines);


            // Top lines are used only for a top-of-beam clamp with a non-Center side; bottom
            // placement and Center use the bottom pair. Indexes 0 and 1 always exist because
            // GetGeometry adds exactly two lines to each list.
            if (inputData.TopOfBeam && inputData.SideTopClampAttachment != SideTopClampAttachment.Center)
            {  
                profileLine = topLinesConvertedToHostCoords[0];
                bottomLine = topLinesConvertedToHostCoords[1];
            }           
            else
            {
                profileLine = bottomLinesConvertedToHostCoords[0];
                bottomLine = bottomLinesConvertedToHostCoords[1]; 
            }

            // A negative dot product means the lines run opposite ways. Reversing the second line
            // pairs start with start and end with end, so the averaged midline below does not
            // collapse toward a point.
            if (profileLine.Direction.Normalize().DotProduct(bottomLine.Direction.Normalize()) < 0)
                bottomLine = Line.CreateBound(bottomLine.GetEndPoint(1), bottomLine.GetEndPoint(0));

            // Averaging matching endpoints gives the centre line between the pair:
            // (0,0,0)-(10,0,0) and (0,1,0)-(10,1,0) give (0,0.5,0)-(10,0.5,0).
            var profileStartPoint = (profileLine.GetEndPoint(0) + bottomLine.GetEndPoint(0)) / 2;
            var profileEndPoint = (profileLine.GetEndPoint(1) + bottomLine.GetEndPoint(1)) / 2;
            var profLine = Line.CreateBound(profileStartPoint, profileEndPoint);

            // The midline goes in the last Line argument, after the two face lines.
            return GetClampCalculationInfo(profileLine, bottomLine, beamWidth, profLine, inputData);
        }

        public BeamTypes GetBeamType(Document doc, Element element, Line locationLine)
        {
            // Classification is just whether the face test succeeds; the location line is not
            // used.
            var check = GetGeometry(doc, element);

            return check.HasValue ? BeamType : BeamTypes.None;
        }

        public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            return GetAdditionalStrutBaseOnClampCalculations(clampAttachInfo, delta, areDirectionsAligned);
        }

        /// <summary>
        /// Returns null unless the top and bottom face sets each hold two faces of matching area.
        /// On success each list holds one line per face, first face first.
        /// </summary>
        private (List<Line> topLines, List<Line> bottomLines, double width)? GetGeometry(Document hostDoc, Element beamElement)
        {
            // This is an absolute tolerance on face area, not a relative one.
            double feetTolerance = 0.001;

            var  solidFaces = BeamUtils.GetTopAndBottomBeamFaces(hostDoc, beamElement);

            if (!solidFaces.HasValue)
                return null;

            var topFaces = solidFaces.Value.topFaces;
            var bottomFaces = solidFaces.Value.bottomFaces;

            List<Line> topLines = new List<Line>();
            List<Line> bottomLines = new List<Line>();

            if (topFaces.Count != 2 || bottomFaces.Count != 2)
                return null;

            var firstTopFace = topFaces.FirstOrDefault();
            var secondTopFace = topFaces.LastOrDefault();
            var firstBottomFace = bottomFaces.FirstOrDefault();
            var secondBottomFace = bottomFaces.LastOrDefault();

            if (firstTopFace.Area.IsAlmostEqualTo(secondTopFace.Area, feetTolerance)
                && firstBottomFace.Area.IsAlmostEqualTo(secondBottomFace.Area, feetTolerance))
            {
                // The width is the shortest edge of the first top face. For a 0.5 by 20 face that
                // gives 0.5.
                var width = BeamUtils.GetLinesFromFace(firstTopFace).OrderBy(c => c.Length).First().Length;

                // Each face contributes the line its helper returns: the longest edge with maximum
                // Z.
                var firstTopFaceLine = BeamUtils.GetLongestLineWithMaxZFormFace(firstTopFace);
                var secondTopFaceLine = BeamUtils.GetLongestLineWithMaxZFormFace(secondTopFace);
                var firstBottomFaceLine = BeamUtils.GetLongestLineWithMaxZFormFace(firstBottomFace);
                var secondBottomFaceLine = BeamUtils.GetLongestLineWithMaxZFormFace(secondBottomFace);

                topLines.Add(firstTopFaceLine);
                topLines.Add(secondTopFaceLine);
                bottomLines.Add(firstBottomFaceLine);
                bottomLines.Add(secondBottomFaceLine);
 
                return (topLines, bottomLines, width);
            }

            return null;
        }
    }
}
