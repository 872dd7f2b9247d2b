/*
 * Builds and reads the schedules that sit on a spool sheet, and places continuation text notes in
 * its views. The Create methods make new schedules in the document from the sheet settings and
 * either place them through GetSheetPosition and PlaceScheduleOnSheet or, for the primary set,
 * hand off to CreateBom, CreateCutList and CreateJointTracking. The Read methods go the other way:
 * they find schedule instances already on a sheet by their names and rebuild the SpoolSheet
 * properties that the Create path fills. Every method works against the shared sheet state: Sheet,
 * SheetGrid, the schedule properties, the ScheduleTypes list and the plan, elevation and isometric
 * view lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Views;
using ObroLix.Spools;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.Utilities;
using ViewFrames.Schedules;
using ViewFrames.Sheets;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Schedules.ConduitBends;
using ViewFrames_Revit.Schedules.ViewTemplateFactory;
using ViewFrames_Revit.Views;
using static BradeLia.Net.Utilities.StringValidators;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Creates BIMPro Schedules needed at other locations
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <param name="assembly">Assembly</param>
        public void CreateOtherSchedules(Document _doc, SpoolSheetSettings settings, AssemblyInstance assembly) // 1
        {
            // Template lookups below match on exact, case-sensitive name, so a definition whose
            // template name differs only in case is skipped.
            var viewScheduleTemplates = ObroLix.HELPERS.Views.ViewUtils_4_4_2_2.GetViewScheduleTemplates(_doc);
            var otherDefinitions = settings.OtherTabSettings.OtherScheduleDefinitions;
            List<ViewSchedule> otherSchedules = new List<ViewSchedule>();

            foreach (OtherScheduleDefinition setting in otherDefinitions)
            {
                //cant be null
                if (setting.ViewTemplateName == null || string.IsNullOrWhiteSpace(setting.ViewTemplateName)) continue;
                if (BradeLiaFabClient_NameValidator.IsInvalid(setting.Name) ||
                    !viewScheduleTemplates.Any(x => x.Name.Equals(setting.ViewTemplateName))) continue;
                // Called before the schedule is built, so each definition that passes the name and
                // template checks is handed on even if the creation call that follows throws.
                addOtherSchedules(setting);
                // Uses the first template with that exact name when several share it.
                var vsTemplate = viewScheduleTemplates.FirstOrDefault(x => x.Name.Equals(setting.ViewTemplateName));
                if (vsTemplate is not { }) return;
                // A ScheduleType equal to BuiltInCategory.INVALID stands for a parts list of the
                // assembly. Any other value is cast back to a BuiltInCategory and used as the
                // category id of a single-category assembly schedule. Both use the chosen template
                // and the definition's IsAssigned flag.
                var otherSched = setting.ScheduleType.Equals((int) BuiltInCategory.INVALID) ? AssemblyViewUtils.CreatePartList(_doc, assembly.Id, vsTemplate.Id, setting.IsAssigned) : AssemblyViewUtils.CreateSingleCategorySchedule(_doc, assembly.Id,new ElementId((BuiltInCategory) setting.ScheduleType), vsTemplate.Id, setting.IsAssigned);
                // The definition's name has already passed the name validator above, so it is what
                // gets written here.
                otherSched.Name = setting.Name;
                // Sets a fixed title row height on each created schedule before it is placed.
                otherSched.SetScheduleTitleRowHeight(0.064);

                otherSchedules.Add(otherSched);
            }

            // Placement waits until every schedule has been created, so each one is created with
            // its name already set before it is positioned.
            if (otherSchedules is not null && otherSchedules.Any())
                foreach (ViewSchedule vs in otherSchedules)
                {
                    // The position comes from the settings for this schedule and the shared
                    // SheetGrid decides where that position falls on Sheet.
                    SheetPositionType positionType = GetSheetPosition(vs, settings);
                    PlaceScheduleOnSheet(_doc, vs, positionType, Sheet, SheetGrid);
                }
        }

        /// <summary>
        /// Creates ConduitBend Schedules needed at bend location
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <param name="assembly">Assembly Instance</param>
        public void CreateConduitSchedule(Document _doc, SpoolSheetSettings settings, AssemblyInstance assembly) // 1
        {
            // Collects one template object for each bend type that the settings allow and that the
            // assembly really uses.
            List<IViewTemplate> templates = new List<IViewTemplate>();

            // The conduit settings are handed on first, whether or not any conduit in the assembly
            // matches a template.
            addConduitBendSchedules(settings.ConduitScheduleSettings);

            List<string> bendTypes = new List<string>();
            // Gathers the distinct bend type values of the assembly members. A member that is not
            // a conduit adds an empty string, so the list is non-empty whenever the assembly has
            // any member.
            foreach (Element element in assembly.GetMembers(_doc, false))
            {
                string name = string.Empty;
                if (element.CategoryEquals(BuiltInCategory.OST_Conduit))
                {
                    // The bend type is read from a shared parameter found by its GUID, and its
                    // value is turned into text for the name comparison below.
                    name = element.get_Parameter(PropDefs.BIMPro.m_bend_type.Guid).GetParameterValue().ToString();
                }

                // Keeps each name once, so three conduits all with the same bend type give a
                // single entry.
                if (!bendTypes.Contains(name))
                {
                    bendTypes.Add(name);
                }
            }

            if (bendTypes.Count > 0)
            {
                // A bend template is added only when both tests pass: PlaceOnSheet is on and some
                // conduit's bend type text equals that template's TemplateName. For example, if
                // Offset.TemplateName is "Offset" and one conduit's bend type is "Offset", an
                // Offset template is added; if no conduit has that value, nothing is added for
                // Offset even with PlaceOnSheet on.
                if (settings.ConduitScheduleSettings.Angled.PlaceOnSheet &&
                    bendTypes.Contains(settings.ConduitScheduleSettings.Angled.TemplateName))
                {
                    templates.Add(new Angled());
                }

                if (settings.ConduitScheduleSettings.FourPointSaddle.PlaceOnSheet &&
                    bendTypes.Contains(settings.ConduitScheduleSettings.FourPointSaddle.TemplateName))
                {
                    templates.Add(new FourPointSaddle());
                }

                if (settings.ConduitScheduleSettings.Kick90.PlaceOnSheet &&
                    bendTypes.Contains(settings.ConduitScheduleSettings.Kick90.TemplateName))
                {
                    templates.Add(new Kick90());
                }

                if (settings.ConduitScheduleSettings.Offset.PlaceOnSheet &&
                    bendTypes.Contains(settings.ConduitScheduleSettings.Offset.TemplateName))
                {
                    templates.Add(new Offset());
                }

                if (settings.ConduitScheduleSettings.Stub90.PlaceOnSheet &&
                    bendTypes.Contains(settings.ConduitScheduleSettings.Stub90.TemplateName))
                {
                    templates.Add(new Stub90());
                }

                if (settings.ConduitScheduleSettings.ThreePointSaddle.PlaceOnSheet &&
                    bendTypes.Contains(settings.ConduitScheduleSettings.ThreePointSaddle.TemplateName))
                {
                    templates.Add(new ThreePointSaddle());
                }
            }

            // The builder takes a list of assembly ids, so the single assembly is wrapped in a
            // one-item list.
            var assemblyIdCollection = new List<ElementId>{assembly.Id};
            // With no matching templates the template list is empty and gets passed to the builder
            // as it is.
            List<ViewSchedule> conduitSchedules = templates.BuildSchedules(_doc, assemblyIdCollection, BuiltInCategory.OST_Conduit);

            if (conduitSchedules != null && conduitSchedules.Any())
                foreach (ViewSchedule vs in conduitSchedules)
                {
                    // Each conduit schedule is placed the same way as the other schedules, by its
                    // own position from the settings.
                    SheetPositionType positionType = GetSheetPosition(vs, settings);

                    PlaceScheduleOnSheet(_doc, vs, positionType, Sheet, SheetGrid);
                }
        }

        /// <summary>
        /// Creates the schedules used at the primary location
        /// </summary>
        public void CreateSchedules(SpoolSheetSettings settings) // 1
        {
            // Each enabled schedule kind is queued with its location value. ScheduleTypes is
            // shared state and is not cleared here, so a second call appends the same kinds again.
            if (settings.ShowBom)
            {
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

            // With BOM, cut list and joint tracking all off, no templates are looked up and
            // nothing is created.
            if (ScheduleTypes.Count > 0)
            {

                // All the template lookups below search this one list, read from the sheet's
                // document.
                List<ViewSchedule> allSchedules = ViewFrames_Revit.Views.ViewUtils.GetViewScheduleTemplates(Sheet.Document);

                /*****Template Selection*****/
                ElementId bomViewTemplate = ElementId.InvalidElementId;
                if (settings.BomViewTemplateName != "<None>")
                {
                    ElementId id = allSchedules.FirstOrDefault(p =>
                                            p.IsTemplate && p.Name == settings.BomViewTemplateName)?.Id;
                    if (id != null)
                    {
                        bomViewTemplate = id;
                    }
                }

                ElementId secondBomViewTemplate = ElementId.InvalidElementId;
                if (settings.SecondBomViewTemplateName != "<None>")
                {
                    ElementId id = allSchedules.FirstOrDefault(p =>
                                           p.IsTemplate && p.Name == settings.SecondBomViewTemplateName)?.Id;
                    if (id != null)
                    {
                        secondBomViewTemplate = id;
                    }
                }

                // The hanger BOM template is resolved here and passed to CreateBom along with the
                // main and second BOM templates.
                ElementId hangerBomViewTemplate = ElementId.InvalidElementId;
                if (settings.HangerBomViewTemplateName != "<None>")
                {
                    ElementId id = allSchedules.FirstOrDefault(p =>
                                           p.IsTemplate && p.Name == settings.HangerBomViewTemplateName)?.Id;
                    if (id != null)
                    {
                        hangerBomViewTemplate = id;
                    }
                }

                // The cut list templates are resolved the same way as the BOM ones and are passed
                // together to CreateCutList.
                ElementId cutListViewTemplate = ElementId.InvalidElementId;
                if (settings.CutListViewTemplateName != "<None>")
                {
                    ElementId id = allSchedules.FirstOrDefault(p =>
                                            p.IsTemplate && p.Name == settings.CutListViewTemplateName)?.Id;
                    if (id != null)
                    {
                        cutListViewTemplate = id;
                    }
                }
                ElementId secondCutListViewTemplate = ElementId.InvalidElementId;
                if (settings.SecondCutListViewTemplateName != "<None>")
                {
                    ElementId id = allSchedules.FirstOrDefault(p =>
                                           p.IsTemplate && p.Name == settings.SecondCutListViewTemplateName)?.Id;
                    if (id != null)
                    {
                        secondCutListViewTemplate = id;
                    }
                }

                // The joint tracking template is resolved here and is the only one
                // CreateJointTracking receives.
                ElementId jointTrackingViewTemplate = ElementId.InvalidElementId;
                if (settings.JointTrackingViewTemplateName != "<None>")
                {
                    ElementId id = allSchedules.FirstOrDefault(p =>
                                            p.IsTemplate && p.Name == settings.JointTrackingViewTemplateName)?.Id;
                    if (id != null)
                    {
                        jointTrackingViewTemplate = id;
                    }
                }
                /****************************/

                foreach ((_, string scheduleType) in from p in ScheduleTypes orderby p.Item1 select p)
                {
                    // Kinds are created in ascending order of their location value. For example,
                    // BOM at location 2 and Cuts at location 0 create the cut list first. The
                    // ordering sorts the queued entries only and does not change ScheduleTypes.
                    switch (scheduleType)
                    {
                        case "BOM":
                            CreateBom(settings, bomViewTemplate, hangerBomViewTemplate, secondBomViewTemplate);
                            break;
                        case "Cuts":
                            CreateCutList(settings, cutListViewTemplate, secondCutListViewTemplate);
                            break;
                        case "Joints":
                            CreateJointTracking(settings, jointTrackingViewTemplate);
                            break;
                    }
                }

                // After every kind is created, each schedule that ended up with a sheet definition
                // has ResetContents called on it. Each call is gated by the setting that enabled
                // its kind, so a BOM left from elsewhere is not touched when ShowBom is off.
                if (settings.ShowBom && BomSchedule?.ScheduleDefinition != null)
                {
                    BomSchedule.ScheduleDefinition.ResetContents();
                }
                if (settings.ShowBom && SecondBomSchedule?.ScheduleDefinition != null)
                {
                    SecondBomSchedule.ScheduleDefinition.ResetContents();
                }
                // The hanger BOM is tied to ShowBom, as is the second BOM, since all three come
                // from CreateBom.
                if (settings.ShowBom && HangerBomSchedule?.ScheduleDefinition != null)
                {
                    HangerBomSchedule.ScheduleDefinition.ResetContents();
                }
                // Both cut list schedules are reset under ShowCutList.
                if (settings.ShowCutList && CutListSchedule?.ScheduleDefinition != null)
                {
                    CutListSchedule.ScheduleDefinition.ResetContents();
                }
                if (settings.ShowCutList && SecondCutListSchedule?.ScheduleDefinition != null)
                {
                    SecondCutListSchedule.ScheduleDefinition.ResetContents();
                }
                if (settings.ShowJointTracking && JointSchedule?.ScheduleDefinition != null)
                {
                    JointSchedule.ScheduleDefinition.ResetContents();
                }
            }
        }

        /// <summary>
        /// Get the list of all BIMPro schedules contained on the sheet.  Set the bill of materials schedules.
        /// </summary>
        public void ReadBillOfMaterials()
        {
            // Reads from this instance's own Sheet into itself.
            ReadBillOfMaterials(Sheet, this);
        }

        /// <summary>
        /// Can also be called with any sheet and any SpoolSheet, filling that object's BOM
        /// properties from what is placed on the given sheet.
        /// </summary>
        public static void ReadBillOfMaterials(ViewSheet viewSheet, SpoolSheet spoolSheet)
        {
            Document doc = viewSheet.Document;
            // Only schedule instances placed on this sheet are collected, because the collector is
            // scoped to the sheet's view id.
            List<ScheduleSheetInstance> schedules = new FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(ScheduleSheetInstance)).Cast<ScheduleSheetInstance>().ToList();
            // EndsWith keeps this match from picking up the secondary BOMs: a name such as "Bill
            // Of Materials - Non Fab Parts" contains the phrase but does not end with it.
            ScheduleSheetInstance bomScheduleInstance = schedules.FirstOrDefault(sched => sched.Name.EndsWith("Bill Of Materials"));
            // Each BOM is read when it is on the sheet, so the hanger BOM of a spool of hangers,
            // which has no main BOM, is read too. Properties not found keep whatever value they
            // already had on spoolSheet.
            if (bomScheduleInstance != null)
            {
                spoolSheet.BomSchedule = new BOMSchedule();
                spoolSheet.BomSchedule.ScheduleInstance = bomScheduleInstance;
                spoolSheet.BomSchedule.Schedule = doc.GetElement(bomScheduleInstance.ScheduleId) as ViewSchedule;
                // Each definition that is read back is built with TopLeft as its position,
                // whatever position it had when it was created.
                spoolSheet.BomSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet, spoolSheet.SheetGrid, SheetPositionType.TopLeft, bomScheduleInstance);
            }

            // Contains matches the first instance whose name includes this suffix anywhere.
            ScheduleSheetInstance secondBomScheduleInstance = schedules.FirstOrDefault(sched => sched.Name.Contains("Bill Of Materials - Non Fab Parts"));
            if (secondBomScheduleInstance != null)
            {
                spoolSheet.SecondBomSchedule = new BOMSchedule();
                spoolSheet.SecondBomSchedule.ScheduleInstance = secondBomScheduleInstance;
                spoolSheet.SecondBomSchedule.Schedule = doc.GetElement(secondBomScheduleInstance.ScheduleId) as ViewSchedule;
                spoolSheet.SecondBomSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet, spoolSheet.SheetGrid, SheetPositionType.TopLeft, secondBomScheduleInstance);
            }

            ScheduleSheetInstance hangerBomScheduleInstance = schedules.FirstOrDefault(sched => sched.Name.Contains("Bill Of Materials - Hangers"));
            // Without a hanger BOM instance the method stops, leaving HangerBomSchedule as it was.
            if (hangerBomScheduleInstance == null) { return; }
            spoolSheet.HangerBomSchedule = new HangerBOMSchedule();
            spoolSheet.HangerBomSchedule.ScheduleInstance = hangerBomScheduleInstance;
            spoolSheet.HangerBomSchedule.Schedule = doc.GetElement(hangerBomScheduleInstance.ScheduleId) as ViewSchedule;
            spoolSheet.HangerBomSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet, spoolSheet.SheetGrid, SheetPositionType.TopLeft, hangerBomScheduleInstance);
        }

        /// <summary>
        /// Get the list of all BIMPro schedules contained on the sheet.  Set the cut list schedules.
        /// </summary>
        public void ReadCutList()
        {
            // Reads from this instance's own Sheet into itself.
            ReadCutList(Sheet, this);
        }

        public static void ReadCutList(ViewSheet viewSheet, SpoolSheet spoolSheet)
        {
            Document doc = viewSheet.Document;
            List<ScheduleSheetInstance> schedules = new FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(ScheduleSheetInstance)).Cast<ScheduleSheetInstance>().ToList();
            // The main cut list is the first instance with "Cut List" in its name that is not the
            // non-fab one. This way a sheet holding both lists does not return the non-fab list as
            // the main one.
            ScheduleSheetInstance cutListScheduleInstance = schedules.FirstOrDefault(sched => sched.Name.Contains("Cut List") && !sched.Name.Contains("Cut List - Non Fab Parts"));
            // With no main cut list found, both cut list properties keep their earlier values.
            if (cutListScheduleInstance == null) { return; }
            spoolSheet.CutListSchedule = new CutListSchedule();
            spoolSheet.CutListSchedule.ScheduleInstance = cutListScheduleInstance;
            spoolSheet.CutListSchedule.Schedule = doc.GetElement(cutListScheduleInstance.ScheduleId) as ViewSchedule;
            spoolSheet.CutListSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet, spoolSheet.SheetGrid, SheetPositionType.TopLeft, cutListScheduleInstance);

            ScheduleSheetInstance secondCutListScheduleInstance = schedules.FirstOrDefault(sched => sched.Name.Contains("Cut List - Non Fab Parts"));
            // The non-fab cut list is read only when a main cut list instance was found
            // first. Otherwise SecondCutListSchedule is left unchanged.
            if (secondCutListScheduleInstance == null) { return; }
            // The second list uses the same CutListSchedule type as the main one. They differ only
            // in which instance they wrap.
            spoolSheet.SecondCutListSchedule = new CutListSchedule();
            spoolSheet.SecondCutListSchedule.ScheduleInstance = secondCutListScheduleInstance;
            spoolSheet.SecondCutListSchedule.Schedule = doc.GetElement(secondCutListScheduleInstance.ScheduleId) as ViewSchedule;
            spoolSheet.SecondCutListSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet, spoolSheet.SheetGrid, SheetPositionType.TopLeft, secondCutListScheduleInstance);
        }

        /// <summary>
        /// Get the list of all BIMPro schedules contained on the sheet.  Set the joint tracking schedule.
        /// </summary>
        public void ReadJointTracking()
        {
            // Reads from this instance's own Sheet into itself.
            ReadJointTracking(Sheet, this);
        }

        public static void ReadJointTracking(ViewSheet viewSheet, SpoolSheet spoolSheet)
        {
            Document doc = viewSheet.Document;
            List<ScheduleSheetInstance> schedules = new FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(ScheduleSheetInstance)).Cast<ScheduleSheetInstance>().ToList();
            // The first instance whose name contains "Joint Tracking" is taken. With none,
            // JointSchedule keeps its earlier value.
            ScheduleSheetInstance jointTrackingScheduleInstance = schedules.FirstOrDefault(sched => sched.Name.Contains("Joint Tracking"));
            if (jointTrackingScheduleInstance == null) { return; }
            spoolSheet.JointSchedule = new JointSchedule();
            spoolSheet.JointSchedule.ScheduleInstance = jointTrackingScheduleInstance;
            spoolSheet.JointSchedule.Schedule = doc.GetElement(jointTrackingScheduleInstance.ScheduleId) as ViewSchedule;
            spoolSheet.JointSchedule.ScheduleDefinition = new SheetElementDefinition(viewSheet, spoolSheet.SheetGrid, SheetPositionType.TopLeft, jointTrackingScheduleInstance);
        }
        #region Annotations
        /// <summary>
        /// Place Continuation text annotations on the current sheet
        /// </summary>
        public void CreateContinuations(SpoolSheetSettings settings) // 2
        {
            // Any failure while placing notes is logged and reported through ErrorMessages instead
            // of being thrown. Views handled before the failure keep the notes they were given.
            try
            {
                Document document = Sheet.Document;

                // Returns early, before any text note type is looked up, when no plan, elevation
                // or isometric view asks for continuation texts.
                bool placeContinuations = PlanViews.Any(p => p.Setting.HasContinuationTexts) ||
                    ElevationViews.Any(p => p.Setting.HasContinuationTexts) || IsometricViews.Any(p => p.Setting.HasContinuationTexts);

                if (!placeContinuations)
                {
                    return;
                }

                var continuationRule = settings.ContinuationTagRule;
                List<TextNoteType> textNoteTypes = new FilteredElementCollector(document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().ToList();
                TextNoteType continuationTextType = null;

                // A blank type name skips the name lookup and goes straight to the fallback below.
                if (!string.IsNullOrWhiteSpace(continuationRule.TextNoteTypeName))
                {
                    continuationTextType = textNoteTypes.FirstOrDefault(p => p.Name == continuationRule.TextNoteTypeName);
                }

                // When the named type is missing or no name is given, the first TextNoteType in
                // the document is used. With no text note types at all, the type passed on stays
                // null.
                if (continuationTextType == null)
                {
                    continuationTextType = textNoteTypes.FirstOrDefault();
                }

                // The same steps run for plan, elevation and isometric views: skip views that do
                // not want continuation texts or have no sketchable Revit view, then store the
                // placed notes on the view.
                foreach (BIMProViewPlan view in PlanViews)
                {
                    if (!view.Setting.HasContinuationTexts) continue;

                    if (view.SketchableView == null) continue;
                    if (view.SketchableView.View == null) continue;

                    // Prefix, suffix and the leader flag come from the one continuation rule, so
                    // every view gets notes formatted the same way. The stored result replaces any
                    // notes the view held before.
                    view.ContinuationTextNotes = TextNotes.PlaceContinuationNotes(continuationTextType, continuationRule.Prefix, continuationRule.Suffix,
                        view.SketchableView.View, SpoolAssembly, continuationRule.AddLeader);
                }

                foreach (BIMProViewElevation view in ElevationViews)
                {
                    if (!view.Setting.HasContinuationTexts) continue;

                    if (view.SketchableView == null) continue;
                    if (view.SketchableView.View == null) continue;

                    view.ContinuationTextNotes = TextNotes.PlaceContinuationNotes(continuationTextType, continuationRule.Prefix, continuationRule.Suffix, 
                        view.SketchableView.View, SpoolAssembly, continuationRule.AddLeader);
                }

                foreach (BIMProViewIsometric view in IsometricViews)
                {
                    if (!view.Setting.HasContinuationTexts) continue;

                    if (view.SketchableView == null) continue;
                    if (view.SketchableView.View == null) continue;

                    view.ContinuationTextNotes = TextNotes.PlaceContinuationNotes(continuationTextType, continuationRule.Prefix, continuationRule.Suffix, 
                        view.SketchableView.View, SpoolAssembly, continuationRule.AddLeader);
                }
            }
            catch (Exception e) 
            {
                Log.Instance.Error(e);
                // The message is queued for the user and the exception itself goes to the log
                // above.
                ErrorMessages.Add("Failed to place Continuations");
            }
        }
        #endregion
    }
}
