/*
 * Holds every exported IBeam handler and dispatches beam requests to them. First it narrows the
 * handlers by whether the element has a location curve and a swept profile. Then it tries them in
 * collection order, and the first handler whose result type is not None wins. The single shared
 * instance is built once from the composition container; strut requests go to the handler whose
 * BeamType matches the earlier result.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.Beams;
using DirectShapeControl.Model.Composition;
using DirectShapeModel;
using DirectShapeModel.Enums;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Geometry.BeamsLogic.BeamsManagement
{
    public class BeamsLogicManager
    {
        /// <summary>
        /// Set lazily by GetInstance and reused afterwards, so handlers exported later are not
        /// picked up.
        /// </summary>
        private static BeamsLogicManager instance;

        private IEnumerable<IBeam> Beams { get; }

        /// <summary>
        /// Protected, so code outside the class and its subclasses must go through GetInstance.
        /// </summary>
        protected BeamsLogicManager(IEnumerable<IBeam> beams)
        {
            Beams = beams;
        }

        public BeamTypes GetBeamType(Document hostDoc, Element element, Line locationLine)
        {
            foreach (var beam in GetBeamsLogicListBaseOnElement(element))
            {
                try
                {
                    // An exception from one handler only skips that handler; later handlers are
                    // still tried.
                    var type = beam.GetBeamType(hostDoc, element, locationLine);

                    if (type != BeamTypes.None)
                        return type;

                }
                catch
                {
                    continue;
                }
            }
            return BeamTypes.None;
        }


        public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            // Looks up the handler by the type stored in the result rather than by re-filtering
            // the element. No matching handler gives a strut of 0.
            var beam = Beams.FirstOrDefault(b => b.BeamType == clampAttachInfo.BeamType);

            if (beam == null)
                return 0;

            return beam.GetAdditionalStrut(clampAttachInfo, delta, areDirectionsAligned);
        }

        public ClampCalculationResult GetClampCalculationInfo(Document hostDoc,XYZ position, Element beamElement, bool topOfBeam, Transform transform, bool ignoreSouthEastDirection, Line pipeLine, XYZ selectionPoint = null, bool dockablePanelFlag = false, SideTopClampAttachment sideTopClampAttachment = SideTopClampAttachment.None)
        {
            var beamsLogic = GetBeamsLogicListBaseOnElement(beamElement);

            var inputData = new ClampCalculationInputData(hostDoc, position, beamElement, topOfBeam, transform, ignoreSouthEastDirection, pipeLine, selectionPoint, dockablePanelFlag, sideTopClampAttachment);

            foreach (var beam in beamsLogic)
            {
                try
                {
                    // Every handler receives the same input object.
                    var beamResult = beam.GetBeamGeometry(inputData);

                    if (beamResult.BeamType != BeamTypes.None)
                        return beamResult;

                }
                catch
                {
                    // Here an exception ends the search, and the default result is returned even
                    // if later handlers might match.
                    break;
                }
            }
            return new ClampCalculationResult();
        }

        public static BeamsLogicManager GetInstance()
            => instance ?? (instance = new BeamsLogicManager(Composition.CompositionContainer.GetExportedValues<IBeam>().ToList()));

        private List<IBeam> GetBeamsLogicListBaseOnElement(Element element)
        {
            if (element == null)
                return new List<IBeam>();

            bool locationCurveCheck = element.Location is LocationCurve;
            bool sweptProfileCheck = element is FamilyInstance fi && fi.HasSweptProfile();

            // Location curve plus swept profile keeps only handlers that need a swept profile.
            // Location curve without one keeps handlers that don't need it. No location curve
            // keeps only handlers that need neither.
            return Beams.Where(b => locationCurveCheck ? sweptProfileCheck ? b.SweptProfileRequired : !b.SweptProfileRequired : !b.SweptProfileRequired && !b.LocationCurveRequired).ToList();
        }
    }
}
