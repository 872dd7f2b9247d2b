/*
 * Builds an always-itemized cut-list schedule for one spool assembly, places it on a sheet and
 * positions it through the sheet grid, in the same sequence as the BOM builder. CreateSchedule
 * picks a ScheduleManager by variant, then either applies a view template or sets the title,
 * headers, filters and a fixed column list through createColumns and getColumns. The instance is
 * created at the sheet origin. It is moved only after SheetElementDefinition has computed its
 * point from CutListLocation and the grid has been given the definition.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using System.Collections.Generic;
using ViewFrames_Revit.Sheets;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Schedules
{
    class CutListSchedule : BIMProSchedule
    {
        #region "Constructors"

        public CutListSchedule() { }

        #endregion

        /// <summary>
        /// Needs an open Revit transaction. secondCutList selects the non-fabrication variant, in
        /// which hasFabPart and fabricationCategory are ignored.
        /// </summary>
        public void CreateSchedule(Document currentDocument, SpoolSheetSettings settings, ViewSheet sheet, BIMProSheetGrid sheetGrid, AssemblyInstance spool, bool hasFabPart, bool secondCutList, BuiltInCategory fabricationCategory, ElementId viewTemplateId)
        {
            ScheduleManager scheduleManager = null;
            // A first cut list with a fabrication part uses the category overload; the other two
            // cases use the spool-name overload and differ only in the name string.
            if (!secondCutList)
            {
                if (hasFabPart)
                {
                    scheduleManager = new ScheduleManager(currentDocument, "Cut List", spool, fabricationCategory);
                }
                else
                {
                    scheduleManager = new ScheduleManager(currentDocument, "Cut List", spool.Name, spool);
                }
            }
            else
            {
                scheduleManager = new ScheduleManager(currentDocument, "Cut List - Non Fab Parts", spool.Name, spool);
            }


            Schedule = scheduleManager.GetViewSchedule(currentDocument);

            XYZ insertionPt;
            // A valid template id skips every manual step in the else branch.
            if (viewTemplateId != ElementId.InvalidElementId)
            {
                this.Schedule.ViewTemplateId = viewTemplateId;
            }
            else
            {
                scheduleManager.SetShowTitle(true);
                scheduleManager.SetShowHeaders(true);
                if (secondCutList)
                {
                    // Same category exclusion as the second BOM: five NotEqual filters, which
                    // Revit combines with AND, drop rows in any of those categories.
                    ScheduleField pipeFields = scheduleManager.AppendInstanceParameterField(BuiltInParameter.ELEM_CATEGORY_PARAM, true, null);
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_FabricationContainment));
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_FabricationPipework));
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_FabricationDuctwork));
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_FabricationHangers));
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_GenericModel));
                }

                // Rows are kept only where FpDisplayCutsheet equals 1.
                ScheduleField bomFilterField = scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpDisplayCutsheet.ParameterName, "", true);
                scheduleManager.AppendFilter(bomFilterField, ScheduleFilterType.Equal, 1);

                createColumns(scheduleManager, currentDocument, this.getColumns());

                scheduleManager.SetTitleSizeAndTitleRowHeight(currentDocument, 0.032, true, 0.064);
            }

            // Created at the origin; its final point is set at the end of the method.
            ScheduleInstance = ScheduleSheetInstance.Create(currentDocument, sheet.Id, scheduleManager.GetViewSchedule(currentDocument).Id, XYZ.Zero);

            // Regenerated only when a template was applied, so the instance reflects the template
            // before SheetElementDefinition is built from it.
            if (viewTemplateId != ElementId.InvalidElementId)
            {
                currentDocument.Regenerate();
            }
            ScheduleDefinition = new SheetElementDefinition(sheet, sheetGrid, settings.CutListLocation, ScheduleInstance);

            insertionPt = XYZ.Zero;
            // With CutListLocation None the instance stays at the origin but is still registered
            // with the grid.
            if (settings.CutListLocation != SheetPositionType.None)
            {
                // Remember this for later in case the BOM table is rendered above the view grid.
                insertionPt = ScheduleDefinition.GetInsertionPoint();
                // Overlap adjustment runs before alignment, and each step starts from the previous
                // point.
                insertionPt = ScheduleDefinition.AdjustScheduleInsertionPointForOverlaps(insertionPt);
                insertionPt = ScheduleDefinition.AlignToSheetElementAbove(insertionPt);
                // BottomLeft is the insertion point lowered by Height; for example, (3, 4, 0) with
                // Height 1 gives (3, 3, 0).
                ScheduleDefinition.BottomLeft = insertionPt.Subtract(new XYZ(0, ScheduleDefinition.Height, 0));
            }

            // Grid assignment comes before the instance is moved.
            sheetGrid.AssignContents(ScheduleDefinition);
            ScheduleInstance.Point = insertionPt;
        }

        /// <summary>
        /// Unlike the BOM, the tag column gets no explicit width, there are no Quantity, Weight or
        /// Description cases, and rows are always itemized. Tag in the list has no case and adds
        /// nothing, because the tag field is already appended first.
        /// </summary>
        private void createColumns(ScheduleManager scheduleManager, Document currentDocument, List<ViewFrames.Schedules.ScheduleColumns> columns)
        {
            var tagNumberField = scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpTagNumber.ParameterName, "Tag#", horizontaAlignment: ScheduleHorizontalAlignment.Center);

            foreach (var column in columns)
            {
                switch (column)
                {
                    case ViewFrames.Schedules.ScheduleColumns.Size:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpSize.ParameterName, "Size", horizontaAlignment: ScheduleHorizontalAlignment.Center);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.Length:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpLength.ParameterName, "Length", horizontaAlignment: ScheduleHorizontalAlignment.Center);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.EndPrep1:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpEndPrep1.ParameterName, "End #1", horizontaAlignment: ScheduleHorizontalAlignment.Left, columnWidthInInches: 1.25);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.EndPrep2:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpEndPrep2.ParameterName, "End #2", horizontaAlignment: ScheduleHorizontalAlignment.Left, columnWidthInInches: 1.25);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.Material:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpMaterialName.ParameterName, "Material", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 1.5);
                        break;
                }
            }

            // Itemize the BOM.
            this.Schedule.Definition.IsItemized = true;

            // The tag field is the only sort/group field added here.
            scheduleManager.AppendSortGroupField(tagNumberField);
        }

        /// <summary>
        /// Fixed order. Tag is skipped by createColumns, so five fields follow the tag field: Size,
        /// Length, End #1, End #2 and Material.
        /// </summary>
        private List<ViewFrames.Schedules.ScheduleColumns> getColumns()
        {
            return new List<ViewFrames.Schedules.ScheduleColumns>()
            {
                ViewFrames.Schedules.ScheduleColumns.Tag,
                ViewFrames.Schedules.ScheduleColumns.Size,
                ViewFrames.Schedules.ScheduleColumns.Length,
                ViewFrames.Schedules.ScheduleColumns.EndPrep1,
                ViewFrames.Schedules.ScheduleColumns.EndPrep2,
                ViewFrames.Schedules.ScheduleColumns.Material,
            };
        }


    }
}
