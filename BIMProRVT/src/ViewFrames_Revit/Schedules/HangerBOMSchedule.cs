/*
 * Builds the hanger bill-of-materials schedule for one spool assembly, places it on a sheet and
 * positions it with the sheet grid, in the same sequence as the other builders. It has a single
 * variant: the ScheduleManager always takes the spool name, no category filters are added, and
 * rows are kept by the FpDisplayHangerBom parameter. Placement uses BomLocation, the same setting
 * as the BOM.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using System.Collections.Generic;
using ViewFrames_Revit.Sheets;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Schedules
{
	class HangerBOMSchedule : BIMProSchedule
	{

		#region "Constructors"

		public HangerBOMSchedule() { }

		#endregion

		/// <summary>
		/// Needs an open Revit transaction. It either applies viewTemplateId or sets up the
		/// schedule by hand, then places and positions the schedule.
		/// </summary>
		public void CreateSchedule(Document currentDocument, SpoolSheetSettings settings, ViewSheet sheet, BIMProSheetGrid sheetGrid, AssemblyInstance spool, ElementId viewTemplateId)
		{
			ScheduleManager scheduleManager = new ScheduleManager(currentDocument, "Bill Of Materials - Hangers", spool.Name, spool);

			Schedule = scheduleManager.GetViewSchedule(currentDocument);

			XYZ insertionPt;

			// A valid template id skips all manual setup in the else branch.
			if (viewTemplateId != ElementId.InvalidElementId)
			{
				this.Schedule.ViewTemplateId = viewTemplateId;
			}
			else
			{
				scheduleManager.SetShowTitle(true);
				scheduleManager.SetShowHeaders(true);

				// Rows are kept only where FpDisplayHangerBom equals 1.
				ScheduleField bomFilterField = scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpDisplayHangerBom.ParameterName, "", true);
				scheduleManager.AppendFilter(bomFilterField, ScheduleFilterType.Equal, 1);

				// settings.GroupBom controls itemization here, as it does for the BOM.
				createColumns(scheduleManager, currentDocument, this.getColumns(), settings.GroupBom);

				scheduleManager.SetTitleSizeAndTitleRowHeight(currentDocument, 0.032, true, 0.064);
			}

			// Created at the origin; the point computed below is set last.
			ScheduleInstance = ScheduleSheetInstance.Create(currentDocument, sheet.Id, scheduleManager.GetViewSchedule(currentDocument).Id, XYZ.Zero);

			// Regenerated only when a template was applied, so the instance reflects the template
			// before SheetElementDefinition is built from it.
			if (viewTemplateId != ElementId.InvalidElementId)
			{
				currentDocument.Regenerate();
			}
			ScheduleDefinition = new SheetElementDefinition(sheet, sheetGrid, settings.BomLocation, ScheduleInstance);

			insertionPt = XYZ.Zero;
			// With BomLocation None the instance stays at the origin but is still given to the
			// grid.
			if (settings.BomLocation != SheetPositionType.None)
			{
				// Remember this for later in case the BOM table is rendered above the view grid.
				insertionPt = ScheduleDefinition.GetInsertionPoint();
				insertionPt = ScheduleDefinition.AdjustScheduleInsertionPointForOverlaps(insertionPt);
				insertionPt = ScheduleDefinition.AlignToSheetElementAbove(insertionPt);
				// BottomLeft lies Height below the insertion point, so 0.5 of height moves it from
				// y = 2 to y = 1.5.
				ScheduleDefinition.BottomLeft = insertionPt.Subtract(new XYZ(0, ScheduleDefinition.Height, 0));
			}
			sheetGrid.AssignContents(ScheduleDefinition);
			ScheduleInstance.Point = insertionPt;
		}

		/// <summary>
		/// Adds the tag field first at 0.5 inch, then one field per listed column that has a case,
		/// then sets itemization, then adds the tag sort/group field. Size here is 0.75 inch wide,
		/// unlike in the BOM.
		/// </summary>
		private void createColumns(ScheduleManager scheduleManager, Document currentDocument, List<ViewFrames.Schedules.ScheduleColumns> columns, bool concatBom)
		{
			var tagNumberField = scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpTagNumber.ParameterName, "Tag#", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 0.5);

			foreach (var column in columns)
			{
				switch (column)
				{
					case ViewFrames.Schedules.ScheduleColumns.Size:
						scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpSize.ParameterName, "Size", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 0.75);
						break;
					case ViewFrames.Schedules.ScheduleColumns.Quantity:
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
					case ViewFrames.Schedules.ScheduleColumns.HangerRodSize:
						scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpHangerRodSize.ParameterName, "Rod Size", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 0.875);
						break;
					case ViewFrames.Schedules.ScheduleColumns.HangerRodLength1:
						scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpHangerRodLength1.ParameterName, "Rod Length 1", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 1.125);
						break;
					case ViewFrames.Schedules.ScheduleColumns.HangerRodLength2:
						scheduleManager.AppendInstanceParameterField(currentDocument, KeyDefs.BIMPro.FpHangerRodLength2.ParameterName, "Rod Length 2", horizontaAlignment: ScheduleHorizontalAlignment.Center, columnWidthInInches: 1.125);
						break;
				}
			}

			// Grouping here only turns itemization off; no group field is appended.
			if (concatBom)
			{
				// Concat the BOM.

				this.Schedule.Definition.IsItemized = false;
			}
			else
			{
				// Itemize the BOM.
				this.Schedule.Definition.IsItemized = true;
			}

			// The tag number is the only sort/group field.
			scheduleManager.AppendSortGroupField(tagNumberField);
		}

		/// <summary>
		/// Fixed order of nine entries. Tag is skipped by createColumns, leaving eight fields after
		/// the tag field.
		/// </summary>
		private List<ViewFrames.Schedules.ScheduleColumns> getColumns()
		{
			return new List<ViewFrames.Schedules.ScheduleColumns>()
			{
				ViewFrames.Schedules.ScheduleColumns.Tag,
				ViewFrames.Schedules.ScheduleColumns.Quantity,
				ViewFrames.Schedules.ScheduleColumns.Size,
				ViewFrames.Schedules.ScheduleColumns.Description,
				ViewFrames.Schedules.ScheduleColumns.Weight,
				ViewFrames.Schedules.ScheduleColumns.Material,
				ViewFrames.Schedules.ScheduleColumns.HangerRodSize,
				ViewFrames.Schedules.ScheduleColumns.HangerRodLength1,
				ViewFrames.Schedules.ScheduleColumns.HangerRodLength2,
			};
		}


	}
}
