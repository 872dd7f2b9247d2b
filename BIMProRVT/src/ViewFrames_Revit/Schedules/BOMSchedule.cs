/*
 * Builds a bill-of-materials schedule for one spool assembly, places it on a sheet and positions
 * it through the sheet grid. CreateSchedule picks a ScheduleManager by variant, then either
 * applies a view template or sets up the title, headers, filters and columns itself; createColumns
 * turns the list from getColumns into fields. The instance is first created at the sheet origin.
 * It is moved only after SheetElementDefinition has worked out an insertion point and the grid has
 * been given the definition. The inherited Schedule, ScheduleInstance and ScheduleDefinition are
 * set in that order during the call.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using System.Collections.Generic;
using ViewFrames_Revit.Sheets;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Schedules
{
    class BOMSchedule  : BIMProSchedule
    {
        #region "Constructors"

        public BOMSchedule() { }

        #endregion

        /// <summary>
        /// Edits the schedule and creates a sheet instance, so it needs an open Revit transaction.
        /// secondBom selects the non-fabrication variant, and in that variant hasFabPart and
        /// fabricationCategory are ignored.
        /// </summary>
        public void CreateSchedule(Document currentDocument, SpoolSheetSettings settings, ViewSheet sheet, BIMProSheetGrid sheetGrid, AssemblyInstance spool, bool hasFabPart, bool secondBom, BuiltInCategory fabricationCategory, bool showCutColumns, bool hasDuct, ElementId viewTemplateId)
        {
            ScheduleManager scheduleManager = null;
            if (!secondBom)
            {
                if (hasFabPart)
                {
                    // Only the first BOM of a spool that has a fabrication part uses the overload
                    // that takes fabricationCategory.
                    scheduleManager = new ScheduleManager(currentDocument, "Bill Of Materials", spool, fabricationCategory);
                }
                else
                {
                    // A first BOM without a fabrication part uses the spool-name overload with the
                    // same name string as the fabrication case.
                    scheduleManager = new ScheduleManager(currentDocument, "Bill Of Materials", spool.Name, spool);

                }
            }
            else
            {
                // The second BOM also uses the spool-name overload and differs only in its name
                // string.
                scheduleManager = new ScheduleManager(currentDocument, "Bill Of Materials - Non Fab Parts", spool.Name, spool);
            }

            // Stored on the base class so that createColumns and BomScheduleModel can reach the
            // view.
            Schedule = scheduleManager.GetViewSchedule(currentDocument);

            XYZ insertionPt;

            // A valid template id skips every manual step in the else branch, so the title,
            // fields, filters and sizing come only from what the template controls.
            if (viewTemplateId != ElementId.InvalidElementId)
            {
                this.Schedule.ViewTemplateId = viewTemplateId;
            }
            else
            {
                scheduleManager.SetShowTitle(true);
                scheduleManager.SetShowHeaders(true);
                if (secondBom)
                {
                    // The second BOM adds the category field and chains NotEqual filters on it.
                    // Revit combines schedule filters with AND, so only rows whose category is
                    // none of the five listed remain.
                    ScheduleField pipeFields = scheduleManager.AppendInstanceParameterField(BuiltInParameter.ELEM_CATEGORY_PARAM, true, null);
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_FabricationContainment));
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_FabricationPipework));
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_FabricationDuctwork));
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_FabricationHangers));
                    scheduleManager.AppendFilter(pipeFields, ScheduleFilterType.NotEqual, new ElementId(BuiltInCategory.OST_GenericModel));
                }

                // Whenever no template is used, rows are kept only where this parameter equals 1,
                // in both BOM variants.
                ScheduleField bomFilterField = scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpDisplayBom.ParameterName, "", true);
                scheduleManager.AppendFilter(bomFilterField, ScheduleFilterType.Equal, 1);

                // Cut columns go into the BOM only when the caller asks for them and the settings
                // do not show a separate cut list. For example, ShowCutList true passes false
                // whatever showCutColumns is.
                createColumns(scheduleManager, currentDocument, this.getColumns(!settings.ShowCutList && showCutColumns, hasDuct), settings.GroupBom);

                // Applied last in the manual branch, after all fields and filters are in place.
                scheduleManager.SetTitleSizeAndTitleRowHeight(currentDocument, 0.032, true, 0.064);
            }


            // The instance is placed at the sheet origin for now; the real point is computed below
            // and set as the final step.
            ScheduleInstance = ScheduleSheetInstance.Create(currentDocument, sheet.Id, scheduleManager.GetViewSchedule(currentDocument).Id, XYZ.Zero);

            // When a template was applied the schedule was not set up by hand, so the document is
            // regenerated. This lets the template's changes take effect before
            // SheetElementDefinition is built from the instance.
            if (viewTemplateId != ElementId.InvalidElementId)
            {
                currentDocument.Regenerate();
            }
            // Built from the placed instance; its Height is used for BottomLeft below.
            ScheduleDefinition = new SheetElementDefinition(sheet, sheetGrid, settings.BomLocation, ScheduleInstance);

            insertionPt = XYZ.Zero;
            // With SheetPositionType.None the point stays at the origin and BottomLeft keeps
            // whatever the definition set, but the definition still goes to the grid.
            if (settings.BomLocation != SheetPositionType.None)
            {
                // Remember this for later in case the BOM table is rendered above the view grid.
                insertionPt = ScheduleDefinition.GetInsertionPoint();
                // Each step starts from the previous result: the raw point is first adjusted for
                // overlaps and then aligned to the sheet element above.
                insertionPt = ScheduleDefinition.AdjustScheduleInsertionPointForOverlaps(insertionPt);
                insertionPt = ScheduleDefinition.AlignToSheetElementAbove(insertionPt);
                // The insertion point lies on the schedule's top edge, so BottomLeft is Height
                // lower. A point of (1, 2, 0) with Height 0.5 gives (1, 1.5, 0).
                ScheduleDefinition.BottomLeft = insertionPt.Subtract(new XYZ(0, ScheduleDefinition.Height, 0));
            }
            // The grid receives the definition, with the BottomLeft just set, before the instance
            // is moved.
            sheetGrid.AssignContents(ScheduleDefinition);
            ScheduleInstance.Point = insertionPt;
        }

        /// <summary>
        /// Adds the tag field first, then one field per recognised column in list order. It then
        /// sets itemization and finally makes the tag field a sort/group field. A column without a
        /// case, such as Tag, adds nothing, so the tag column never appears twice.
        /// </summary>
        private void createColumns(ScheduleManager scheduleManager, Document currentDocument, List<ViewFrames.Schedules.ScheduleColumns> columns, bool concatBom)
        {
            var tagNumberField = scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpTagNumber.ParameterName, "Tag#", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 0.5);

            foreach (var column in columns)
            {
                switch (column)
                {
                    case ViewFrames.Schedules.ScheduleColumns.Size:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpSize.ParameterName, "Size", horizontaAlignment: ScheduleHorizontalAlignment.Center);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.Quantity:
                        // Quantity reads the parameter named "Count" rather than a KeyDefs
                        // definition.
                        scheduleManager.AppendInstanceParameterField(currentDocument, "Count", "Qty", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 0.5);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.Description:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpDescription.ParameterName, "Description", horizontaAlignment: ScheduleHorizontalAlignment.Left, columnWidthInInches: 2.5);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.Weight:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.m_weight.ParameterName, "Weight (ea)", horizontaAlignment: ScheduleHorizontalAlignment.Center);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.Material:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpMaterialName.ParameterName, "Material", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 1.5);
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
                    case ViewFrames.Schedules.ScheduleColumns.EndPrep3:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpEndPrep3.ParameterName, "End #3", horizontaAlignment: ScheduleHorizontalAlignment.Left, columnWidthInInches: 1.25);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.EndPrep4:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpEndPrep4.ParameterName, "End #4", horizontaAlignment: ScheduleHorizontalAlignment.Left, columnWidthInInches: 1.25);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.Service:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpServiceName.ParameterName, "Service", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 3.25);
                        break;
                    case ViewFrames.Schedules.ScheduleColumns.Insulation:
                        scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpInsulationName.ParameterName, "Insulation", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 1.75);
                        break;
                }
            }

            // Grouping adds the group parameter as a field and as a group field, then turns
            // itemization off so that rows with equal values are combined into one row. Without
            // grouping, every element gets its own row.
            if (concatBom)
            {
                // Concat the BOM.
                ScheduleField concatColumn = scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.m_bom_group.ParameterName, "", true);
                scheduleManager.AppendGroupField(concatColumn);

                this.Schedule.Definition.IsItemized = false;
            }
            else
            {
                // Itemize the BOM.
                this.Schedule.Definition.IsItemized = true;
            }

            // Appended last, so when grouping is on, the tag sort/group comes after the group
            // field added above.
            scheduleManager.AppendSortGroupField(tagNumberField);
        }

        /// <summary>
        /// Returns the column order: six base columns, then the cut columns (Length, End #1, End
        /// #2) when showCutColumns is set, then the duct columns.
        /// </summary>
        private List<ViewFrames.Schedules.ScheduleColumns> getColumns(bool showCutColumns, bool hasDuct)
        {
            List<ViewFrames.Schedules.ScheduleColumns> retVal = new List<ViewFrames.Schedules.ScheduleColumns>()
            {
                ViewFrames.Schedules.ScheduleColumns.Tag,
                ViewFrames.Schedules.ScheduleColumns.Quantity,
                ViewFrames.Schedules.ScheduleColumns.Size,
                ViewFrames.Schedules.ScheduleColumns.Description,
                ViewFrames.Schedules.ScheduleColumns.Weight,
                ViewFrames.Schedules.ScheduleColumns.Material
            };

            // Cut columns alone: 6 + 3 = 9 entries when hasDuct is false.
            if (showCutColumns)
            {
                retVal.AddRange(new List<ViewFrames.Schedules.ScheduleColumns>()
                {
                    ViewFrames.Schedules.ScheduleColumns.Length,
                    ViewFrames.Schedules.ScheduleColumns.EndPrep1,
                    ViewFrames.Schedules.ScheduleColumns.EndPrep2,
                });
            }

            // With duct, the list always ends with the full set. If the cut columns were not
            // already added, they are added here together with the duct ones. So showCutColumns
            // false with hasDuct true gives 6 + 7 = 13 entries, the same count as both true (6 + 3
            // + 4).
            if (hasDuct)
            {
                if (showCutColumns)
                {
                    retVal.AddRange(new List<ViewFrames.Schedules.ScheduleColumns>()
                    {
                        ViewFrames.Schedules.ScheduleColumns.EndPrep3,
                        ViewFrames.Schedules.ScheduleColumns.EndPrep4,
                        ViewFrames.Schedules.ScheduleColumns.Service,
                        ViewFrames.Schedules.ScheduleColumns.Insulation,
                    });
                }
                else
                {
                    retVal.AddRange(new List<ViewFrames.Schedules.ScheduleColumns>()
                    {
                        ViewFrames.Schedules.ScheduleColumns.Length,
                        ViewFrames.Schedules.ScheduleColumns.EndPrep1,
                        ViewFrames.Schedules.ScheduleColumns.EndPrep2,
                        ViewFrames.Schedules.ScheduleColumns.EndPrep3,
                        ViewFrames.Schedules.ScheduleColumns.EndPrep4,
                        ViewFrames.Schedules.ScheduleColumns.Service,
                        ViewFrames.Schedules.ScheduleColumns.Insulation,
                    });
                }
            }

            // Tag is in every list but has no case in createColumns, so the field count is one
            // less than the list length, plus the tag field added first.
            return retVal;
        }
    }
}
