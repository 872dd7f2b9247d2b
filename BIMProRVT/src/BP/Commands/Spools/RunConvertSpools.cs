/*
 * Converts spools from fabrication and SysQue-style models into Revit assemblies. It takes the
 * current selection, or everything in the active view when nothing is selected, and keeps only
 * elements of the accepted kinds that are not already in an assembly or group. It groups those
 * elements case-insensitively by spool name or spool tag, then runs three transactions inside one
 * transaction group: create one assembly per group, give each a unique type name, and write spool
 * parameters and optional colors. The hanger updater is disabled for the whole run. A
 * failure-suppression handler is attached only around the conversion call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Creation;
using DirectShapeControl.Utils.Updaters;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using ObroLix.BRADELIA.WPF;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using static BradeLia.Data.KeyDefs;
using BradeLia.Revit.Application;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using ZalraVel;
using Revit_Core.Controllers;
using Revit_Core.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ViewFrames_Revit.Sheets;

namespace BP.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunConvertSpools : IBIMProCommand
    {
        internal static string ToolTipDes = "Converts spools made in Fabrication CADmep or SysQue to BIMPro Spools.";

        internal override bool RequireNetwork { get { return true; } }
        internal override bool RequireJob { get { return true; } }
        internal override bool RequirePackage { get { return false; } }
        /// <summary>
        /// Each read of this getter builds a new stacked button. Its ID is the command's Name, and
        /// it uses the default ribbon visibility rule.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaStackedButton
                {
                    ButtonName = "Convert\nSpools",
                    ButtonID = Name,
                    GroupName = "Spools",
                    Order = 4,
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.ConvertSpools_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.ConvertSpools_32.IntPtr,
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.ConvertSpools_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.ConvertSpools_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => { return BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault(); },
                };
            }
        }

        /// <summary>
        /// The updater is switched off before the conversion starts. The finally block switches it
        /// back on even when the conversion throws, so a failed run does not leave hanger updates
        /// disabled.
        /// </summary>
        private protected override Result RunMethod()
        {
            try
            {
                DirectShapeHangerUpdater.DisableUpdater();
                return runConvertSpools(ActiveUIDoc);
            }
            finally
            {
                DirectShapeHangerUpdater.EnableUpdater();
            }
        }

        /// <summary>
        /// Chooses the candidate elements and filters them, then hands them to
        /// ConvertOtherSpoolsToAssemblies. It always returns Succeeded, including when there was
        /// nothing to convert.
        /// </summary>
        internal Result runConvertSpools(UIDocument uiDoc)
        {
            Document document = uiDoc.Document;
            List<ElementId> selectedElementIds = uiDoc.Selection.GetElementIds().ToList();
            // With an empty selection, this falls back to every element the collector finds in the
            // active view.
            if (selectedElementIds.Count == 0)
                selectedElementIds = new FilteredElementCollector(document, document.ActiveView.Id).ToElementIds().ToList();

            if (selectedElementIds.Count == 0)
            {
                // This is reached only when both the selection and the active view yield no
                // elements.
                TaskDialog.Show("Select Elements", "Please select 1 or more elements to create a new Spool");
                return Result.Succeeded;
            }

            List<Element> elements = new List<Element>();
            foreach (ElementId elementId in selectedElementIds)
            {
                Element element = document.GetElement(elementId);
                // Elements that already belong to an assembly or a group are skipped, because an
                // element cannot be placed into a second assembly.
                if (element.AssemblyInstanceId != ElementId.InvalidElementId || element.GroupId != ElementId.InvalidElementId)
                    continue;

                if (element is FabricationPart fabricationPart && fabricationPart is not null && fabricationPart.IsValidObject)
                    elements.Add(fabricationPart);
                else if (element is Pipe || element is Duct || element is Conduit || element is CableTray)
                    elements.Add(element);
                else if (element is FamilyInstance familyInstance && element.Category is not null)
                {
                    // Family instances in these six fixed categories are accepted without any
                    // family-name check. The next branch accepts one further category only when
                    // the family is exactly "FabPro_MissingItem".
                    if (element.Category.Id.GetValue_Integer() == -2008055 ||
                        element.Category.Id.GetValue_Integer() == -2008049 ||
                        element.Category.Id.GetValue_Integer() == -2008016 ||
                        element.Category.Id.GetValue_Integer() == -2008010 ||
                        element.Category.Id.GetValue_Integer() == -2008128 ||
                        element.Category.Id.GetValue_Integer() == -2008126)
                        elements.Add(element);
                    else if (element.Category.Id.GetValue_Integer() == -2000151 && familyInstance.Symbol.FamilyName == "FabPro_MissingItem")
                        elements.Add(element);
                }
            }

            // The handler is attached only for the duration of the conversion so that
            // spool-creation warnings are suppressed while assemblies are built. It is detached
            // straight afterwards.
            uiDoc.Application.Application.FailuresProcessing += FabPro1.SuppressCreateSpoolWarning;
            List<AssemblyInstance> assemblies = ConvertOtherSpoolsToAssemblies(elements);
            uiDoc.Application.Application.FailuresProcessing -= FabPro1.SuppressCreateSpoolWarning;
            // The count reported is the length of the returned list, so it is 0 when the naming
            // step fails and returns an empty list.
            TaskDialog.Show("Conversion Complete", assemblies.Count.ToString() + " Spools successfully converted");
            return Result.Succeeded;
        }

        /// <summary>
        /// Builds the assemblies and returns them. The input may include invalid or
        /// already-assembled elements, because both are filtered out again here. The document is
        /// taken from the first valid element, and every element is assumed to belong to that
        /// document.
        /// </summary>
        internal List<AssemblyInstance> ConvertOtherSpoolsToAssemblies(List<Element> elements)
        {
            List<AssemblyInstance> createdAssemblies = new List<AssemblyInstance>();
            // A null list, an empty list or a list of only invalid elements returns an empty list
            // before any settings are loaded or any transaction is opened.
            if (elements == null || elements.Count == 0 || elements.All((Element p) => { return !p.IsValidObject; }))
                return createdAssemblies;

            Document document = elements.First((Element p) => { return p.IsValidObject; }).Document;

            CreateSpoolSettings createSpoolSettings = new SettingsXML<CreateSpoolSettings>(RevitRunTime.SettingsFileLocation).XMLSettings;
            SpoolSheetSettings spoolSheetSettings = SpoolSheetSettings.GetFromModelOrUser(document);

            //Get all spool names.
            Dictionary<string, List<Element>> spools = new Dictionary<string, List<Element>>();
            // Keys are lowercased, so grouping ignores case. For example, parts with spool names
            // "SP-1" and "sp-1" both land under "sp-1" and become one assembly.
            foreach (Element element in elements)
            {
                if (element is null || !element.IsValidObject)
                    continue;

                if (element.AssemblyInstanceId != ElementId.InvalidElementId || element.GroupId != ElementId.InvalidElementId)
                    continue;

                if (element is FabricationPart fabricationPart)
                {
                    // A fabrication part with an empty spool name is still grouped here under an
                    // empty key. That group is then skipped by the whitespace check in the
                    // creation loop.
                    string spoolName = fabricationPart.SpoolName.ToLower();
                    if (spools.ContainsKey(spoolName))
                        spools[spoolName].Add(fabricationPart);
                    else
                        spools.Add(spoolName, new List<Element>() { fabricationPart });
                }
                else if (element is FamilyInstance familyInstance &&
                        element.Category is not null &&
                        element.Category.Id.GetValue_Integer() == -2000151 &&
                        (familyInstance.Symbol as ElementType).FamilyName == "FabPro_MissingItem")
                {
                    // Missing-item families carry their spool in the "Spool Name" parameter. If
                    // the parameter is absent, null or whitespace, the element is left out of
                    // every group.
                    string spoolName = element.LookupParameter("Spool Name")?.AsString()?.ToLower();
                    if (!String.IsNullOrWhiteSpace(spoolName))
                    {
                        if (spools.ContainsKey(spoolName))
                            spools[spoolName].Add(element);
                        else
                            spools.Add(spoolName, new List<Element>() { element });
                    }
                }
                else
                {
                    // Every other accepted element, such as pipe, duct, conduit, cable tray and
                    // the category-matched families, is grouped by its "Spool Tag" parameter.
                    string spoolTag = element.LookupParameter("Spool Tag")?.AsString()?.ToLower();
                    if (!String.IsNullOrWhiteSpace(spoolTag))
                    {
                        if (spools.ContainsKey(spoolTag))
                            spools[spoolTag].Add(element);
                        else
                            spools.Add(spoolTag, new List<Element>() { element });
                    }
                }
            }

            // The maximum is one step per created assembly, one per named assembly and one after
            // post-processing. With 3 spools the maximum is 3*2+1 = 7.
            var SPOOL_PROGRESS = new ProgressForm(
                title: "Converting CAD models",
                message: "Creating Assemblies" + Environment.NewLine,
                maxValue: (spools.Count * 2) + 1,
                isCancellable: false);

            //Define all spools as assemblies
            List<AssemblyInstance> createdSpoolAssemblies = new FilteredElementCollector(document)
                .OfClass(typeof(AssemblyInstance))
                .Cast<AssemblyInstance>()
                .Where(p => p.IsValidObject)
                .ToList();

            // This set is seeded with the type names of existing assemblies and grows as each new
            // assembly is named, so new names never repeat an existing one or each other.
            HashSet<string> assemblyNames = new HashSet<string>(createdSpoolAssemblies.Select(p => p.AssemblyTypeName));
            // All three transactions run inside this group. Assimilate at the end merges them into
            // a single undo entry.
            using (TransactionGroup tGroup = new TransactionGroup(document, "Convert Spools To Assemblies"))
            {
                tGroup.Start();
                using (Transaction transaction = new Transaction(document, "Define Assemblies"))
                {
                    transaction.Start();
                    try
                    {
                        foreach (var spool in spools)
                        {
                            if (!String.IsNullOrWhiteSpace(spool.Key))
                            {
                                // The category of the group's first element is used as the naming
                                // category. Groups where Revit rejects that category for these
                                // members are skipped without creating an assembly or moving the
                                // progress bar.
                                ElementId categoryId = spool.Value.First().Category.Id;
                                List<ElementId> elementIds = spool.Value.Select((Element part) => { return part.Id; }).ToList();
                                if (!AssemblyInstance.IsValidNamingCategory(document, categoryId, elementIds))
                                    continue;

                                AssemblyInstance createAssembly = AssemblyInstance.Create(document, elementIds, categoryId);
                                createdAssemblies.Add(createAssembly);
                                SPOOL_PROGRESS.Increment();
                            }
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // An exception rolls back every assembly created in this transaction and
                        // shows the message and stack trace. Execution then continues into the
                        // naming transaction.
                        transaction.RollBack();
                        TaskDialog.Show("Error", ex.Message + ex.StackTrace);
                    }
                }

                using (Transaction transaction = new Transaction(document, "Name Assemblies"))
                {
                    transaction.Start();
                    SPOOL_PROGRESS.SetMessage("Naming Assemblies" + Environment.NewLine);
                    try
                    {
                        foreach (AssemblyInstance createdAssembly in createdAssemblies)
                        {
                            // Each new assembly first receives a fresh GUID as its type name,
                            // before the real spool names are assigned in the next loop.
                            Guid assemblyTypeName = Guid.NewGuid();
                            createdAssembly.AssemblyTypeName = assemblyTypeName.ToString();
                        }

                        foreach (AssemblyInstance assembly in createdAssemblies)
                        {
                            Element memberElement = null;
                            // The spool name is read from the first member id that resolves to an
                            // element. That member's original-case value is used, not the
                            // lowercased grouping key.
                            foreach (ElementId memberId in assembly.GetMemberIds())
                            {
                                memberElement = document.GetElement(memberId);
                                if (memberElement is not null)
                                    break;
                            }

                            if (memberElement is not null)
                            {
                                string spoolName = string.Empty;
                                if (memberElement is FabricationPart fabricationPart)
                                    spoolName = fabricationPart.SpoolName;
                                else if (memberElement is FamilyInstance familyInstance &&
                                        familyInstance.Category is not null &&
                                        familyInstance.Category.Id.GetValue_Integer() == -2000151 &&
                                        (familyInstance.Symbol as ElementType).FamilyName == "FabPro_MissingItem")
                                {
                                    Parameter spoolNameParameter = memberElement.LookupParameter("Spool Name");
                                    // If the member lacks the parameter, this assembly keeps its
                                    // GUID name. It is also not added to the name set and does not
                                    // advance the progress bar.
                                    if (spoolNameParameter is null)
                                        continue;
                                    spoolName = spoolNameParameter.AsString();
                                }
                                else
                                {
                                    Parameter spoolTagParameter = memberElement.LookupParameter("Spool Tag");
                                    if (spoolTagParameter is null)
                                        continue;
                                    spoolName = spoolTagParameter.AsString();
                                }

                                if (assembly.AssemblyTypeName != spoolName)
                                {
                                    // Clashing names get a counter suffix. For example, if "SP-1"
                                    // and "SP-1 (1)" already exist, the loop tries "SP-1 (1)" and
                                    // then settles on "SP-1 (2)".
                                    if (assemblyNames.Contains(spoolName))
                                    {
                                        int counter = 0;
                                        string newName = string.Empty;
                                        do
                                        {
                                            counter++;
                                            newName = spoolName + " (" + counter + ")";
                                        }
                                        while (assemblyNames.Contains(newName));
                                        assembly.AssemblyTypeName = newName;
                                    }
                                    else
                                        assembly.AssemblyTypeName = spoolName;
                                }
                                // Members receive the plain spool name, even when the assembly
                                // type name carries a " (n)" suffix.
                                assembly.SetAssemblyFabPartSpoolNames(spoolName);
                                assembly.SetAssemblyMemberSpoolNameParameters(spoolName);
                                createdSpoolAssemblies.Add(assembly);
                                assemblyNames.Add(assembly.AssemblyTypeName);
                                // The document is regenerated once for each named assembly while
                                // the transaction is still open.
                                document.Regenerate();
                                SPOOL_PROGRESS.Increment();
                            }
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure while naming rolls back all names and closes the progress
                        // form. It then returns an empty list, so the caller reports zero
                        // conversions and post-processing never runs.
                        transaction.RollBack();
                        SPOOL_PROGRESS.Close();
                        TaskDialog.Show("Error", ex.Message + ex.StackTrace);
                        return new List<AssemblyInstance>();
                    }
                }

                using (Transaction transaction = new Transaction(document, "Convert Spools Post-Processing"))
                {
                    transaction.Start();

                    // UseCalculatedValues is forced on. The cut-treatment and end-prep options
                    // come from the spool sheet settings loaded for this model or user.
                    FabProObjectSettings settings = new FabProObjectSettings
                    {
                        TreatNonBoughtOutCapsAsCuts = spoolSheetSettings.TreatNonBoughtOutCapsAsCuts,
                        TreatNonBoughtOutNipplesAsCuts = spoolSheetSettings.TreatNonBoughtOutNipplesAsCuts,
                        TreatNonBoughtOutOLetsAsCuts = spoolSheetSettings.TreatNonBoughtOutOLetsAsCuts,
                        UseCalculatedValues = true,
                        UseInterpretedEndPreps = spoolSheetSettings.UseInterpretedEndPreps,
                    };

                    // The factory is built once, after naming, and its ElementPool is looked up by
                    // member id. Pool entries that are not BIMProElement_Revit are dropped by
                    // OfType.
                    var _factory = new FabProObjectFactory(document, settings);
                    foreach (var assemblyInstance in createdAssemblies)
                    {
                        var memberIds = assemblyInstance.GetMemberIds().ToList();

                        List<BIMProElement_Revit> SpoolElements = (from p in memberIds
                                                                   select _factory.ElementPool[p]).OfType<BIMProElement_Revit>().ToList();

                        SpoolAssembly assembly = new SpoolAssembly(SpoolElements, assemblyInstance);
                        SpoolHelpers_Revit.AddSpoolIdFamily(assembly.Assembly, null);
                        // Existing element parameters are cleared first. They are rewritten only
                        // when the create-spool settings enable FabPro parameters, and numbering
                        // is left untouched.
                        SpoolSheet.ClearElementParameters(assembly.SpoolElements, false, true);
                        if (createSpoolSettings.SetFabProParameters)
                            SpoolSheet.SetElementParameters(_factory, new List<FabProObject>(), assembly.SpoolElements, spoolSheetSettings, ObroLix.Spools.Views.NumberingApproach.DoNotSet, true);

                        SpoolHelpers_Revit.SetSpoolParameters(document, assembly);
                        // The tag number source depends on the element kind: "Piece Number" for
                        // SysQue families, "Vic_Mark" for Quaretix families and ItemNumber for
                        // fabrication parts. Other kinds are left unchanged.
                        foreach (BIMProElement_Revit element in assembly.SpoolElements)
                        {
                            if (element.RevitElementType == RevitElementType.SysQueFamily)
                            {
                                Parameter descriptionParam = element.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDescription.GUID);
                                // The description comes from the element type's "Description"
                                // parameter. It is written only when both parameters exist and the
                                // target is writable.
                                Parameter typeDescriptionParam = document.GetElement(element.Element.GetTypeId()).LookupParameter("Description");
                                if (typeDescriptionParam is not null && descriptionParam is not null && !descriptionParam.IsReadOnly)
                                {
                                    string text = typeDescriptionParam.AsString();
                                    // A blank type description falls back to the pipe's name or to
                                    // the family name. Any other element kind writes the blank
                                    // text as it is.
                                    if (string.IsNullOrWhiteSpace(text))
                                    {
                                        if (element.Element is Pipe pipe)
                                            text = pipe.Name;
                                        else if (element.Element is FamilyInstance familyInstance)
                                            text = familyInstance.Symbol.FamilyName;
                                    }
                                    descriptionParam.Set(text);
                                }
                                Parameter pieceNumberParam = element.Element.LookupParameter("Piece Number");
                                Parameter tagNumberParam = element.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpTagNumber.GUID);
                                if (pieceNumberParam is not null && tagNumberParam is not null && !tagNumberParam.IsReadOnly)
                                {
                                    // AsValueString returns the formatted display text of the
                                    // piece number, not its raw stored value.
                                    string valueString = pieceNumberParam.AsValueString();
                                    tagNumberParam.Set(valueString);
                                }
                                continue;
                            }
                            if (element.RevitElementType == RevitElementType.QuaretixFamily)
                            {
                                // For Quaretix families, the tag number comes from the formatted
                                // "Vic_Mark" value.
                                Parameter vicMarkParam = element.Element.LookupParameter("Vic_Mark");
                                Parameter tagNumberParam = element.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpTagNumber.GUID);
                                if (vicMarkParam is not null && tagNumberParam is not null && !tagNumberParam.IsReadOnly)
                                {
                                    string valueString = vicMarkParam.AsValueString();
                                    tagNumberParam.Set(valueString);
                                }
                                continue;
                            }
                            if (element.RevitElementType == RevitElementType.FabricationPart)
                            {
                                if (element.Element is FabricationPart fabricationPart)
                                {
                                    Parameter tagNumberParam = element.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpTagNumber.GUID);
                                    if (tagNumberParam is not null && !tagNumberParam.IsReadOnly)
                                        tagNumberParam.Set(fabricationPart.ItemNumber);
                                }
                                continue;
                            }
                        }

                        if (createSpoolSettings.ColorSpools)
                        {
                            List<ColorSelection> SELECTIONS = new List<ColorSelection>();
                            // Color settings are loaded again for each assembly. When the list is
                            // empty, defaults are generated, and the save below then writes those
                            // defaults back to the settings file.
                            SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings> colorSettings = new SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings>(SettingsFolderPath);
                            if (!colorSettings.XMLSettings.Settings.Any())
                                colorSettings.XMLSettings.GetDefaultSettings();
                            EvteRex.DataModels.Colors.ColorViewModelExtensions.convertSettingToSelection(SELECTIONS, colorSettings.XMLSettings.Settings);

                            // Coloring is applied only to the id of the current assembly.
                            Color_Controller_Revit color_Controller_Revit = new Color_Controller_Revit(ActiveUIDoc, ColorCommand.ConvertSpools, SELECTIONS, new List<ElementId>() { ElementIdUtils.New(assembly.AssemblyId) });
                            color_Controller_Revit.ApplyColor();

                            colorSettings.SerializeToXML();
                        }
                    }

                    transaction.Commit();
                    // This increment covers the final "+1" step of the progress maximum.
                    SPOOL_PROGRESS.Increment();
                }

                SPOOL_PROGRESS.Close();
                tGroup.Assimilate();
            }

            // The returned list holds every assembly created in the first transaction, including
            // any whose naming was skipped because a parameter was missing.
            return createdAssemblies;
        }
    }
}
