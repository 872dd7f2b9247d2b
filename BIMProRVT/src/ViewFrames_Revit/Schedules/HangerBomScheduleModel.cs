/*
 * Reduces a HangerBOMSchedule to its schedule name and its view template name, with "<None>" when
 * the template id resolves to no View.
 */
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Schedules
{
	class HangerBomScheduleModel
	{
		#region "Properties"
		public string ScheduleName { get; set; }
		public string ViewTemplateName { get; set; }

		#endregion "Properties"

		#region "Constructors"

		public HangerBomScheduleModel() { }

		internal HangerBomScheduleModel(HangerBOMSchedule hangerbomSchedule)
		{
			// Stays null if the schedule object or its Schedule is null.
			this.ScheduleName = hangerbomSchedule?.Schedule?.Name;

			// Null when any link in the chain is null or when the element is not a View.
			Autodesk.Revit.DB.View viewTemplate = hangerbomSchedule?.Schedule?.Document?.GetElement(hangerbomSchedule?.Schedule.ViewTemplateId) as Autodesk.Revit.DB.View;
			if (viewTemplate == null)
			{
				this.ViewTemplateName = "<None>";
				return;
			}

			this.ViewTemplateName = viewTemplate.Name;
		}

		#endregion "Constructors"
	}
}
