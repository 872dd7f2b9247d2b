/*
 * Base for services that attach MEP elements to, or detach them from, the DirectShape held in
 * Hanger, which must be set before Assign or Unassign. Subclasses collect messages in errors,
 * exposed through Errors, and ClearCache empties them.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using System.Collections.Generic;

namespace DirectShapeControl.Utils.Controllers.Services
{
    internal abstract class ReassignService
    {
        protected List<string> errors;

        public abstract HangerAssignmentTypes AssignmentType { get; }

        public IEnumerable<string> Errors => errors;

        public DirectShape Hanger { get; set; }

        protected ReassignService()
        {
            errors = new List<string>();
        }

        public abstract ReassignResult Assign(Element mep);

        public abstract ReassignResult Unassign(Element mep);

        public virtual void ClearCache()
        {
            errors.Clear();
        }
    }
}
