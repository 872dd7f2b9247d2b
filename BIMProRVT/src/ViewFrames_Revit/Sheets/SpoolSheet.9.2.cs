/*
 * Builds the schedules and continuation notes of a spool sheet, and rebuilds its schedule
 * properties from a sheet that already has them. CreateConduitSchedule chooses conduit bend
 * schedule templates from the bend types found in the assembly, builds them and places each one on
 * Sheet within SheetGrid. CreateSchedules creates the BOM, cut list and joint tracking schedules
 * in location order and then resets their sheet definitions. The Read methods fill the same
 * BomSchedule, CutListSchedule and JointSchedule properties by matching the names of schedule
 * instances already on a sheet. CreateContinuations puts continuation text notes into the plan,
 * elevation and isometric views whose settings ask for them.
 */
namespace ViewFrames_Revit.Sheets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using ObroLix.Spools;
    using BradeLia.Logging;
    using BradeLia.Revit;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.PropertyData;
    using BradeLia.Revit.Utilities;
    using QuantityTakeOffCompiler;
    using Tags.Model;
    using TextNotes = ObroLix.HELPERS.Annotations.TextNotes;
    using ViewFrames_Revit.Schedules.ViewTemplateFactory;
    using ViewFrames_Revit.Schedules.ConduitBends;
    using static ViewFrames_Revit.Schedules.ViewTemplateFactory.ViewTemplateFactory_Extensions;

    internal partial class SpoolSheet
    {
        /// <summary>
        /// Creates the conduitSchedule.
        /// </summary>
        /// <param name="_doc">The document.</param>
        /// <param name="settings">The settings.</param>
        public void CreateConduitSchedule(Document _doc, SpoolSheetSettings settings, AssemblyInstance assembly)
        {
            // Collects one template object for each bend kind that is both enabled in the settings
            // and present in the assembly; these are what BuildSchedules turns into schedules.
            var views = new List<IViewTemplate>();
            addConduitBendSchedules(settings.ConduitScheduleSettings);

            // Distinct bend type names found among the assembly's members, compared below against
            // each bend kind's TemplateName.
            var templatesRepresented = new List<string>();

            // The members of the assembly are the only elements scanned, so a bend kind that
            // appears only outside this assembly never gets a schedule.
            var conduitBends = BradeLia.Revit.Utilities.ElementSelections.GetMembers(assembly, _doc, false);
            foreach (var fitting in conduitBends)
            {
                // Only conduit fittings give a name from the bend type parameter; any other member
                // leaves this blank, and the blank is still added to the list once.
                var typeName = string.Empty;

                if (fitting.CategoryEquals(BuiltInCategory.OST_ConduitFitting))
                {
                    typeName = ObroLix.HELPERS.Creation.ParameterPropertyExtensions.GetParameterValue(fitting.get_Parameter(PropDefs.BIMPro.m_bend_type.Guid)).ToString();
                }

                // Each name is kept once; for example, three fittings that share one bend type add
                // a single entry.
                if (!templatesRepresented.Contains(typeName))
                {
                    templatesRepresented.Add(typeName);
                }
            }

            // Because non-fitting members also add an entry, this passes whenever the assembly has
            // at least one member, not only when it has fittings.
            if (templatesRepresented.Count > 0)
            {
                // Each of the six checks needs both the PlaceOnSheet flag and a bend type value
                // equal to that kind's TemplateName, so an enabled kind with no matching fitting
                // is skipped. Kinds are added in this fixed order, not in settings order.
                if (settings.ConduitScheduleSettings.Angled.PlaceOnSheet && templatesRepresented.Contains(settings.ConduitScheduleSettings.Angled.TemplateName))
                {
                    views.Add(new Angled());
                }

                if (settings.ConduitScheduleSettings.FourPointSaddle.PlaceOnSheet && templatesRepresented.Contains(settings.ConduitScheduleSettings.FourPointSaddle.TemplateName))
                {
                    views.Add(new FourPointSaddle());
                }

                if (settings.ConduitScheduleSettings.Kick90.PlaceOnSheet && templatesRepresented.Contains(settings.ConduitScheduleSettings.Kick90.TemplateName))
                {
                    views.Add(new Kick90());
                }

                if (settings.ConduitScheduleSettings.Offset.PlaceOnSheet && templatesRepresented.Contains(settings.ConduitScheduleSettings.Offset.TemplateName))
                {
                    views.Add(new Offset());
                }

                if (settings.ConduitScheduleSettings.Stub90.PlaceOnSheet && templatesRepresented.Contains(settings.ConduitScheduleSettings.Stub90.TemplateName))
                {
                    views.Add(new Stub90());
                }

                if (settings.ConduitScheduleSettings.ThreePointSaddle.PlaceOnSheet && templatesRepresented.Contains(settings.ConduitScheduleSettings.ThreePointSaddle.TemplateName))
                {
                    views.Add(new ThreePointSaddle());
                }
            }

            // The schedules are scoped by the assembly's id rather than by the ids of its
            // individual fittings.
            var elementIds = new List<ElementId> { assembly.Id };

            // Schedules are built for the conduit fitting category only; an empty views list still
            // reaches this call.
            var schedules = views.BuildSchedules(_doc, elementIds, BuiltInCategory.OST_ConduitFitting);
            // A null or empty result places nothing and raises nothing.
            if (schedules != null && schedules.Any())
            {
                foreach (var schedule in schedules)
                {
                    // GetSheetPosition works out where each schedule goes from the settings, and
                    // PlaceScheduleOnSheet puts it on Sheet within SheetGrid.
                    var pos = GetSheetPosition(schedule, settings);
                    PlaceScheduleOnSheet(_doc, schedule, pos, Sheet, SheetGrid);
                }
            }
        }


        /// <summary>
        /// Queues each requested schedule with its location, resolves the named view templates,
        /// creates the schedules in location order and then resets the sheet definitions of those
        /// that exist.
        /// </summary>
        public void CreateSchedules(SpoolSheetSettings settings)
        {
            if (settings.ShowBom)
            {
                // Entries are appended to ScheduleTypes, which this method does not clear before
                // adding.
                ScheduleTypes.Add((settings.BomLocation, "BOM"));
            }

            if (settings.ShowCutList)
            {
                ScheduleTypes.Add((settings.CutListLocation, "Cuts"));
            }

            if (settings.ShowJointTracking)
            {
                ScheduleTypes.Add((settings.JointTrackingLocation, "Joints"));
            }

            // With no schedule requested, no templates are looked up and nothing is created or
            // reset.
            if (ScheduleTypes.Count > 0)
            {
                var templates = ViewFrames_Revit.Views.ViewUtils.GetViewScheduleTemplates(Sheet.Document);

                // get the bom schedule
                var bomTemplateId = ElementId.InvalidElementId;
                // "<None>" means no template is wanted. Any other name takes the first template
                // view with that exact name, and a name with no match also leaves
                // InvalidElementId. The five lookups below follow the same rule.
                if (settings.BomViewTemplateName != "<None>")
                {
                    var bomTemplateView = templates.FirstOrDefault(p =>
                        (p as View).IsTemplate && p.Name == settings.BomViewTemplateName);
                    if (null != bomTemplateView)
                    {
                        bomTemplateId = bomTemplateView.Id;
                    }
                }

                // get the second bom schedule
                var secondBomTemplateId = ElementId.InvalidElementId;
                if (settings.SecondBomViewTemplateName != "<None>")
                {
                    var secondBomTemplateView = templates.FirstOrDefault(p =>
                        (p as View).IsTemplate && p.Name == settings.SecondBomViewTemplateName);
                    if (null != secondBomTemplateView)
                    {
                        secondBomTemplateId = secondBomTemplateView.Id;
                    }
                }

                // get the hanger bom schedule
                var hangerBomTemplateId = ElementId.InvalidElementId;
                if (settings.HangerBomViewTemplateName != "<None>")
                {
                    var hangerBomTemplateView = templates.FirstOrDefault(p =>
                        (p as View).IsTemplate && p.Name == settings.HangerBomViewTemplateName);
                    if (null != hangerBomTemplateView)
                    {
                        hangerBomTemplateId = hangerBomTemplateView.Id;
                    }
                }

                // get the cut list schedule
                var cutListTemplateId = ElementId.InvalidElementId;
                if (settings.CutListViewTemplateName != "<None>")
                {
                    var cutListTemplateView = templates.FirstOrDefault(p =>
                        (p as View).IsTemplate && p.Name == settings.CutListViewTemplateName);
                    if (null != cutListTemplateView)
                    {
                        cutListTemplateId = cutListTemplateView.Id;
                    }
                }

                // get the second cut list schedule
                var secondCutListTemplateId = ElementId.InvalidElementId;
                if (settings.SecondCutListViewTemplateName != "<None>")
                {
                    var secondCutListTemplateView = templates.FirstOrDefault(p =>
                        (p as View).IsTemplate && p.Name == settings.SecondCutListViewTemplateName);
                    if (null != secondCutListTemplateView)
                    {
                        secondCutListTemplateId = secondCutListTemplateView.Id;
                    }
                }

                // get the joint schedule
                var jointTemplateId = ElementId.InvalidElementId;
                if (settings.JointTrackingViewTemplateName != "<None>")
                {
                    var jointTemplateView = templates.FirstOrDefault(p =>
                        (p as View).IsTemplate && p.Name == settings.JointTrackingViewTemplateName);
                    if (null != jointTemplateView)
                    {
                        jointTemplateId = jointTemplateView.Id;
                    }
                }

                // create the schedules
                var sorteds = ScheduleTypes.OrderBy(p => p.Item1);
                foreach (var targeted in sorteds)
                {
                    switch (targeted.Item2)
                    {
                        case "BOM":
                            // The BOM entry creates the main, hanger and second BOM together, so
                            // it receives all three template ids.
                            CreateBom(settings, bomTemplateId, hangerBomTemplateId, secondBomTemplateId);
                            break;
                        case "Cuts":
                            // The cut list entry also covers the second cut list, so both template
                            // ids go to it.
                            CreateCutList(settings, cutListTemplateId, secondCutListTemplateId);
                            break;
                        case "Joints":
                            CreateJointTracking(settings, jointTemplateId);
                            break;
                    }
                }

                // RESET BOM
                if (settings.ShowBom && BomSchedule != null && BomSchedule.ScheduleDefinition != null)
                {
                    // The resets run only after the loop has created every queued schedule. Each
                    // one needs its Show flag set and the schedule and its definition to exist, so
                    // a schedule that was requested but never built is skipped.
                    BomSchedule.ScheduleDefinition.ResetContents();
                }

                // RESET SECONDARY BOM
                if (settings.ShowBom && SecondBomSchedule != null && SecondBomSchedule.ScheduleDefinition != null)
                {
                    SecondBomSchedule.ScheduleDefinition.ResetContents();
                }

                // RESET HANGER BOM
                if (settings.ShowBom && HangerBomSchedule != null && HangerBomSchedule.ScheduleDefinition != null)
                {
                    HangerBomSchedule.ScheduleDefinition.ResetContents();
                }

                // RESET CUTLIST
                if (settings.ShowCutList && CutListSchedule != null && CutListSchedule.ScheduleDefinition != null)
                {
                    CutListSchedule.ScheduleDefinition.ResetContents();
                }

                // RESET SECONDARY CUTLIST
                if (settings.ShowCutList && SecondCutListSchedule != null && SecondCutListSchedule.ScheduleDefinition != null)
                {
                    SecondCutListSchedule.ScheduleDefinition.ResetContents();
                }

                // RESET JOINTS
                if (settings.ShowJointTracking && JointSchedule != null && JointSchedule.ScheduleDefinition != null)
                {
                    JointSchedule.ScheduleDefinition.ResetContents();
                }
            }
        }


        /// <summary>
        /// Reads the bill of materials.
        /// </summary>
        public void ReadBillOfMaterials()
        {
            // Fills this instance's BOM properties from its own Sheet.
            ReadBillOfMaterials(Sheet, this);
        }

        /// <summary>
        /// Reads the bill of materials.
        /// </summary>
        /// <param name="viewSheet">The view sheet.</param>
        /// <param name="spoolSheet">The spool sheet.</param>
        public static void ReadBillOfMaterials(ViewSheet viewSheet, SpoolSheet spoolSheet)
        {
            // Only schedule instances owned by the given sheet view are gathered, and all three
            // BOM searches below share this one list.
            var doc = viewSheet.Document;
            var collectors = new FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(ScheduleSheetInstance));
            var instances = collectors.Cast<ScheduleSheetInstance>().ToList();

            // find the bom
            var scheduleSheetInstanceBOM =
                instances.FirstOrDefault(sched => sched.Name.EndsWith("Bill Of Materials"));

            // Each BOM is read when it is on the sheet, so the hanger BOM of a spool of hangers,
            // which has no main BOM, is read too. BOM properties not found stay as they were.
            if (scheduleSheetInstanceBOM != null)
            {
                spoolSheet.BomSchedule = new Schedules.BOMSchedule();
                spoolSheet.BomSchedule.ScheduleInstance = scheduleSheetInstanceBOM;
                // The ViewSchedule is looked up from the instance's ScheduleId, and the cast gives
                // null if that element is not a schedule.
                spoolSheet.BomSchedule.Schedule = doc.GetElement(scheduleSheetInstanceBOM.ScheduleId) as
                    ViewSchedule;
                // Every definition read here is anchored at TopLeft on the spool sheet's
                // SheetGrid, whatever corner was used when the schedule was placed.
                spoolSheet.BomSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet,
                    spoolSheet.SheetGrid,
                    ViewFrames.Sheets.SheetPositionType.TopLeft, scheduleSheetInstanceBOM);
            }

            // find the second bill of materials
            var scheduleSheetInstanceSecondBOM =
                instances.FirstOrDefault(sched => sched.Name.Contains("Bill Of Materials - Non Fab Parts"));

            // The second BOM is read whether or not a main BOM was found.
            if (scheduleSheetInstanceSecondBOM != null)
            {
                spoolSheet.SecondBomSchedule = new Schedules.BOMSchedule();
                spoolSheet.SecondBomSchedule.ScheduleInstance = scheduleSheetInstanceSecondBOM;
                spoolSheet.SecondBomSchedule.Schedule = doc.GetElement(scheduleSheetInstanceSecondBOM.ScheduleId) as
                    ViewSchedule;
                spoolSheet.SecondBomSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet,
                    spoolSheet.SheetGrid,
                    ViewFrames.Sheets.SheetPositionType.TopLeft, scheduleSheetInstanceSecondBOM);
            }

            // find the hanger bom
            var scheduleSheetInstanceHangerBOM =
                instances.FirstOrDefault(sched => sched.Name.Contains("Bill Of Materials - Hangers"));

            // The hanger BOM is the last search, so returning here skips nothing else and leaves
            // HangerBomSchedule as it was.
            if (scheduleSheetInstanceHangerBOM == null)
            {
                return;
            }

            spoolSheet.HangerBomSchedule = new Schedules.HangerBOMSchedule();
            spoolSheet.HangerBomSchedule.ScheduleInstance = scheduleSheetInstanceHangerBOM;
            spoolSheet.HangerBomSchedule.Schedule = doc.GetElement(scheduleSheetInstanceHangerBOM.ScheduleId) as
                ViewSchedule;
            spoolSheet.HangerBomSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet,
                spoolSheet.SheetGrid,
                ViewFrames.Sheets.SheetPositionType.TopLeft, scheduleSheetInstanceHangerBOM);
        }

        /// <summary>
        /// Reads the cut list.
        /// </summary>
        public void ReadCutList()
        {
            // Fills this instance's cut list properties from its own Sheet.
            ReadCutList(this.Sheet, this);
        }

        /// <summary>
        /// Reads the cut list.
        /// </summary>
        /// <param name="viewSheet">The view sheet.</param>
        /// <param name="spoolSheet">The spool sheet.</param>
        public static void ReadCutList(ViewSheet viewSheet, SpoolSheet spoolSheet)
        {
            var doc = viewSheet.Document;
            var collectors = new FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(ScheduleSheetInstance));
            var instances = collectors.Cast<ScheduleSheetInstance>().ToList();

            // find the cut list
            var scheduleSheetInstance = instances.FirstOrDefault(sched => sched.Name.Contains("Cut List") && !sched.Name.Contains("Cut List - Non Fab Parts"));

            // This return comes before the search for the second cut list, so a second cut list on
            // a sheet without a main one is not read and SecondCutListSchedule stays as it was.
            // The BOM reader does not have this dependency.
            if (scheduleSheetInstance == null)
            {
                return;
            }

            spoolSheet.CutListSchedule = new Schedules.CutListSchedule();
            spoolSheet.CutListSchedule.ScheduleInstance = scheduleSheetInstance;
            spoolSheet.CutListSchedule.Schedule = doc.GetElement(scheduleSheetInstance.ScheduleId) as ViewSchedule;

            // The same TopLeft anchor is reused for the second cut list below.
            var placementPoint = ViewFrames.Sheets.SheetPositionType.TopLeft;
            spoolSheet.CutListSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet,
                spoolSheet.SheetGrid,
                placementPoint, scheduleSheetInstance);

            // find the second cut list
            var scheduleSheetInstanceSecondCutList =
                instances.FirstOrDefault(sched => sched.Name.Contains("Cut List - Non Fab Parts"));

            if (scheduleSheetInstanceSecondCutList == null)
            {
                return;
            }

            spoolSheet.SecondCutListSchedule = new Schedules.CutListSchedule();
            spoolSheet.SecondCutListSchedule.ScheduleInstance = scheduleSheetInstanceSecondCutList;
            spoolSheet.SecondCutListSchedule.Schedule =
                doc.GetElement(scheduleSheetInstanceSecondCutList.ScheduleId) as ViewSchedule;

            spoolSheet.SecondCutListSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet,
                spoolSheet.SheetGrid, placementPoint, scheduleSheetInstanceSecondCutList);
        }

        /// <summary>
        /// Reads the joint tracking.
        /// </summary>
        public void ReadJointTracking()
        {
            // Fills this instance's joint tracking properties from its own Sheet.
            ReadJointTracking(Sheet, this);
        }

        /// <summary>
        /// Reads the joint tracking.
        /// </summary>
        /// <param name="viewSheet">The view sheet.</param>
        /// <param name="spoolSheet">The spool sheet.</param>
        public static void ReadJointTracking(ViewSheet viewSheet, SpoolSheet spoolSheet)
        {
            var doc = viewSheet.Document;
            var collectors = new FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(ScheduleSheetInstance));
            var instances = collectors.Cast<ScheduleSheetInstance>().ToList();

            // find the joint tracking schedule
            var scheduleSheetInstance =
                instances.FirstOrDefault(sched => sched.Name.Contains("Joint Tracking"));

            // When no instance matches, JointSchedule keeps its previous value.
            if (scheduleSheetInstance != null)
            {
                spoolSheet.JointSchedule = new Schedules.JointSchedule();
                spoolSheet.JointSchedule.ScheduleInstance = scheduleSheetInstance;
                spoolSheet.JointSchedule.Schedule = doc.GetElement(scheduleSheetInstance.ScheduleId) as ViewSchedule;
                spoolSheet.JointSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet, spoolSheet.SheetGrid,
                    ViewFrames.Sheets.SheetPositionType.TopLeft, scheduleSheetInstance);
            }
        }

        /// <summary>
        /// Creates the continuations.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void CreateContinuations(SpoolSheetSettings settings)
        {
            // One try block covers all three view groups, so an exception stops every view after
            // the failing one. Notes already placed and stored are kept, and the failure is
            // reported only as a log entry and an error message.
            try
            {
                var doc = Sheet.Document;
                // The three checks short-circuit in order: plan views first, then elevations, then
                // isometrics. The method returns only when none of the views asks for continuation
                // texts.
                var anyPlan = PlanViews.Any(p => p.Setting.HasContinuationTexts);

                if (!anyPlan)
                {
                    var anyElevation = ElevationViews.Any(p => p.Setting.HasContinuationTexts);

                    if (!anyElevation)
                    {
                        var anyIso = IsometricViews.Any(p => p.Setting.HasContinuationTexts);

                        if (!anyIso)
                        {
                            return;
                        }
                    }
                }

                // get the rule
                var rule = settings.ContinuationTagRule;

                // get the text type
                var textCollector = new FilteredElementCollector(doc);
                // Every text note type in the document is listed once here and used both for the
                // named lookup and for the fallback.
                var options = textCollector.OfClass(typeof(TextNoteType)).Cast<TextNoteType>().ToList();

                TextNoteType textType = null;

                if (!string.IsNullOrWhiteSpace(rule.TextNoteTypeName))
                {
                    textType = options.FirstOrDefault(p => p.Name == rule.TextNoteTypeName);
                }

                // A blank rule name or a name with no match falls back to the first text note type
                // found. If the document has none, textType stays null when it is passed to the
                // placement calls.
                if (textType == null)
                {
                    textType = options.FirstOrDefault();
                }

                // place plan views
                foreach (var planView in PlanViews)
                {
                    // Views whose setting does not ask for continuation texts are skipped, and
                    // their ContinuationTextNotes are left unchanged.
                    if (!planView.Setting.HasContinuationTexts)
                    {
                        continue;
                    }

                    // A view is skipped when it has no SketchableView or that view has no Revit
                    // View, for example a frame whose view was never created.
                    if (planView.SketchableView != null && planView.SketchableView.View != null)
                    {
                        // The notes are placed for the spool assembly with the rule's prefix,
                        // suffix and leader option, and the result replaces the view's
                        // ContinuationTextNotes. The elevation and isometric loops below work the
                        // same way.
                        planView.ContinuationTextNotes = TextNotes.PlaceContinuationNotes(textType, rule.Prefix, rule.Suffix, planView.SketchableView.View, SpoolAssembly, rule.AddLeader);
                    }
                }

                // place elevation views
                foreach (var elevation in ElevationViews)
                {
                    if (!elevation.Setting.HasContinuationTexts)
                    {
                        continue;
                    }

                    if (elevation.SketchableView != null && elevation.SketchableView.View != null)
                    {
                        elevation.ContinuationTextNotes = TextNotes.PlaceContinuationNotes(textType, rule.Prefix,
                            rule.Suffix, elevation.SketchableView.View, SpoolAssembly, rule.AddLeader);
                    }
                }

                // place isometric views
                foreach (var iso in IsometricViews)
                {
                    if (!iso.Setting.HasContinuationTexts)
                    {
                        continue;
                    }

                    if (iso.SketchableView != null && iso.SketchableView.View != null)
                    {
                        iso.ContinuationTextNotes = TextNotes.PlaceContinuationNotes(textType, rule.Prefix, rule.Suffix, iso.SketchableView.View, SpoolAssembly, rule.AddLeader);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                // The message is added after logging, so callers can show it without reading the
                // log.
                ErrorMessages.Add("Failed to place Continuations");
            }
        }
    }
}
