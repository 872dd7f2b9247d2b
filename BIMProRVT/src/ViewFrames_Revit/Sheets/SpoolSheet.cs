/*
 * Builds and reads Revit sheets for spool assemblies, and is one part of a larger partial class
 * whose other members place the titleblock, logo, schedules, views and annotations.
 * CreateSpoolSheets is the batch entry point. Inside one transaction group it loads the titleblock
 * and families in their own transactions. It then builds each missing sheet in its own transaction
 * through a fixed chain of steps, and finishes with coloring and node tags for all created sheets
 * in one more transaction. Read fills the same properties from a sheet that already exists. Errors
 * collect in ErrorMessages, are merged per assembly, and are shown in one dialog unless the run is
 * headless.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.UI;
using ObroLix.Hangers;
using ObroLix.BRADELIA.WPF;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using BradeLia.Data;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Logging;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Revit.Utilities;
using Revit_Core.Extensions;
using ViewFrames.Schedules;
using ViewFrames.Sheets;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Views;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ViewFrames_Revit.Sheets
{
	internal partial class SpoolSheet
	{
		/// <summary>
		/// Set by CreateSheet or by Read. After the UIDocument or Document constructor it stays
		/// null until one of those runs.
		/// </summary>
		internal ViewSheet Sheet { get; set; }

		internal SpoolAssembly SpoolAssembly { get; set; }

		public ObroLix.HELPERS.Families.FamilyInstanceSize Titleblock { get; set; }

		internal BIMProSheetGrid SheetGrid { get; set; }

		internal Element Logo { get; set; }

		internal List<ObroLix.ProjectManagement.FabProObject_Revit> FabProMaterials { get; set; }

		internal List<ObroLix.ProjectManagement.FabProObject_Revit> FabProCuts { get; set; }

		internal List<ObroLix.ProjectManagement.FabProObject_Revit> FabProJoints { get; set; }

		internal List<ObroLix.ProjectManagement.FabProObject_Revit> FabProHangers { get; set; }

		internal List<BIMProViewPlan> PlanViews { get; set; }

		internal List<BIMProViewElevation> ElevationViews { get; set; }

		internal List<BIMProViewIsometric> IsometricViews { get; set; }

		internal IEnumerable<BIMProView> Views
		{
			get
			{
				// Casts each list to the base view type and joins them with Union, which also
				// drops any view reference that appears in more than one list. All three lists
				// must be non-null when this is read.
				return PlanViews.Select((BIMProViewPlan x) => (BIMProView)x).Union(ElevationViews.Select((BIMProViewElevation x) => (BIMProView)x)).Union(IsometricViews.Select((BIMProViewIsometric x) => (BIMProView)x));
			}
		}

		internal BOMSchedule BomSchedule { get; set; }

		internal BOMSchedule SecondBomSchedule { get; set; }

		internal HangerBOMSchedule HangerBomSchedule { get; set; }

		internal CutListSchedule CutListSchedule { get; set; }

		internal CutListSchedule SecondCutListSchedule { get; set; }

		internal JointSchedule JointSchedule { get; set; }

		internal string PdfPathName { get; set; }

		internal List<ValueTuple<SheetPositionType, string>> ScheduleTypes = new  List<ValueTuple<SheetPositionType, string>>();

		/// <summary>
		/// Per-sheet messages. CreateSpoolSheets copies them into its per-assembly error text and
		/// clears them after each assembly, so they never carry over between runs.
		/// </summary>
		public List<string> ErrorMessages { get; set; }

		/// <summary>
		/// Returns the shared definition list itself rather than a copy made here.
		/// </summary>
		internal  static List<SharedParameterDefinition> ElectricalPropDefs
		{
			get
			{
				return PropDefsExtensions.Evolve_SharedParamDefinitions;
			}
		}
        
		/// <summary>
		/// Initializes the three view lists and the error list, so that Views and ErrorMessages can
		/// be used before Read or CreateSheet assign anything.
		/// </summary>
		public SpoolSheet(UIDocument uiDoc)
		{
			_uiDoc = uiDoc;
			PlanViews = new List<BIMProViewPlan>();
			ElevationViews = new List<BIMProViewElevation>();
			IsometricViews = new List<BIMProViewIsometric>();
			ErrorMessages = new List<string>();
		}

		/// <summary>
		/// Wraps the document in a new UIDocument so both construction paths share one
		/// initialization.
		/// </summary>
		public SpoolSheet(Document doc)
			: this(new UIDocument(doc))
		{
		}

		/// <summary>
		/// Sets only the sheet and assembly. The view lists, ErrorMessages and _uiDoc keep their
		/// default null values with this constructor.
		/// </summary>
		public SpoolSheet(ViewSheet sheet, SpoolAssembly spoolAssembly)
		{
			Sheet = sheet;
			SpoolAssembly = spoolAssembly;
		}

		/// <summary>
		/// Creates either an assembly-owned sheet or a plain project sheet with the chosen
		/// titleblock symbol. Any other storage option throws, and that exception is caught below.
		/// </summary>
		public void CreateSheet(SpoolSheetSettings settings, Document doc, SpoolAssembly spoolAssembly, bool isBimProTitleblock)
		{
			try
			{
				if (settings.SheetStorageOption == SpoolSheetStorageOption.AssemblySheet)
				{
					Sheet = AssemblyViewUtils.CreateSheet(doc, spoolAssembly.Assembly.Id, settings.TitleblockSize.Symbol.Id);
				}
				else if (settings.SheetStorageOption == SpoolSheetStorageOption.ProjectSheet)
				{
					Sheet = ViewSheet.Create(doc, settings.TitleblockSize.Symbol.Id);
				}
				else
				{
					throw new NotImplementedException("Sheet Storage Location is not supported: " + settings.SheetStorageOption.ToString());
				}
				// Detaches any view template from the new sheet so the template cannot control the
				// sheet settings applied afterwards.
				if (Sheet.ViewTemplateId != ElementId.InvalidElementId)
				{
					Sheet.ViewTemplateId = ElementId.InvalidElementId;
				}
				SpoolAssembly = spoolAssembly;
				// The sheet number and the sheet name both take the assembly name. For example,
				// assembly "SP-01" gives sheet number "SP-01" and name "SP-01". Revit rejects a
				// duplicate sheet number, and that failure ends up in the catch below.
				Sheet.Name = (Sheet.SheetNumber = SpoolAssembly.Assembly.Name);
				// The same cell size is passed for the X and Y cell dimensions, so the titleblock
				// grid is made of square cells.
				ReadTitleblock(Sheet, this, settings.TitleblockMinX, settings.TitleblockMaxX, settings.TitleblockMinY, settings.TitleblockMaxY, SpoolSheetSettings.SheetCellSize, SpoolSheetSettings.SheetCellSize, calculateTitleblockOffset(settings));
				ReadLogo(Sheet, this, string.Empty);
			}
			catch (Exception e)
			{
				// Failures are recorded and logged, not rethrown. The caller's chain of steps
				// therefore continues on this sheet and reports the message afterwards.
				ErrorMessages.Add("Unable to create sheet");
				Log.Instance.Error(e);
			}
		}

		/// <summary>
		/// Returns only the sheets that were committed successfully. Assemblies that already have a
		/// sheet, or that are skipped for their member count, are left out without any error.
		/// </summary>
		internal static List<SpoolSheet> CreateSpoolSheets(UIDocument uiDoc, List<AssemblyInstance> assemblies, SpoolSheetSettings settings, DataMapDirector dataMapDirector, bool isRunHeadless = false)
		{
			Document _doc = uiDoc.Document;
			List<SpoolSheet> spoolSheets = new List<SpoolSheet>();
			if (assemblies.Count < 1)
			{
                // An empty input returns at once, before any transaction group or progress form is
                // opened.
                return spoolSheets;
			}

			// True when no custom titleblock is used, or when the custom map's family and symbol
			// names both start with the Fabpro cut-sheet prefix. A custom map that is null, or
			// that has only one of the two names matching, gives false.
			bool isBimProTitleblock = !settings.UseCustomTitleblock || (settings.UseCustomTitleblock && settings.TitleblockMap != null && settings.TitleblockMap.FamilyName.StartsWith("Fabpro_CutSheet_") && settings.TitleblockMap.SymbolName.StartsWith("Fabpro_CutSheet_"));
			// Keyed by assembly, so that several failures of the same assembly are joined into a
			// single row of the error dialog.
			Dictionary<AssemblyInstance, string> errorsByAssembly = new Dictionary<AssemblyInstance, string>(); //dictionary for storing errors
			try
			{
				// Assimilate at the end merges every inner transaction into a single undo step.
				using (TransactionGroup transactionGroup = new TransactionGroup(_doc, "Create Spool Sheet(s)"))
				{
					transactionGroup.Start();
					int count = assemblies.Count;
					ElementDataPool _sheetDataPool = new ElementDataPool(_doc);
					List<AssemblyInstance> createdAssemblies = new List<AssemblyInstance>();
					using (ObroLix.BRADELIA.WPF.ProgressForm progressForm = new ObroLix.BRADELIA.WPF.ProgressForm("Creating Spool Sheets", "Creating your Spool Sheets...", count, true, true, true))
					{
						// On failure this returns the empty list without assimilating the group,
						// so the work stays unmerged.
						using (Transaction transaction = new Transaction(_doc, "Reset Used Coordinates"))
						{
							transaction.Start();
							try
							{
								progressForm.SetMessage("Reset Used Coordinates");
								settings.LoadTitleblock(_doc);
								transaction.Commit();
							}
							catch (Exception e)
							{
								transaction.RollBack();
								Log.Instance.Error(e);
								progressForm.Close();
								return spoolSheets;
							}
						}

						// Used cell addresses are computed only when the settings do not already
						// hold some, so values supplied beforehand are kept.
						if (settings.UsedCellAddresses == null || settings.UsedCellAddresses.Count == 0)
						{
							settings.SetUsedCellAddresses(isBimProTitleblock);
						}
						
						using (Transaction transaction = new Transaction(_doc, "Load Families"))
						{
							transaction.Start();
							try
							{
								progressForm.SetMessage("Loading Families" + Environment.NewLine);
								settings.LoadFamilySymbols(_doc);
								transaction.Commit();
							}
							catch (Exception e)
							{
								transaction.RollBack();
								Log.Instance.Error(e);
								progressForm.Close();
								TaskDialog.Show("Load Families", "Failed to load families");
								return spoolSheets;
							}
						}

						progressForm.Increment();
						Log.Instance.Info("Spool Count: " + assemblies.Count.ToString());
						// Cancelling after setup still assimilates the loaded titleblock and
						// families, but returns no sheets.
						if (progressForm.IsCancelled)
						{
							transactionGroup.Assimilate();
							return spoolSheets;
						}
						Creation.FabProObjectSettings objectSettings = new Creation.FabProObjectSettings
						{
							TreatNonBoughtOutCapsAsCuts = settings.TreatNonBoughtOutCapsAsCuts, 
							TreatNonBoughtOutNipplesAsCuts = settings.TreatNonBoughtOutNipplesAsCuts, 
							TreatNonBoughtOutOLetsAsCuts = settings.TreatNonBoughtOutOLetsAsCuts, 
							UseCalculatedValues = true, 
							UseInterpretedEndPreps = settings.UseInterpretedEndPreps
						};
						ObroLix.ProjectManagement.FabProObjectFactory fabProObjectFactory = new ObroLix.ProjectManagement.FabProObjectFactory(_doc, objectSettings);
						// The pre-command values are cleared once before the loop. Each assembly's
						// pre-command automation then runs on the same shared data pool.
						dataMapDirector.PreCommandValues.Clear();
						foreach (AssemblyInstance assemblyInstance in assemblies)
						{
							// Members are gathered only when pre-command automation needs them.
							// Otherwise null is passed in.
							List<Element> preCommandElements = (dataMapDirector.PreCommandRunRequired || dataMapDirector.PreCommandValuesRequired) ? ElementSelections.GetMembers(assemblyInstance, _doc, true) : null;
							dataMapDirector.ProcessPreCommandAutomation(_sheetDataPool, preCommandElements);

							SpoolSheet spoolSheet = new SpoolSheet(_doc);
							progressForm.SetMessage("Creating your Spool Sheets: " + assemblyInstance.Name + "... ");
							// Assemblies that already own a sheet are skipped. They do not advance
							// the progress bar.
							if (!assemblyInstance.SheetExists(_doc))
							{
								Log.Instance.Info("Creating Spool Sheet for " + assemblyInstance.Name);
								List<Element> members = ElementSelections.GetMembers(assemblyInstance, _doc, false);
								// An assembly with a single member gets a sheet only when
								// SingleElementSpoolSheets is set.
								if (settings.SingleElementSpoolSheets || members.Count > 1)
								{
									using (Transaction transaction = new Transaction(_doc, "Create Spool Sheet"))
									{
										transaction.Start();
										try
										{
											
											// Filters to spoolable members, then maps them through
											// the factory pool. Elements whose pool entry is not a
											// BIMProElement_Revit are dropped from the spool.
											var filterExceptionElements = SpoolHelpers_Revit.GetSpoolableElements(members);
											var bimProElements = new List<BIMProElement_Revit>();
											foreach (Element element in filterExceptionElements)
											{
												BIMProElement_Revit bimProElement_Revit = fabProObjectFactory.ElementPool[element] as BIMProElement_Revit;
												if (bimProElement_Revit != null)
												{
													bimProElements.Add(bimProElement_Revit);
												}
											}
											SpoolAssembly spoolAssembly = new SpoolAssembly(bimProElements, assemblyInstance);
											try
											{
												// The service name is written only when the
												// parameter exists, is blank and is writable. A
												// parameter the user has already filled is left
												// unchanged.
												Parameter parameter = assemblyInstance.get_Parameter(FpServiceName.GUID);
												if (parameter != null && string.IsNullOrWhiteSpace(parameter.AsString()) && !parameter.IsReadOnly)
												{
													string serviceDatasNameString = ServiceData.GetServiceDatasNameString(ServiceData.GetServiceDatas(bimProElements));
													parameter.Set(serviceDatasNameString);
												}
											}
											catch (Exception exception)
											{
												// A failure here is logged, and sheet creation for
												// this assembly still continues.
												Log.Instance.Error(exception);
												progressForm.Close();
											}
											// The following steps run in this order inside the one
											// per-sheet transaction. Schedules and views are
											// created before extents, scales and viewports.
											// Continuations, north arrows, dimensions and tags
											// come after viewports.
											spoolSheet.CreateSheet(settings, _doc, spoolAssembly, isBimProTitleblock);
											spoolSheet.ResetElementParameters(fabProObjectFactory, settings);
											SpoolHelpers_Revit.ResetSpoolParameters(spoolAssembly);
											spoolAssembly.Assembly.SetAssemblyFabPartSpoolNames(spoolAssembly.Assembly.AssemblyTypeName);
											spoolAssembly.Assembly.SetAssemblyMemberSpoolNameParameters(spoolAssembly.Assembly.AssemblyTypeName);
											spoolSheet.SetTitleblockUsedCells(settings);
											spoolSheet.SetTitleblockParameters(settings, isBimProTitleblock);
											spoolSheet.CreateLogo(settings, isBimProTitleblock);
											spoolSheet.SetLogoLocation(settings, isBimProTitleblock);
											if (settings.OtherTabSettings.OtherScheduleDefinitions.Count > 0)
											{
												spoolSheet.CreateOtherSchedules(_doc, settings, assemblyInstance);
											}

											// The conduit schedule is created only when either
											// conduit-bend feature is enabled and the settings ask
											// for it to be placed on the sheet.
											if (BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.IsFeatureEnabled(BradeLia.Fab.Authentication.FeatureLocks.SendConduitBendsWithPreSpoolingData) ||
											    BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.IsFeatureEnabled(BradeLia.Fab.Authentication.FeatureLocks.SendConduitBendsWithRevitItems))
											{
												if (settings.ConduitScheduleSettings.PlaceOnSheet())
												{
													spoolSheet.CreateConduitSchedule(_doc, settings, assemblyInstance);
												}
											}

											spoolSheet.CreateSchedules(settings);
											spoolSheet.CreateViews(settings);

											// Extent recalculation, scaling and viewport placement
											// are skipped entirely when no view settings are
											// defined.
											if (settings.IsometricViewSettings.Count > 0 || settings.PlanViewSettings.Count > 0 || settings.ElevationViewSettings.Count > 0)
											{
												spoolSheet.recalculateViewExtents(settings);
												spoolSheet.SetViewScalesByGridSize(settings);
												spoolSheet.CreateViewports(settings);
											}
											spoolSheet.CreateContinuations(settings);
											spoolSheet.CreateNorthArrows(settings);
											// Dimensions are created only when at least one plan,
											// elevation or isometric setting has HasDimensions
											// set.
											if (((settings.PlanViewSettings.Count > 0) && settings.PlanViewSettings.Any(p => p.HasDimensions)) || 
											    (settings.ElevationViewSettings.Count > 0 && settings.ElevationViewSettings.Any(p => p.HasDimensions)) || 
											    (settings.IsometricViewSettings.Count > 0 && settings.IsometricViewSettings.Any(p => p.HasDimensions)))
											{
												spoolSheet.CreateDimensions(settings);
											}
											spoolSheet.CreateDimensionToGrids(settings);
											spoolSheet.CreateSizeTags(settings);
											if (settings.IsometricViewSettings.Count > 0 || settings.PlanViewSettings.Count > 0 || settings.ElevationViewSettings.Count > 0)
											{
												spoolSheet.CleanUpTitleblockViewOverlaps(settings);
											}
											transaction.Commit();

											// Messages are joined with "; ". For example, existing
											// text "A" plus the messages ["B","C"] becomes "A; B;
											// C".
											if (spoolSheet.ErrorMessages.Count > 0)
											{
												if (errorsByAssembly.ContainsKey(spoolSheet.SpoolAssembly.Assembly))
												{
													errorsByAssembly[spoolSheet.SpoolAssembly.Assembly] += "; " + string.Join("; ", spoolSheet.ErrorMessages);
												}
												else
												{
													errorsByAssembly.Add(spoolSheet.SpoolAssembly.Assembly, string.Join("; ", spoolSheet.ErrorMessages));
												}
												spoolSheet.ErrorMessages.Clear();
											}
										}
										catch (Exception sheetException)
										{
											// Rolling back discards the partly built sheet for
											// this assembly. continue then skips adding it to the
											// results.
											if (transaction.HasStarted())
											{
												transaction.RollBack();
											}
											Log.Instance.Error(sheetException);
											progressForm.Close();
											// When the spool assembly was set, its collected
											// messages are recorded. Otherwise the exception
											// message is recorded under the loop's assembly.
											if (spoolSheet.SpoolAssembly != null && spoolSheet.SpoolAssembly.Assembly != null)
											{
	                                            if (errorsByAssembly.ContainsKey(spoolSheet.SpoolAssembly.Assembly))
	                                            {
	                                                errorsByAssembly[spoolSheet.SpoolAssembly.Assembly] += "; " + string.Join("; ", spoolSheet.ErrorMessages);
	                                            }
	                                            else
	                                            {
	                                                errorsByAssembly.Add(spoolSheet.SpoolAssembly.Assembly, string.Join("; ", spoolSheet.ErrorMessages));
	                                            }
                                            }
                                            else
                                            {
	                                            errorsByAssembly.Add(assemblyInstance, sheetException.Message);
                                            }


                                            spoolSheet.ErrorMessages.Clear();
											continue;
										}
									}
									// Cancellation is checked only after a sheet has been
									// completed, so the sheet that is in progress always finishes
									// first.
									spoolSheets.Add(spoolSheet);
									createdAssemblies.Add(assemblyInstance);
									progressForm.Increment();
									if (progressForm.IsCancelled)
									{
										break;
									}
								}
							}
						}
					}

					// Post-command members come only from the assemblies whose sheets were created
					// in this run.
					IEnumerable<Element> postCommandElements = dataMapDirector.PostCommandRunRequired ? createdAssemblies.SelectMany((AssemblyInstance x) => ElementSelections.GetMembers(x, _doc, true)) : null;
					dataMapDirector.ProcessPostCommandAutomation(_sheetDataPool, postCommandElements);

					// Coloring and node tags for all sheets share one transaction. A failure rolls
					// back these steps for every sheet, but the sheets themselves stay committed.
					using (ObroLix.BRADELIA.WPF.ProgressForm postProgressForm = new ObroLix.BRADELIA.WPF.ProgressForm("Post Processing Spool Sheets", "Creating your Spool Sheets:" + Environment.NewLine, spoolSheets.Count, false, true, true))
					{
						try
						{
							using (Transaction transaction = new Transaction(_doc, "Spool Sheet Post Processing"))
							{
								transaction.Start();
								try
								{
									postProgressForm.SetMessage("Post processing spool sheets...");
									foreach (SpoolSheet createdSheet in spoolSheets)
									{
										createdSheet.ColorElements(settings);
										createdSheet.CreateNodeTags(settings);
										postProgressForm.Increment();
									}
									transaction.Commit();
								}
								catch (Exception postException)
								{
									if (transaction.HasStarted())
									{
										transaction.RollBack();
									}
									Log.Instance.Error(postException);
								}
							}
						}
						catch (Exception postFormException)
						{
							Log.Instance.Error(postFormException);
						}
					}

					transactionGroup.Assimilate();
				}
			}
			catch (Exception groupException)
			{
				Log.Instance.Error(groupException);
			}
			// In a headless run the collected errors are never shown. The returned list is then
			// the only result.
			if (!isRunHeadless && errorsByAssembly != null && errorsByAssembly.Count > 0)
            {
				RunErrorDlg dialog = new RunErrorDlg();
				dialog.Title = "Failed to Create Spool Sheets";
				dialog.pGroupBox.Header = dialog.Title;
				var errorObjects = new List<ErrorObject<AssemblyInstance>>();
				foreach (var error in errorsByAssembly)
				{
					ErrorObject<AssemblyInstance> errObject = new ErrorObject<AssemblyInstance>();
					errObject.Error = error.Value;
					errObject.ObjectName = error.Key.Name;
					errObject.ObjectType = "Spool";
					errObject.ObjectID = error.Key.Id.ToString();
					errorObjects.Add(errObject);
                }

				dialog.PopulateTable(errorObjects);
				MessageBox.Show("One or more of your Spool Sheets were not created properly. The following dialog will display the details.",
					"Sheet Creation Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				dialog.ShowDialog();
            }

            return spoolSheets;
		}

		/// <summary>
		/// Reads the spool assembly and fab objects first. If the sheet passed in is null or no
		/// longer valid, it finds the sheet from the assembly instead. The titleblock and logo are
		/// read before the views, and the views receive SheetGrid. Annotations are read for each
		/// view, followed by joints, the bill of materials and the cut list.
		/// </summary>
		public void Read(ObroLix.ProjectManagement.FabProObjectFactory factory, ViewSheet sheet, AssemblyInstance assembly, SpoolSheetSettings settings)
		{
			ReadSpoolSheetAssembly(factory.ElementPool, assembly, this);
			ReadFabProObjects(factory, SpoolAssembly, this);
			Sheet = sheet;
			if (Sheet == null || !Sheet.IsValidObject)
			{
				ReadSheet(assembly, this);
			}
			ReadTitleblock(Sheet, this, settings.TitleblockMinX, settings.TitleblockMaxX, settings.TitleblockMinY, settings.TitleblockMaxY, SpoolSheetSettings.SheetCellSize, SpoolSheetSettings.SheetCellSize, calculateTitleblockOffset(settings));
			ReadLogo(Sheet, this, string.Empty);
			PlanViews = ReadPlanViews(Sheet, SheetGrid, this);
			IsometricViews = ReadIsoViews(Sheet, SheetGrid, this);
			ElevationViews = ReadElevViews(Sheet, SheetGrid, this);
			foreach (BIMProViewPlan planView in PlanViews)
			{
				ReadPlanViewAnnotations(Sheet, planView);
			}
			foreach (BIMProViewElevation elevationView in ElevationViews)
			{
				ReadElevViewAnnotations(Sheet, elevationView);
			}
			foreach (BIMProViewIsometric isometricView in IsometricViews)
			{
				ReadIsoViewAnnotations(Sheet, isometricView);
			}
			ReadJointTracking(Sheet, this);
			ReadBillOfMaterials(Sheet, this);
			ReadCutList(Sheet, this);
		}

		/// <summary>
		/// Assigned only by the UIDocument constructor. The Document constructor reaches it through
		/// a wrapped UIDocument.
		/// </summary>
		private UIDocument _uiDoc;

		private const int DefaultViewScale = 40;
	}
}
