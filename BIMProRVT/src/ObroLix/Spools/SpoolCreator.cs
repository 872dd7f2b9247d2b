/*
 * Creates a Revit assembly (a spool) from the user's selection, or adds selected elements to an
 * assembly that is already selected, then names it and fills in its spool parameters. createSpool
 * reads the selection and settings and builds a SpoolElementRetriever. It runs pre-command
 * data-map automation, calls the retriever-based runCreateSpool, then runs post-command automation
 * and logs the spool as JSON. Both runCreateSpool overloads follow the same path: choose a name by
 * the configured SpoolNameGenerationOption, possibly confirm it in a naming dialog, then commit a
 * membership transaction and a post-processing transaction inside one transaction group. While
 * they run, a failure-processing handler is attached and a static updater flag is off, and both
 * are restored after the group closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeManagement.Models.SettingsConfiguration;
using BradeLia.Net.Extensions.Primitives;
using EvteRex.DataModels.Colors;
using Revit_Core.Extensions;
using FabPro1 = ObroLix.HELPERS.Application.FabPro1;
using FabProObjectFactory = ObroLix.ProjectManagement.FabProObjectFactory;
using NumberingApproach = ObroLix.Spools.Views.NumberingApproach;
using ParameterNames = ObroLix.HELPERS.ParameterNames;
using RunSpoolNamingDlg = ObroLix.Spools.UI.RunSpoolNamingDlg;
using RunSpoolNaming_DataModel = ObroLix.Spools.UI.RunSpoolNaming_DataModel;
using SuppressCreateSpoolWarning_Revit = ObroLix.HELPERS.Application.FabPro1;

namespace ObroLix.Spools
{
	/// <summary>
	/// Holds only static spool operations; the public constructor does nothing and keeps no state.
	/// </summary>
	internal class SpoolCreator
	{
		public SpoolCreator()
		{
		}
		/// <summary>
		/// Command entry point. Only an invalid selection returns Failed: an empty selection, a
		/// cancelled naming dialog and a failed creation all return Succeeded, so Revit records no
		/// failed command for them.
		/// </summary>
		internal static Autodesk.Revit.UI.Result createSpool(Autodesk.Revit.UI.UIDocument uiDoc, ObroLix.HELPERS.IBradeliaCommand_Revit command_Revit)
		{
			// Database document
			Autodesk.Revit.DB.Document document = uiDoc.Document;
			// Revit selection
			List<Autodesk.Revit.DB.Element> selectedElements = BradeLia.Revit.Utilities.ElementSelections.GetSelectedElements(uiDoc, false);
			// An empty selection is handled as a user prompt, not as an error.
			if (selectedElements.Count < 1)
			{
				Autodesk.Revit.UI.TaskDialog.Show("Select Elements", "Please select 1 or more elements.");
				return Autodesk.Revit.UI.Result.Succeeded;
			}
			// Logs the ids of every selected element before any validation, so the log shows the
			// input even when the command stops early.
			BradeLia.Logging.Log.Instance.Info(ParameterNames.GetLogElementIds(selectedElements.Select((Autodesk.Revit.DB.Element p) => p.Id)));
			// Get settings
			CreateSpoolSettings xMLSettings = new BradeLia.XMLSettings.SettingsXML<CreateSpoolSettings>(command_Revit.SettingsFolderPath, null, null, true).XMLSettings;
			// Element selection validators
			SpoolElementRetriever spoolElementRetriever = new SpoolElementRetriever(document, selectedElements, xMLSettings);
			// When the retriever flags the selection as invalid, nothing is created and no
			// data-map automation runs.
			if (spoolElementRetriever.InvalidElementSelection)
			{
				return Autodesk.Revit.UI.Result.Failed;
			}
			// Get the configurations based on the command
			ObroLix.HELPERS.DataMapDirector dataMapDirector = DataMapper_Revit.IBradeliaCommandRevitExtensions.GetDataMapDirector(command_Revit.Doc, command_Revit.SettingsFolderPath, ObroLix.DrawingAndProductivity.DataMapperCommands.CreateSpools);
			// Pre-command automation works on the retriever's data pool before any model change,
			// so it sees the members as they were before they joined the spool.
			dataMapDirector.ProcessPreCommandAutomation(spoolElementRetriever.ElementDataPool);
			// Run the command
			Autodesk.Revit.DB.AssemblyInstance assemblyInstance = SpoolCreator.runCreateSpool(uiDoc, spoolElementRetriever, xMLSettings);
			if (assemblyInstance != null)
			{
				// The result is not kept; the call is made on the same pool that post-command
				// automation reads next.
				spoolElementRetriever.ElementDataPool.GetElementDataSet(assemblyInstance);
			}
			// Process the command
			if (assemblyInstance != null && dataMapDirector != null)
			{
				// Runs only when a spool was actually produced and a data-map director was found.
				dataMapDirector.ProcessPostCommandAutomation(spoolElementRetriever.ElementDataPool);
			}
			// Serialize the spool.
			if (assemblyInstance != null)
			{
				ObroLix.Models.AssemblyModel model = new ObroLix.Models.AssemblyModel(assemblyInstance);
				// Stores the new assembly id in a shared static field of SpoolUtils before the
				// model is serialized for the log.
				Spooling_Revit.SpoolUtils.mostRecentlyCreatedSpool = assemblyInstance.Id;
				string resultsJson = model.SerializeToJson();
				BradeLia.Logging.Log.Instance.Info("Results: " + resultsJson);
			}
			return Autodesk.Revit.UI.Result.Succeeded;
		}

		/// <summary>
		/// List-based overload. If the selection contains any AssemblyInstance, elements are added
		/// to the first one found; otherwise a new assembly is made from every selected element.
		/// Returns the assembly, or null when naming is cancelled or there is no assembly to add
		/// to.
		/// </summary>
		public static Autodesk.Revit.DB.AssemblyInstance runCreateSpool(Autodesk.Revit.UI.UIDocument uiDoc, List<Autodesk.Revit.DB.Element> selectedElements, CreateSpoolSettings settings, bool showDialogs = true)
		{
			// Database document
			Autodesk.Revit.DB.Document document = uiDoc.Document;
			// Get Detailing information
			ViewFrames_Revit.Sheets.SpoolSheetSettings fromModelOrUser = ViewFrames_Revit.Sheets.SpoolSheetSettings.GetFromModelOrUser(document);
			// Model assemblies
			List<Autodesk.Revit.DB.AssemblyInstance> modelAssemblies = (from p in SpoolHelpers_Revit.GetModelAssemblies(document).Distinct()
			                                                 select p).ToList();
			// Selected elements
			List<Autodesk.Revit.DB.Element> namingElements = new List<Autodesk.Revit.DB.Element>();
			// Only the service-abbreviation and existing-spool strategies read members from
			// namingElements. ByPrefix uses settings.Prefix, UserDefinedNaming receives the full
			// selection, and for the other options the list stays empty.
			if (settings.SpoolNameGenerationOption == SpoolNameGenerationOption.ByExistingSpools || settings.SpoolNameGenerationOption == SpoolNameGenerationOption.ByServiceAbbreviation)
			{
				namingElements = selectedElements;
			}
			bool addSuffix = false;
			string spoolName = null;
			// Each helper returns a candidate name and sets addSuffix, which together with
			// NameSpoolsIndividually decides whether the naming dialog opens. RevitDefault gives a
			// blank name, so post-processing later keeps the type name Revit assigns.
			switch (settings.SpoolNameGenerationOption)
			{
			case SpoolNameGenerationOption.ByServiceAbbreviation:
				spoolName = SpoolHelpers_Revit.CreateSpoolNameByServiceAbbreviation(namingElements, modelAssemblies, settings, out addSuffix, null);
				break;
			case SpoolNameGenerationOption.ByExistingSpools:
				spoolName = SpoolHelpers_Revit.CreateSpoolNameByCustomConventionMatching(namingElements, modelAssemblies, settings, out addSuffix, null);
				break;
			case SpoolNameGenerationOption.ByPrefix:
				spoolName = SpoolHelpers_Revit.CreateSpoolNameByPrefix(settings.Prefix, modelAssemblies, settings, out addSuffix);
				break;
			case SpoolNameGenerationOption.RevitDefault:
				spoolName = "";
				break;
			case SpoolNameGenerationOption.UserDefinedNaming:
				spoolName = SpoolCreator.CreateSpoolNameByUserDefinedNaming(document, selectedElements, modelAssemblies, settings);
				break;
			}
			// Convert to TypeNames
			List<string> typeNames = modelAssemblies.Select((Autodesk.Revit.DB.AssemblyInstance p) => p.AssemblyTypeName).ToList();
			List<string> suggestedNames = new List<string> { spoolName };
			// Validate naming
			bool isCancelled = false;
			// A selection with no AssemblyInstance means a new spool; with one or more, elements
			// are added to the first assembly in selection order.
			bool isNewSpool = !selectedElements.Any((Autodesk.Revit.DB.Element el) => el is Autodesk.Revit.DB.AssemblyInstance);
			IEnumerable<Autodesk.Revit.DB.AssemblyInstance> assemblyIsntances = from el in selectedElements
                                                                                   where el is Autodesk.Revit.DB.AssemblyInstance
                                                                                   select el as Autodesk.Revit.DB.AssemblyInstance;
			// The dialog opens for a new spool named by ServiceAbbreviation, ExistingSpools or
			// ByPrefix when a suffix is flagged or spools are named individually. Because && binds
			// tighter than ||, a name failing the UTF-8 check also opens it, in any mode. Example:
			// ByPrefix with NameSpoolsIndividually true opens it for a new spool but not when
			// adding to an existing one.
			if (isNewSpool && settings.SpoolNameGenerationOption != SpoolNameGenerationOption.RevitDefault && settings.SpoolNameGenerationOption != SpoolNameGenerationOption.UserDefinedNaming && (addSuffix || settings.NameSpoolsIndividually) || !spoolName.IsUTF8Encodable(true))
			{
				RunSpoolNaming_DataModel vm = new RunSpoolNaming_DataModel(spoolName, typeNames, suggestedNames);
				RunSpoolNamingDlg runSpoolNamingDlg = new RunSpoolNamingDlg(vm);
				runSpoolNamingDlg.ShowDialog();
				spoolName = vm.SpoolName;
				bool? dialogResult = runSpoolNamingDlg.DialogResult;
				// GetValueOrDefault turns a null DialogResult into false, so closing the dialog,
				// or entering a name that still fails the UTF-8 check, cancels the whole command.
				if (!dialogResult.GetValueOrDefault() || !spoolName.IsUTF8Encodable(true))
				{
					isCancelled = true;
				}
			}
			if (isCancelled)
			{
				BradeLia.Logging.Log.Instance.Info("createSpool cancelled");
				return null;
			}
			// Category
			Autodesk.Revit.DB.ElementId spoolNamingCategory = SpoolCreator.GetSpoolNamingCategory(selectedElements);
			// Turn off updaters and warnings
			uiDoc.Application.Application.FailuresProcessing += SuppressCreateSpoolWarning_Revit.SuppressCreateSpoolWarning;
			// Static flag, disabled for the spool transactions and set back to true after the
			// group.
			HELPERS.Updaters.BIMProUpdater.IsFieldPointUpdaterEnabled = false;
			Autodesk.Revit.DB.AssemblyInstance assemblyInstance = assemblyIsntances.FirstOrDefault();
			if (!isNewSpool && assemblyInstance == null)
			{
				BradeLia.Logging.Log.Instance.Info("createSpool failed: Could not add elements to existing spool.");
				return null;
			}
			// Keeps the selected elements whose AssemblyInstanceId is invalid, meaning they belong
			// to no assembly yet; only these are added in the existing-spool branch.
			List<Autodesk.Revit.DB.ElementId> nonSpoolIds = selectedElements.Where((Autodesk.Revit.DB.Element p) => p.AssemblyInstanceId == Autodesk.Revit.DB.ElementId.InvalidElementId).Select((Autodesk.Revit.DB.Element p) => p.Id).ToList();
			// The group wraps the membership and post-processing transactions so that Assimilate
			// merges them into one undo entry named Create Spool.
			using (Autodesk.Revit.DB.TransactionGroup transactionGroup = new Autodesk.Revit.DB.TransactionGroup(document, "Create Spool"))
			{
				transactionGroup.Start();
				// Place elements into an assembly, set the name
				using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document, "Create Spool"))
				{
					transaction.Start();
					try
					{
						if (isNewSpool)
						{
							// A new assembly receives every selected element id, and its category
							// comes from GetSpoolNamingCategory.
							assemblyInstance = Autodesk.Revit.DB.AssemblyInstance.Create(document, (from el in selectedElements
							                                                                        select el.Id).ToList<Autodesk.Revit.DB.ElementId>(), spoolNamingCategory);
							SpoolHelpers_Revit.AddSpoolIdFamily(assemblyInstance, null);
						}
						else
						{
							assemblyInstance.AddMemberIds(nonSpoolIds);
							// Added members copy the assembly's graphic overrides in the active
							// view, so they look the same as the rest of the spool in that view.
							Autodesk.Revit.DB.OverrideGraphicSettings overrideGraphicSettings = document.ActiveView.GetElementOverrides(assemblyInstance.Id);
							foreach (Autodesk.Revit.DB.ElementId id in nonSpoolIds)
							{
								document.ActiveView.SetElementOverrides(id, overrideGraphicSettings);
							}
						}
						transaction.Commit();
					}
					catch (Exception ex)
					{
						// Rolling back undoes only the membership change; execution still
						// continues into the post-processing transaction.
						transaction.RollBack();
						BradeLia.Logging.Log.Instance.Error(ex);
						if (showDialogs)
						{
							Autodesk.Revit.UI.TaskDialog.Show("Error", "Error in Spool Creation\n" + ex.Message);
						}
					}
				}
				// Starts after the membership transaction has committed or rolled back, so it
				// works on the document state that transaction left.
				using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document, "Create Spool Post-Processing"))
				{
					transaction.Start();
					try
					{
						// Rename the spool
						if (isNewSpool && !string.IsNullOrWhiteSpace(spoolName))
						{
							// A new spool with a non-blank name gets that name as its type name.
							// Otherwise spoolName is replaced by the assembly's current type name,
							// so an existing spool keeps its name and RevitDefault keeps Revit's
							// generated one.
							assemblyInstance.AssemblyTypeName = spoolName;
						}
						else
						{
							spoolName = assemblyInstance.AssemblyTypeName;
						}
						// Set the name of the Fabrication Parts
						if (!string.IsNullOrWhiteSpace(spoolName))
						{
							// Fabrication-part spool names and member spool-name parameters both
							// take the final name; this step is skipped when that name is blank.
							assemblyInstance.SetAssemblyFabPartSpoolNames(spoolName);
							assemblyInstance.SetAssemblyMemberSpoolNameParameters(spoolName);
						}
						// Get BIMPro Elements
						List<Autodesk.Revit.DB.Element> memberElements = BradeLia.Revit.Utilities.ElementSelections.GetMembers(assemblyInstance, document, false);
						// Fabpro parameters
						if (settings.SetFabProParameters)
						{
							// Detailing options come from the spool sheet settings read at the
							// start; UseCalculatedValues is always set to true here.
							Creation.FabProObjectSettings fabProObjectSettings = new Creation.FabProObjectSettings
							{
								TreatNonBoughtOutCapsAsCuts = fromModelOrUser.TreatNonBoughtOutCapsAsCuts,
								TreatNonBoughtOutNipplesAsCuts = fromModelOrUser.TreatNonBoughtOutNipplesAsCuts,
								TreatNonBoughtOutOLetsAsCuts = fromModelOrUser.TreatNonBoughtOutOLetsAsCuts,
								UseCalculatedValues = true,
								UseInterpretedEndPreps = fromModelOrUser.UseInterpretedEndPreps
							};
							new FabProObjectFactory(document, fabProObjectSettings);
							ViewFrames_Revit.Sheets.SpoolSheet.SetElementParameters(memberElements, true);
						}
						// Spool
						SpoolHelpers_Revit.SetSpoolParameters(document, assemblyInstance, selectedElements, null);
						// Color Spools
						if (settings.ColorSpools)
						{
							// Color selections
							List<ZalraVel.ColorSelection> colorSelections = new List<ZalraVel.ColorSelection>();
							// Color rules are read from the runtime settings location. When that
							// file lists none, GetDefaultSettings is called before Settings is
							// read again for conversion.
							BradeLia.XMLSettings.SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings> settingsXML = new BradeLia.XMLSettings.SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings>(BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation, string.Empty, null, true);
							if (!settingsXML.XMLSettings.Settings.Any<EvteRex.DataModels.Colors.ColorSelectionSetting>())
							{
								settingsXML.XMLSettings.GetDefaultSettings();
							}
							colorSelections.convertSettingToSelection(settingsXML.XMLSettings.Settings);
							// Colors only the spool's assembly, in the active view.
							Revit_Core.Controllers.Color_Controller_Revit color_Controller_Revit = new Revit_Core.Controllers.Color_Controller_Revit(uiDoc, Revit_Core.Controllers.ColorCommand.SpoolCreator, colorSelections, new List<Autodesk.Revit.DB.ElementId> { assemblyInstance.Id }, document.ActiveView);
							color_Controller_Revit.ApplyColor();
						}
						transaction.Commit();
					}
					catch (Exception ex2)
					{
						transaction.RollBack();
						BradeLia.Logging.Log.Instance.Error(ex2);
						if (showDialogs)
						{
							Autodesk.Revit.UI.TaskDialog.Show("Error", "Error in Spool Creation\n" + ex2.Message);
						}
					}
				}
				// Merges both transactions into the group's single undo entry, even when one of
				// them rolled back.
				transactionGroup.Assimilate();
			}
			// Removes the handler added before the transaction group so later failure processing
			// is unaffected.
			uiDoc.Application.Application.FailuresProcessing -= SuppressCreateSpoolWarning_Revit.SuppressCreateSpoolWarning;
			HELPERS.Updaters.BIMProUpdater.IsFieldPointUpdaterEnabled = true;
			return assemblyInstance;
		}

		/// <summary>
		/// Retriever-based overload used by createSpool. The retriever supplies the valid members,
		/// the members new to an existing spool, the selected assemblies and an element pool, so
		/// this method only names the spool, creates or extends it, and post-processes. Returns the
		/// assembly, or null when nothing can be added, naming is cancelled, or the target assembly
		/// is missing.
		/// </summary>
		public static Autodesk.Revit.DB.AssemblyInstance runCreateSpool(Autodesk.Revit.UI.UIDocument uiDoc, SpoolElementRetriever spoolElementRetriever, CreateSpoolSettings settings, bool showDialogs = true)
		{
			// Check for at least one element that can be added to a spool.
			if (spoolElementRetriever.IsNewSpool && !spoolElementRetriever.AllValidMemberIds.Any<Autodesk.Revit.DB.ElementId>() || !spoolElementRetriever.IsNewSpool && !spoolElementRetriever.NewValidMemberIds.Any<Autodesk.Revit.DB.ElementId>())
			{
				// A new spool needs at least one valid member overall; adding to an existing spool
				// needs at least one valid new member.
				Autodesk.Revit.UI.TaskDialog.Show("Error", "None of the selected elements can be added to a spool.");
				return null;
			}
			// Database document
			Autodesk.Revit.DB.Document document = uiDoc.Document;
			// Get Detailing information
			ViewFrames_Revit.Sheets.SpoolSheetSettings fromModelOrUser = ViewFrames_Revit.Sheets.SpoolSheetSettings.GetFromModelOrUser(document);
			// Model assemblies
			List<Autodesk.Revit.DB.AssemblyInstance> modelAssemblies = (from p in SpoolHelpers_Revit.GetModelAssemblies(document).Distinct()
			                                                 select p).ToList();
			// Selected elements
			List<Elements.BIMProElement> namingElements = new List<Elements.BIMProElement>();
			if (settings.SpoolNameGenerationOption == SpoolNameGenerationOption.ByExistingSpools || settings.SpoolNameGenerationOption == SpoolNameGenerationOption.ByServiceAbbreviation)
			{
				// Naming reads only the retriever's potential members that are BIMProElement
				// instances.
				namingElements = spoolElementRetriever.AllPotentialMembers.OfType<Elements.BIMProElement>().ToList();
				if (namingElements.Count == 0)
				{
					namingElements = spoolElementRetriever.AllPotentialMembers.OfType<Elements.BIMProElement>().ToList();
				}
			}
			bool addSuffix = false;
            string spoolName = null;
			switch (settings.SpoolNameGenerationOption)
			{
			case SpoolNameGenerationOption.ByServiceAbbreviation:
				spoolName = SpoolHelpers_Revit.CreateSpoolNameByServiceAbbreviation(namingElements, modelAssemblies, settings, out addSuffix, null);
				break;
			case SpoolNameGenerationOption.ByExistingSpools:
				// Unlike the list-based overload, the existing-spools strategy here also receives
				// the element pool and the document.
				spoolName = SpoolHelpers_Revit.CreateSpoolNameByCustomConventionMatching(namingElements, spoolElementRetriever.BimProElementPool, document, modelAssemblies, settings, out addSuffix, null);
				break;
			case SpoolNameGenerationOption.ByPrefix:
				spoolName = SpoolHelpers_Revit.CreateSpoolNameByPrefix(settings.Prefix, modelAssemblies, settings, out addSuffix);
				break;
			case SpoolNameGenerationOption.RevitDefault:
				spoolName = "";
				break;
			case SpoolNameGenerationOption.UserDefinedNaming:
				// User-defined naming reads values only from the valid members, so rejected
				// selected elements don't affect the name.
				spoolName = SpoolCreator.CreateSpoolNameByUserDefinedNaming(document, spoolElementRetriever.AllValidMembers, modelAssemblies, settings);
				break;
			}
			// Convert to TypeNames
			List<string> typeNames = modelAssemblies.Select((Autodesk.Revit.DB.AssemblyInstance p) => p.AssemblyTypeName).ToList();
			List<string> suggestedNames = new List<string> { spoolName };
			// Validate naming
			bool isCancelled = false;
			// Same dialog rule as the list-based overload, with the new-spool decision taken from
			// the retriever.
			if (spoolElementRetriever.IsNewSpool && settings.SpoolNameGenerationOption != SpoolNameGenerationOption.RevitDefault && settings.SpoolNameGenerationOption != SpoolNameGenerationOption.UserDefinedNaming && (addSuffix || settings.NameSpoolsIndividually) || !spoolName.IsUTF8Encodable(true))
			{
				RunSpoolNaming_DataModel vm = new RunSpoolNaming_DataModel(spoolName, typeNames, suggestedNames);
				RunSpoolNamingDlg runSpoolNamingDlg = new RunSpoolNamingDlg(vm);
				runSpoolNamingDlg.ShowDialog();
				spoolName = vm.SpoolName;
				bool? dialogResult = runSpoolNamingDlg.DialogResult;
				if (!dialogResult.GetValueOrDefault() || !spoolName.IsUTF8Encodable(true))
				{
					isCancelled = true;
				}
			}
			if (isCancelled)
			{
				BradeLia.Logging.Log.Instance.Info("createSpool cancelled");
				return null;
			}
			// Category
			Autodesk.Revit.DB.ElementId spoolNamingCategory = SpoolCreator.GetSpoolNamingCategory(spoolElementRetriever.AllValidMembers);
			// Turn off updaters and warnings
			uiDoc.Application.Application.FailuresProcessing += SuppressCreateSpoolWarning_Revit.SuppressCreateSpoolWarning;
			HELPERS.Updaters.BIMProUpdater.IsFieldPointUpdaterEnabled = false;
			// The first selected assembly is the target when adding to an existing spool.
			Autodesk.Revit.DB.AssemblyInstance assemblyInstance = spoolElementRetriever.SelectedAssemblies.FirstOrDefault<Autodesk.Revit.DB.AssemblyInstance>();
			if (!spoolElementRetriever.IsNewSpool && assemblyInstance == null)
			{
				BradeLia.Logging.Log.Instance.Info("createSpool failed: Could not add elements to existing spool.");
				return null;
			}
			using (Autodesk.Revit.DB.TransactionGroup transactionGroup = new Autodesk.Revit.DB.TransactionGroup(document, "Create spool"))
			{
				transactionGroup.Start();
				// Place elements into an assembly, set the name
				using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document))
				{
					try
					{
						transaction.Start("Create Spool");
						if (spoolElementRetriever.IsNewSpool)
						{
							assemblyInstance = Autodesk.Revit.DB.AssemblyInstance.Create(document, spoolElementRetriever.AllValidMemberIds, spoolNamingCategory);
							// Unlike the list-based overload, AddSpoolIdFamily receives the valid
							// members here.
							SpoolHelpers_Revit.AddSpoolIdFamily(assemblyInstance, spoolElementRetriever.AllValidMembers);
						}
						// Append to existing spool
						else
						{
							// Only members that are new to the spool are added, and only they
							// receive the assembly's overrides.
							assemblyInstance.AddMemberIds(spoolElementRetriever.NewValidMemberIds);
							Autodesk.Revit.DB.OverrideGraphicSettings overrideGraphicSettings = document.ActiveView.GetElementOverrides(assemblyInstance.Id);
							foreach (Autodesk.Revit.DB.ElementId id in spoolElementRetriever.NewValidMemberIds)
							{
								document.ActiveView.SetElementOverrides(id, overrideGraphicSettings);
							}
						}
						transaction.Commit();
					}
					catch (Exception ex)
					{
						transaction.RollBack();
						BradeLia.Logging.Log.Instance.Error(ex);
						if (showDialogs)
						{
							Autodesk.Revit.UI.TaskDialog.Show("Error", "Error in Spool Creation\n" + ex.Message);
						}
					}
					try
					{
						transaction.Start("Post processing");
						// Rename a new spool
						if (spoolElementRetriever.IsNewSpool && !string.IsNullOrWhiteSpace(spoolName))
						{
							// A rename is tried only when the wanted name differs from the current
							// one. A clash with any assembly in the document, or a name containing
							// characters Revit_StringValidator rejects, leaves the default name
							// and shows a message without stopping post-processing.
							if (assemblyInstance.AssemblyTypeName != spoolName)
							{
								// Scans every assembly instance in the document, not the list
								// gathered earlier, for an exact type-name match.
								if (new FilteredElementCollector(document).OfClass(typeof(Autodesk.Revit.DB.AssemblyInstance)).Cast<Autodesk.Revit.DB.AssemblyInstance>().Any((Autodesk.Revit.DB.AssemblyInstance q) => q.AssemblyTypeName == spoolName))
								{
									Autodesk.Revit.UI.TaskDialog.Show("Error", "Cannot set the spool name to '" + spoolName + "' because a Revit Assembly already exists with that name. The Revit default name '" + assemblyInstance.AssemblyTypeName + "' will be used instead.");
								}
								else if (BradeLia.Net.Utilities.StringValidators.Revit_StringValidator.IsInvalid(spoolName))
								{
									Autodesk.Revit.UI.TaskDialog.Show("Error", string.Concat(new string[]
									{
										"The Revit default name '",
										assemblyInstance.AssemblyTypeName,
										"' will be used because the spool name cannot be '",
										spoolName,
										"'\nThe following characters are not allowed\n",
										string.Join<char>(" ", BradeLia.Net.Utilities.StringValidators.ProhibittedRevitChars)
									}));
								}
								else
								{
									assemblyInstance.AssemblyTypeName = spoolName;
								}
							}
						}
						else
						{
							// For an existing spool, or a blank wanted name, the assembly's
							// current type name becomes the name used below.
							spoolName = assemblyInstance.AssemblyTypeName;
						}
						// Set the name of the Fabrication Parts
						if (!string.IsNullOrWhiteSpace(spoolName))
						{
							// Names are written only to the retriever's valid members, not to
							// members re-read from the assembly.
							assemblyInstance.SetAssemblyFabPartSpoolNames(spoolName, spoolElementRetriever.AllValidMembers.OfType<Autodesk.Revit.DB.FabricationPart>());
							assemblyInstance.SetAssemblyMemberSpoolNameParameters(spoolName, spoolElementRetriever.AllValidMembers);
						}
						// Get SpoolAssembly
						List<ObroLix.HELPERS.BIMProElement_Revit> model = spoolElementRetriever.AllValidMemberIds.Select((Autodesk.Revit.DB.ElementId p) => spoolElementRetriever.BimProElementPool[p]).OfType<ObroLix.HELPERS.BIMProElement_Revit>().ToList();
						SpoolAssembly spoolAssembly = new SpoolAssembly(model, assemblyInstance);
						// Fabpro parameters
						if (settings.SetFabProParameters)
						{
							Creation.FabProObjectSettings fabProObjectSettings = new Creation.FabProObjectSettings
							{
								TreatNonBoughtOutCapsAsCuts = fromModelOrUser.TreatNonBoughtOutCapsAsCuts,
								TreatNonBoughtOutNipplesAsCuts = fromModelOrUser.TreatNonBoughtOutNipplesAsCuts,
								TreatNonBoughtOutOLetsAsCuts = fromModelOrUser.TreatNonBoughtOutOLetsAsCuts,
								UseCalculatedValues = true,
								UseInterpretedEndPreps = fromModelOrUser.UseInterpretedEndPreps
							};
							// Builds the FabPro factory from the shared element pool, passes an
							// empty FabProObject list, and uses NumberingApproach.DoNotSet, so
							// this step leaves numbering untouched.
							ViewFrames_Revit.Sheets.SpoolSheet.SetElementParameters(new FabProObjectFactory(spoolElementRetriever.BimProElementPool, fabProObjectSettings), new List<BradeLia.Controllers.FabProObject>(), spoolAssembly.SpoolElements, fromModelOrUser, NumberingApproach.DoNotSet, true);
						}
						// Spool
						SpoolHelpers_Revit.SetSpoolParameters(document, spoolAssembly);
						// Color Spools
						if (settings.ColorSpools)
						{
							// Color selections
							List<ZalraVel.ColorSelection> colorSelections = new List<ZalraVel.ColorSelection>();
							BradeLia.XMLSettings.SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings> settingsXML = new BradeLia.XMLSettings.SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings>(BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation, string.Empty, null, true);
							if (!settingsXML.XMLSettings.Settings.Any<EvteRex.DataModels.Colors.ColorSelectionSetting>())
							{
								settingsXML.XMLSettings.GetDefaultSettings();
							}
							colorSelections.convertSettingToSelection(settingsXML.XMLSettings.Settings);
							// Colors the spool through an id rebuilt from
							// spoolAssembly.AssemblyId; unlike the list-based overload, no view is
							// passed.
							Revit_Core.Controllers.Color_Controller_Revit color_Controller_Revit = new Revit_Core.Controllers.Color_Controller_Revit(uiDoc, Revit_Core.Controllers.ColorCommand.SpoolCreator, colorSelections, new List<Autodesk.Revit.DB.ElementId> { BradeLia.Revit.Utilities.ElementIdUtils.New(spoolAssembly.AssemblyId) });
							color_Controller_Revit.ApplyColor();
						}
						transaction.Commit();
					}
					catch (Exception ex2)
					{
						transaction.RollBack();
						BradeLia.Logging.Log.Instance.Error(ex2);
						if (showDialogs)
						{
							Autodesk.Revit.UI.TaskDialog.Show("Error", "Error in Spool Creation\n" + ex2.Message);
						}
					}
				}
				transactionGroup.Assimilate();
			}
			uiDoc.Application.Application.FailuresProcessing -= SuppressCreateSpoolWarning_Revit.SuppressCreateSpoolWarning;
			HELPERS.Updaters.BIMProUpdater.IsFieldPointUpdaterEnabled = true;
			return assemblyInstance;
		}

		/// <summary>
		/// Builds a name from the ordered token settings in SpoolNamingSettings. Returns an empty
		/// string when the document, elements, assemblies or configuration is missing or the
		/// configuration is empty; runCreateSpool then keeps the type name Revit assigns.
		/// </summary>
		private static string CreateSpoolNameByUserDefinedNaming(Autodesk.Revit.DB.Document doc, IEnumerable<Autodesk.Revit.DB.Element> elements, List<Autodesk.Revit.DB.AssemblyInstance> allAssemblies, CreateSpoolSettings settings)
		{
			SpoolNamingConfiguration<DraggableSetting> spoolNamingSettings = settings?.SpoolNamingSettings;
			if (doc == null || spoolNamingSettings == null || spoolNamingSettings.IsEmpty() || spoolNamingSettings.SpoolSettings == null || elements == null || allAssemblies == null)
			{
				return string.Empty;
			}
			// Type names of the model's assemblies, checked when choosing an increment so the
			// number doesn't repeat an existing name.
			HashSet<string> existingNames = new HashSet<string>(allAssemblies.Select((Autodesk.Revit.DB.AssemblyInstance a) => a.AssemblyTypeName));
			// The counter starts at 1 when no starting increment is configured.
			int startingIncrement = spoolNamingSettings.NumberIncrementStarting?.Value ?? 1;
			// Build calls this delegate once per token with the text built so far; each token kind
			// is resolved from its own source.
			return UserDefinedNameBuilder.Build(spoolNamingSettings.SpoolSettings, delegate(DraggableSetting setting, string prefixSoFar)
			{
				if (setting == null)
				{
					return string.Empty;
				}
				if (setting.OriginalName == DraggableSettings.NumberIncrement.OriginalName)
				{
					// Passes the text built so far, the starting number and the existing names to
					// FindNextAvailableIncrement, so the number depends on the tokens placed
					// before it.
					return UserDefinedNameBuilder.FindNextAvailableIncrement(prefixSoFar, startingIncrement, existingNames).ToString();
				}
				if (setting.OriginalName == DraggableSettings.Level.OriginalName)
				{
					// The level comes from the first element with a resolvable level.
					return SpoolCreator.GetLevelName(doc, elements);
				}
				if (setting.OriginalName == DraggableSettings.SystemServicesAbbreviation.OriginalName)
				{
					// Needs at least one element, because the pool's document is taken from the
					// first element; only elements the pool resolves to BIMProElement count toward
					// the abbreviation.
					ObroLix.HELPERS.Creation.BIMProElementPool bimProElementPool = new ObroLix.HELPERS.Creation.BIMProElementPool(elements.First<Autodesk.Revit.DB.Element>().Document, (List<Autodesk.Revit.DB.Element>)null);
					return SpoolHelpers_Revit.GetSpoolServiceAbbreviation(elements.Select((Autodesk.Revit.DB.Element e) => bimProElementPool[e.Id]).OfType<Elements.BIMProElement>().ToList<Elements.BIMProElement>());
				}
				if (setting.OriginalName == DraggableSettings.Dash.OriginalName || setting.OriginalName == DraggableSettings.Underscore.OriginalName || setting.OriginalName == DraggableSettings.Text.OriginalName)
				{
					// Separators and free text take their configured default value, not a model
					// value.
					return setting.GetDefaultTokenValue();
				}
				// Any other token is treated as a parameter name and looked up on the elements.
				return SpoolCreator.GetProjectParameterValue(elements, setting.OriginalName) ?? setting.GetDefaultTokenValue();
			});
		}

		/// <summary>
		/// Returns the name of the level for the first element, in enumeration order, whose LevelId
		/// is valid and resolves to an element; returns an empty string when none does.
		/// </summary>
		private static string GetLevelName(Autodesk.Revit.DB.Document doc, IEnumerable<Autodesk.Revit.DB.Element> elements)
		{
			foreach (Autodesk.Revit.DB.Element element in elements)
			{
				if (element.LevelId != null && !(element.LevelId == Autodesk.Revit.DB.ElementId.InvalidElementId))
				{
					Autodesk.Revit.DB.Element levelElement = doc.GetElement(element.LevelId);
					if (!(levelElement == null))
					{
						return levelElement.Name ?? string.Empty;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the most common value of the named parameter across the elements: string
		/// parameters as stored, other types as display text from AsValueString. Elements without
		/// the parameter or without a value are ignored, and an empty string is returned when
		/// nothing is found.
		/// </summary>
		private static string GetProjectParameterValue(IEnumerable<Autodesk.Revit.DB.Element> elements, string parameterName)
		{
			List<string> list = new List<string>();
			foreach (Autodesk.Revit.DB.Element element in elements)
			{
				Autodesk.Revit.DB.Parameter parameter = element.LookupParameter(parameterName);
				if (parameter != null && parameter.HasValue)
				{
					string text = (parameter.StorageType == Autodesk.Revit.DB.StorageType.String) ? parameter.AsString() : parameter.AsValueString();
					if (text != null)
					{
						list.Add(text);
					}
				}
			}
			if (list.Count == 0)
			{
				return string.Empty;
			}
			// GroupBy keeps groups in first-seen order and OrderByDescending is stable, so ties go
			// to the value seen first. Example: values A, B, B, A give two groups of two, and A
			// wins.
			return (from g in (from s in list
			                   group s by s)
			                   orderby g.Count<string>() descending
			                   select g).First<IGrouping<string, string>>().Key;
		}

		/// <summary>
		/// Chooses the category for a new assembly. It takes the first element whose category
		/// passes hasValidCategory; if none does but some element has category id -2000151,
		/// OST_GenericModel is used; otherwise InvalidElementId is returned.
		/// </summary>
		internal static Autodesk.Revit.DB.ElementId GetSpoolNamingCategory(IEnumerable<Autodesk.Revit.DB.Element> elements)
		{
			Autodesk.Revit.DB.ElementId elementId = Autodesk.Revit.DB.ElementId.InvalidElementId;
			Autodesk.Revit.DB.Element element = elements.FirstOrDefault(new Func<Autodesk.Revit.DB.Element, bool>(SpoolCreator.hasValidCategory));
			if (element != null && element.Category != null)
			{
				elementId = element.Category.Id;
			}
			if (SpoolCreator.isGenericModel(elementId, elements))
			{
				elementId = new Autodesk.Revit.DB.ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel);
			}
			return elementId;
		}

		private static bool hasValidCategory(Autodesk.Revit.DB.Element element)
		{
			// Accepts a category only when it exists, isn't id -2000151, and its integer id, cast
			// to BuiltInCategory, is in AssemblyCategories.
			return element.Category != null && BradeLia.Revit.Extensions.ElementIdExtensions.GetValue_Integer(element.Category.Id) != -2000151 && BradeLia.Revit.ElementDistillation.CategoryHelpers.AssemblyCategories.Contains((Autodesk.Revit.DB.BuiltInCategory)BradeLia.Revit.Extensions.ElementIdExtensions.GetValue_Integer(element.Category.Id));
		}

		private static bool isGenericModel(Autodesk.Revit.DB.ElementId categoryId, IEnumerable<Autodesk.Revit.DB.Element> elements)
		{
			// Applies only when no element gave a valid category and at least one element's
			// category id is -2000151.
			return categoryId == Autodesk.Revit.DB.ElementId.InvalidElementId && elements.Any((Autodesk.Revit.DB.Element p) => p.Category != null && BradeLia.Revit.Extensions.ElementIdExtensions.GetValue_Integer(p.Category.Id) == -2000151);
		}
	}
}
