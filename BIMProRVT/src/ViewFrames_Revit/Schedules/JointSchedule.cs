/*
 * Builds the joint-tracking schedule for a fabrication spool and places it on a spool sheet.
 * CreateSchedule picks a category-based or a name-based ScheduleManager, depending on whether the
 * assembly holds fabrication pipework. It then applies the view template named in the settings;
 * when none resolves, it sets up the title, headers, a hidden display filter and the columns from
 * createColumns and getColumns itself. Finally it places the instance on the sheet, works out its
 * position from the sheet grid and registers it with the grid.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ViewFrames.Schedules;
using ViewFrames_Revit.Sheets;
using ViewFrames.Sheets;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Schedules
{
    internal class JointSchedule : BIMProSchedule
    {
        public JointSchedule()
            : base()
        {
        }
        public void CreateSchedule(
            Document currentDocument,
            SpoolSheetSettings settings,
            ViewSheet sheet,
            BIMProSheetGrid sheetGrid,
            AssemblyInstance spool,
            ElementId viewTemplateId)
        {
            bool containsPipePart = false;
            // Stops at the first member in the fabrication pipework category, since one such
            // member is enough to choose the category-filtered manager below.
            foreach (ElementId memberID in spool.GetMemberIds())
            {
                Element element = spool.Document.GetElement(memberID);
                if (element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationPipework)
                {
                    containsPipePart = true;
                    break;
                }
            }

            var manager = default(ScheduleManager);
            if (containsPipePart)
                manager = new ScheduleManager(
                    currentDocument,
                    "Joint Tracking",
                    spool,
                    BuiltInCategory.OST_FabricationPipework);
            else
                manager = new ScheduleManager(
                    currentDocument,
                    "Joint Tracking",
                    spool.Name,
                    spool);
            Schedule = manager.GetViewSchedule(currentDocument);

            // "<None>" means no template. A name that matches no schedule template clears the
            // template id, which sends the code into the manual setup below.
            if (settings.JointTrackingViewTemplateName != "<None>")
            {
                var viewSpoolTrackingTemplate = ViewUtils.GetViewScheduleTemplates(currentDocument)
                    .FirstOrDefault(p => p.Name == settings.JointTrackingViewTemplateName);
                if (viewSpoolTrackingTemplate == null)
                    Schedule.ViewTemplateId = ElementId.InvalidElementId;
                else
                    Schedule.ViewTemplateId = viewSpoolTrackingTemplate.Id;
            }
            // Reached when a named template was missing, and also when "<None>" was chosen and the
            // manager's schedule has no template; an applied template is left to supply fields and
            // formatting.
            if (Schedule.ViewTemplateId == ElementId.InvalidElementId)
            {
                manager.SetShowTitle(true);
                manager.SetShowHeaders(true);

                // This hidden column exists only to filter on: the filter below keeps rows whose
                // FpDisplayJoint value equals 1, so joints with any other value are left out.
                var filterField = manager.AppendInstanceParameterField(
                    currentDocument,
                    KeyDefs.BIMPro.FpDisplayJoint.ParameterName,
                    "",
                    isHidden: true,
                    horizontalAlignment: ScheduleHorizontalAlignment.Left,
                    width: 1);
                manager.AppendFilter(filterField, ScheduleFilterType.Equal, 1);

                createColumns(manager, currentDocument, getColumns());

                manager.SetTitleSizeAndTitleRowHeight(currentDocument, 0.032, true, 0.064);
            }

            // Logic for sheet placement
            ScheduleInstance = ScheduleSheetInstance.Create(currentDocument, sheet.Id, manager.GetViewSchedule(currentDocument).Id, XYZ.Zero);
            // Regenerates after a template was requested, so the placed instance reflects it
            // before SheetElementDefinition below reads it.
            if (settings.JointTrackingViewTemplateName != "<None>")
            {
                currentDocument.Regenerate();
            }

            this.ScheduleDefinition = new SheetElementDefinition(sheet, sheetGrid, settings.JointTrackingLocation, ScheduleInstance);
            var newPoint = XYZ.Zero;

            // With SheetPositionType.None the instance stays at the sheet origin and BottomLeft is
            // not set.
            if (settings.JointTrackingLocation != SheetPositionType.None)
            {
                newPoint = ScheduleDefinition.GetInsertionPoint();
                newPoint = ScheduleDefinition.AdjustScheduleInsertionPointForOverlaps(newPoint);
                newPoint = ScheduleDefinition.AlignToSheetElementAbove(newPoint);
                // newPoint is treated as the top-left corner, so BottomLeft drops by the schedule
                // height: a point at y 0.5 with height 0.1 gives a bottom-left y of 0.4.
                ScheduleDefinition.BottomLeft = newPoint.Subtract(new XYZ(0, ScheduleDefinition.Height, 0));
            }

            // ScheduleInstance.Point receives the same computed point, or the origin when no
            // position was requested.
            sheetGrid.AssignContents(ScheduleDefinition);
            ScheduleInstance.Point = newPoint;
        }

        /// <summary>
        /// Adds the tag field first, then one field per listed column in list order; Tag has no
        /// case in the switch, so it adds nothing twice.
        /// </summary>
        private void createColumns(ScheduleManager scheduleManager, Document currentDocument, List<JointColumns> columns)
        {
            var tagField = scheduleManager.AppendInstanceParameterField(
                currentDocument,
                KeyDefs.BIMPro.FpJointTag.ParameterName,
                "Tag#",
                horizontalAlignment: ScheduleHorizontalAlignment.Center,
                width: 0.5);
            foreach (var column in columns)
            {
                switch (column)
                {
                    case JointColumns.Size:
                        scheduleManager.AppendInstanceParameterField(
                            currentDocument,
                            KeyDefs.BIMPro.FpJointSize.ParameterName,
                            "Size",
                            horizontalAlignment: ScheduleHorizontalAlignment.Center,
                            width: 1);
                        break;
                    // Quantity reads the parameter named "Count" and shows it under the header
                    // "Qty".
                    case JointColumns.Quantity:
                        scheduleManager.AppendInstanceParameterField(
                            currentDocument,
                            "Count",
                            "Qty",
                            horizontalAlignment: ScheduleHorizontalAlignment.Center,
                            width: 0.5);
                        break;
                    case JointColumns.Description:
                        scheduleManager.AppendInstanceParameterField(
                            currentDocument,
                            KeyDefs.BIMPro.FpJointDescription.ParameterName,
                            "Description",
                            horizontalAlignment: ScheduleHorizontalAlignment.Left,
                            width: 2.5);
                        break;
                    case JointColumns.Material:
                        scheduleManager.AppendInstanceParameterField(
                            currentDocument,
                            KeyDefs.BIMPro.FpJointMaterialName.ParameterName,
                            "Material",
                            horizontalAlignment: ScheduleHorizontalAlignment.Center,
                            width: 1.5);
                        break;
                }
            }
            // Itemized output gives each joint its own row, and the tag field sets the row order.
            this.Schedule.Definition.IsItemized = true;
            scheduleManager.AppendSortGroupField(tagField);
        }
        /// <summary>
        /// This list sets the column order after the tag: Qty, Size, Description, Material.
        /// </summary>
        private List<JointColumns> getColumns()
        {
            return new List<JointColumns>()
            {
                JointColumns.Tag,
                JointColumns.Quantity,
                JointColumns.Size,
                JointColumns.Description,
                JointColumns.Material
            };
        }
    }
}
