/*
 * Assigns MEP elements to a hanger and removes them again through ReassignService objects. The
 * services are loaded once from the composition container and shared by every controller. Setting
 * Hanger picks the service whose AssignmentType matches the hanger's stored properties, and that
 * service then does the work for Assign and Dissociate. Because the services are static, a later
 * controller that uses the same service replaces its Hanger for everyone holding it.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Utils.Controllers.Services;
using DirectShapeControl.Utils.Updaters.Managers;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils.Controllers
{
    internal class ReassignGalrinixController
    {
        private static readonly IEnumerable<ReassignService> _reassignServices;

        protected ReassignService _reassignService;


        public DirectShape Hanger
        {
            get => _reassignService.Hanger;
            private set
            {
                // The hanger's stored settings choose the service, and the chosen service keeps
                // the hanger for the Assign and Unassign calls that follow.
                _reassignService = _reassignServices.FirstOrDefault(rs => rs.AssignmentType == HangerParametersUtils.GetHangerProperties(value).AssignmentType);
                _reassignService.Hanger = value;
            }
        }
        static ReassignGalrinixController()
        {
            _reassignServices = Composition.CompositionContainer.GetExportedValues<ReassignService>().ToList();
        }

        public ReassignGalrinixController(DirectShape hanger)
        {
            Hanger = hanger;
        }

        public static void ShowLastErrors()
        {
            foreach (var reassignService in _reassignServices)
            {
                if (reassignService.Errors.Any())
                {
                    Autodesk.Revit.UI.TaskDialog.Show("Errors", string.Join("\n", reassignService.Errors));
                }
                // Each service's cache is cleared whether or not it had errors to show.
                reassignService.ClearCache();
            }
        }

        public ReassignResult Assign(IEnumerable<Element> galrinix)
        {
            HangerManager.ForceRunUpdate();
            foreach (Element mep in galrinix)
            {
                // Processing stops at the first result that is not Success and returns that
                // result. Elements before it have already been passed to the service, and an empty
                // sequence returns Success.
                var res = _reassignService.Assign(mep);
                if (res != ReassignResult.Success)
                {
                    return res;
                }
            }
            return ReassignResult.Success;
        }
        public ReassignResult Dissociate(IEnumerable<Element> galrinix)
        {
            HangerManager.ForceRunUpdate();
            foreach (Element mep in galrinix)
            {

                var res = _reassignService.Unassign(mep);
                if (res != ReassignResult.Success)
                {
                    return res;
                }
            }
            return ReassignResult.Success;
        }
    }
}
