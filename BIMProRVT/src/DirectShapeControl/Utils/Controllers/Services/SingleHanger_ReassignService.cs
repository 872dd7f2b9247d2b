/*
 * Reassigns a hanger that carries one MEP element, or detaches it from that element. Assign takes
 * the element of the clicked element's connected run nearest the hanger origin and makes it the
 * only MepIds entry. It then refreshes conditions and snapping, realigns the hanger when an
 * aligned transform is returned, and saves the settings. Unlike the multiple-element service, it
 * never groups by rules and both methods always return Success.
 */
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Model.Enums;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Traversal.Revit;
using Rules;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;

namespace DirectShapeControl.Utils.Controllers.Services
{
    [Export(typeof(ReassignService))]
    internal class SingleHanger_ReassignService : ReassignService
    {
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;

        public override ReassignResult Assign(Element mep)
        {
            var hangerPoint = HangerUtils.ExtractHangerTransform(Hanger).Origin;
            var nearestMep = Traversal.TraverseConnectedAlongRun(mep)
                .Where(p => p.GetLocationCurveLine() != null)
                .GetNearestByLocationCurve(hangerPoint, Transform.CreateTranslation(XYZ.Zero));

            var hangerSettings = Hanger.GetHangerProperties();
            var documentInfo = Hanger.GetDocumentInfo(hangerSettings);
            // Any previous element is replaced, not kept alongside the new one.
            hangerSettings.MepIds = new System.Collections.Generic.List<string> { nearestMep.UniqueId };
            hangerSettings = HangerUtils.RefreshConditionsSettings(Hanger, hangerSettings, new System.Collections.Generic.List<Element> { nearestMep });

            var manager = new HangerBuilderManager(
                documentInfo.HangerDocument,
                Hanger,
                hangerSettings
            );
            manager.RefreshSnappingProperties(hangerPoint, new System.Collections.Generic.List<Element> { nearestMep });
            var alignedTransform = manager.GetNewAlignedDirectShapeTransform(hangerPoint);
            if (alignedTransform != null)
            {
                HangerUtils.UpdateHanger(Hanger, alignedTransform);
            }

            Hanger.SetHangerProperties(hangerSettings);

            return ReassignResult.Success;
        }

        public override ReassignResult Unassign(Element mep)
        {
            var hangerSettings = Hanger.GetHangerProperties();
            // Only clears MepIds when the element belongs to this hanger; the hanger's placement
            // and the element's aligned properties are left as they are.
            if (hangerSettings.MepIds.Contains(mep.UniqueId))
            {
                hangerSettings.MepIds = new System.Collections.Generic.List<string>();
                Hanger.SetHangerProperties(hangerSettings);
            }
            return ReassignResult.Success;
        }
    }
}
