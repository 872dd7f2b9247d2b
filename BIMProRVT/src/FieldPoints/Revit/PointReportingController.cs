/*
 * Gathers the "FabPro_FieldPoint" Generic Model instances of a Revit document into a lazily cached
 * map keyed by point ID. Depending on the source mode, it takes them from the selection, the
 * active view or the whole model, and for the first two it also opens editable host families to
 * find nested points. The constructor builds the list of coordinate systems and the
 * parameter-based property columns. Edits from the form are written back inside transactions. The
 * view commands (isolate, ghost, section box, zoom) all act on the element IDs returned by
 * GetSelectedIds.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using FieldPoints.UI;
using BradeLia.Common.Interfaces;
using static BradeLia.Data.KeyDefs;
using BradeLia.Extensions;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using BradeLia.PropertyData;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Revit.PropertyData.PropertyKeyInterpreter;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Visibility = System.Windows.Visibility;

namespace FieldPoints.Revit
{
	/// <summary>
	/// Revit implementation of the point-report controller. One instance is bound to a single
	/// UIDocument and that document's settings.
	/// </summary>
	class PointReportingController : IPointReportingController
	{
		Document Doc;
		UIDocument ActiveUIDoc;
		public List<FieldPointPropertyVM> AvailablePropertyViews;

		/// <summary>
		/// Cache behind FieldPoints. It stays null until first read and is replaced wholesale by
		/// ReloadFieldPoints. Keys are FieldPoint.ID values.
		/// </summary>
		Dictionary<int, IFieldPoint> _fieldPoints;
		public override Dictionary<int, IFieldPoint> FieldPoints
		{
			get
			{
				// The first read loads from the model, which in Selection or ActiveView mode may
				// open and close family documents.
				if(this._fieldPoints == null)
				{
					this._fieldPoints = GetFieldPoints();
				}
				return this._fieldPoints;
			}
			protected set
			{
				this._fieldPoints = value;
			}
		}

		public override bool IsIsolated { get; set; }

		public override Visibility SelectButtonVisibility { get; }

		public override Visibility RetainButtonVisibility { get; }

		public override bool IsScopeBoxed { get; set; }

		public override bool IsScopeBoxable { get; }

		public override bool IsGhosted { get; set; }

		public override bool RetainVisibilityGraphics { get; set; }

		public override bool IsZoomTo { get; set; }

		ViewController RevitViewController;
		/// <summary>
		/// Order matters here. The base point and survey point systems are added first, followed by
		/// one system per project location, because an empty CoordinateSystem setting defaults to
		/// the first entry.
		/// </summary>
		public PointReportingController(UIDocument uiDoc, PointReportingSettings settings)
			: base(settings)
		{
			this.ActiveUIDoc = uiDoc;
			this.Doc = uiDoc.Document;

			this.coordinateSystems.Add(PointReportCoordinateSystem_Revit.CreateBasePointCoordinateSystem(this.Doc));
			this.coordinateSystems.Add(PointReportCoordinateSystem_Revit.CreateSurveyPointCoordinateSystem(this.Doc));

			RevitViewController = new ViewController(uiDoc, null, null, null);
			Settings = settings;
			foreach(var location in this.Doc.ProjectLocations.Cast<ProjectLocation>())
			{
				this.coordinateSystems.Add(new PointReportCoordinateSystem_Revit(this.Doc, location));
			}
			if(settings.CoordinateSystem == null || settings.CoordinateSystem == string.Empty)
			{
				// Writes into the caller's settings object, so the chosen default is visible
				// outside this controller.
				settings.CoordinateSystem = this.coordinateSystems.First().Name;
			}

			// Reading FieldPoints inside getAvailablePropertyViews triggers the initial point load
			// during construction.
			AvailablePropertyViews = getAvailablePropertyViews();
		}

		/// <summary>
		/// Builds one column per parameter definition found on the loaded point instances, using
		/// only the parameter builder. Definitions that are not parameter definitions are dropped.
		/// With a key named "Mark" and a source label "Revit Instance Parameter", the column header
		/// becomes "Mark Revit Instance Parameter".
		/// </summary>
		List<FieldPointPropertyVM> getAvailablePropertyViews()
		{
			List<FamilyInstance> objects = this.FieldPoints.Values.Select(x => (x as FieldPoint).FieldPointInstance).ToList();
			List<IPropDefsBuilder> builders = new List<IPropDefsBuilder>() { new DefsBuilder_Parameter() };
			var factory = new PropDefsFactory(ActiveUIDoc.Document);
			List<IElementPropertyDefinition> definitions = factory.ConstructDefinitions(objects, builders);

			List<FieldPointPropertyVM> fieldPointPropertyVMs = new List<FieldPointPropertyVM>();

			foreach(var definition in definitions)
			{
				IParameter_PropDefinition paramPropDef = definition as IParameter_PropDefinition;
				if(paramPropDef != null)
				{
					string paramSource = getParameterSource(paramPropDef);
					fieldPointPropertyVMs.Add(new FieldPointPropertyVM(new CustomColumn(definition.PropertyKey, definition.PropertyKey.Name + " " + paramSource, paramSource)));
				}
			}

			return fieldPointPropertyVMs;
		}

		/// <summary>
		/// Checks the definition as built-in, then shared, then family parameter, and returns the
		/// first match. Any other kind gets the plain "Parameter" label.
		/// </summary>
		string getParameterSource(IElementPropertyDefinition paramPropDef)
		{
			var builtIn = paramPropDef as BuiltInParameterDefinition;
			if(builtIn != null)
			{
				return $"Revit {builtIn.ParameterSource} Parameter";
			}
			var sharedParam = paramPropDef as SharedParameterDefinition;
			if(sharedParam != null)
			{
				// A shared parameter whose key appears in the BIMPro_SharedParameters grouping is
				// labelled BradeLia; every other shared parameter is labelled Shared.
				if(!BradeLia.Revit.PropertyData.PropDefs.Groupings.BIMPro_SharedParameters.Any(x => x.PropertyKey.Equals(paramPropDef.PropertyKey)))
				{
					return $"Shared {sharedParam.ParameterSource} Parameter";
				} else
				{
					return $"BradeLia {sharedParam.ParameterSource} Parameter";
				}
			}
			var familyParam = paramPropDef as FamilyParameterDefinition;
			if(familyParam != null)
			{
				if(familyParam.IsBIMProFamilyParameter)
				{
					return $"BradeLia Family {familyParam.ParameterSource} Parameter";
				} else
				{
					return $"Family {familyParam.ParameterSource} Parameter";
				}
			}

			return "Parameter";
		}

		/// <summary>
		/// Collects field points for the current source mode. Direct instances must be Generic
		/// Models whose family name is exactly "FabPro_FieldPoint". In Selection and ActiveView
		/// modes, every other family instance's editable family is opened and searched for nested
		/// field points, which are paired with their host instance. Model mode finds only top-level
		/// instances. Any other mode yields an empty map.
		/// </summary>
		public Dictionary<int, IFieldPoint> GetFieldPoints()
		{
			List<FamilyInstance> selection = new List<FamilyInstance>();
			List<Tuple<FamilyInstance, FamilyInstance>> nestedSelection = new List<Tuple<FamilyInstance, FamilyInstance>>();
			// Family documents opened below stay open until their nested points have been read.
			List<Document> familyDocs = new List<Document>();

			if(this.Settings.SourceMode == PointReportingSettings.PointSource.Selection)
			{
				var selectedElements = ActiveUIDoc.GetSelectedElements();
				var selected = selectedElements.Where(p => p is FamilyInstance).Cast<FamilyInstance>().ToList();

				selection = selected.Where(p =>
					p.Symbol != null &&
					p.Category != null &&
					p.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel &&
					p.Symbol.FamilyName == "FabPro_FieldPoint"
				).ToList();

				// The remaining non-point instances are the candidates that may host nested field
				// points.
				var otherFamilies = selected.Except(selection);
				foreach(var op in otherFamilies)
				{
					var f = op.Symbol.Family;
					if(f != null && f.IsEditable)
					{
						// EditFamily opens a separate family document so that nested instances can
						// be searched. Families that cannot be edited are skipped.
						var fDoc = Doc.EditFamily(f);
						familyDocs.Add(fDoc);
						// Nested instances are looked up by name inside the opened family document
						// rather than in the project.
						var nestedFps = NestedFamilyUtils.GetFilteredNestedFamilyInstances("FabPro_FieldPoint", "FabPro_FieldPoint", fDoc, false);
						if(nestedFps.Count > 0)
						{
							foreach(var fp in nestedFps)
							{
								// Item1 is the host instance in the project and Item2 is the
								// nested instance in the family document. FieldPoint combines the
								// two.
								nestedSelection.Add(new Tuple<FamilyInstance, FamilyInstance>(op, fp));
							}
						}
					}
				}
			}
			else if(Settings.SourceMode == PointReportingSettings.PointSource.ActiveView)
			{
				var viewCollector = new FilteredElementCollector(Doc, ActiveUIDoc.ActiveView.Id);
				var viewSelection = viewCollector.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
				selection = viewSelection.Where(p =>
					p.Symbol != null &&
					p.Category != null &&
					p.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel &&
					p.Symbol.FamilyName == "FabPro_FieldPoint"
				).ToList();

				var otherFamilies = viewSelection.Except(selection).ToList();
				foreach(var op in otherFamilies)
				{
					var f = op.Symbol.Family;
					if(f != null && f.IsEditable)
					{
						Document fDoc = null;
						// Unlike the Selection branch, a failure to open a family here is logged
						// and that family is skipped, so one bad family does not stop the scan.
						try
						{
							fDoc = Doc.EditFamily(f);
						}
						catch(Exception ex)
						{
							BradeLia.Logging.Log.Instance.Error(ex);
						}
						if(fDoc != null)
						{
							familyDocs.Add(fDoc);
							var nestedFps = NestedFamilyUtils.GetFilteredNestedFamilyInstances("FabPro_FieldPoint", "FabPro_FieldPoint", fDoc, false);
							if(nestedFps.Count > 0)
							{
								foreach(var fp in nestedFps)
								{
									nestedSelection.Add(new Tuple<FamilyInstance, FamilyInstance>(op, fp));
								}
							}
						}
					}
				}
			}
			else if(Settings.SourceMode == PointReportingSettings.PointSource.Model)
			{
				// Model mode finds no nested points, so nestedSelection stays empty and no family
				// documents are opened.
				var collector = new FilteredElementCollector(Doc);
				var modelSelection = collector.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
				selection = modelSelection.Where(p =>
					 p.Symbol != null &&
					 p.Category != null &&
					 p.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel &&
					 p.Symbol.FamilyName == "FabPro_FieldPoint"
				).ToList();
			}

			Dictionary<int, IFieldPoint> familyPoints = new Dictionary<int, IFieldPoint>();
			foreach(var se in selection)
			{
				var sePt = new FieldPoint(se, Doc);
				if(sePt != null)
				{
					// Dictionary.Add throws on a repeated ID. Direct points are therefore expected
					// to have unique IDs.
					familyPoints.Add(sePt.ID, sePt);
				}
			}

			foreach(var tuple in nestedSelection)
			{
				var sePt = new FieldPoint(tuple.Item1, tuple.Item2);
				if(sePt != null)
				{
					// When a nested point shares an ID with a point already stored, the first one
					// is kept and a warning names the later point.
					if(!familyPoints.ContainsKey(sePt.ID))
					{
						familyPoints.Add(sePt.ID, sePt);
					} 
					else
					{
						BradeLia.Logging.Log.Instance.Warn("Field point with the same name \"" + sePt.Name + "\" already exists");
					}
				}
			}

			foreach(var familyDoc in familyDocs)
			{
				// Closes without saving, discarding anything in the opened family documents once
				// all nested points have been built.
				familyDoc.Close(false);
			}

			return familyPoints;
		}

		/// <summary>
		/// Used to reload all points from revit 
		/// </summary>
		public override void ReloadFieldPoints()
		{
			// Bypasses the lazy getter so the cache is rebuilt immediately from the current model.
			this._fieldPoints = this.GetFieldPoints(); 
		}
		/// <summary>
		/// The save dialog only supplies a folder and a base name; the report file itself is not
		/// written here. Choosing "Point Report.csv" makes each additional export use the folder
		/// and the name "Point Report". Once the exports finish, that folder is opened.
		/// </summary>
		public override void ExportOther(DataGrid dg)
		{
			var saveFileDialog = new SaveFileDialog();
			saveFileDialog.Title = "Save Point Export:";
			saveFileDialog.Filter = Settings.FileFormat.GetFileDialogFilter();
			saveFileDialog.FileName = "Point Report";
			saveFileDialog.FileName += Settings.FileFormat.GetDefaultExtension();

			// ShowDialog returns a nullable bool, so only an explicit true continues. Cancel and
			// close both return.
			if(saveFileDialog.ShowDialog() != true)
			{
				return;
			}

			var str = saveFileDialog.FileName;
			try
			{
				foreach(PointReportAdditionalExport aExport in Settings.AdditionalExports)
				{
					if(aExport == PointReportAdditionalExport.DXF)
					{
						Doc.Export(Path.GetDirectoryName(str), Path.GetFileNameWithoutExtension(str),
						new List<ElementId>() { Doc.ActiveView.Id }, new DXFExportOptions());
					}
					else if(aExport == PointReportAdditionalExport.DWG)
					{
						Doc.Export(Path.GetDirectoryName(str), Path.GetFileNameWithoutExtension(str),
						new List<ElementId>() { Doc.ActiveView.Id }, new DWGExportOptions());
					}
					else if(aExport == PointReportAdditionalExport.IFC)
					{
						// An IFC failure is rolled back and logged, and the loop goes on. DXF and
						// DWG failures reach the outer catch instead, which skips the remaining
						// exports and the folder opening.
						using(var t = new Transaction(Doc, "IFC Export"))
						{
							try
							{
								t.Start();
								Doc.Export(Path.GetDirectoryName(str), Path.GetFileNameWithoutExtension(str), new IFCExportOptions());
								t.Commit();
							}
							catch(Exception ex)
							{
								t.RollBack();
								Log.Instance.Error(ex.Message);
							}
						}
					}
				}

				System.Diagnostics.Process.Start(Path.GetDirectoryName(str));
			}
			catch(Exception ex)
			{
				Log.Instance.Error(ex.Message);
			}
		}
		public override void UpdatePoints(List<IFieldPoint> fieldPoints)
		{
			// FirstOrDefault() gives null when no coordinate system has the configured name, so the
			// null check below returns for a missing match.
			var coordinateSystem = coordinateSystems.Where(c => c.Name == Settings.CoordinateSystem).FirstOrDefault();
			if(coordinateSystem == null)
			{
				return;
			}

			var currentFieldPoints = new HashSet<IFieldPoint>(new FieldPointComparer());

			// Points are re-read from the model before the transaction starts, because family
			// documents cannot be opened while it is open. Matching uses the current state and
			// not the cached FieldPoints. The comparer decides which incoming points count as
			// existing ones to update; all the others are created as new instances.
			currentFieldPoints.UnionWith(this.GetFieldPoints().Values);

			using(Transaction trans = new Transaction(Doc, "Add or Update Field Points"))
			{
				trans.Start();
				try
				{
					// The point family symbol must be active before NewFamilyInstance can place
					// it, so it is activated inside the transaction.
					var type = new FP_FieldPoint(Doc);

					var fs = type.FamilySymbol;
					if(fs != null && !fs.IsActive)
					{
						fs.Activate();
					}
					var fieldPointType = type.FamilySymbol;

					List<IFieldPoint> newPoints = new List<IFieldPoint>();
					// Maps each incoming point to the model point the comparer matched. The
					// dictionary key uses default equality, not the comparer, so adding the same
					// incoming object twice throws and the whole transaction rolls back.
					Dictionary<IFieldPoint, IFieldPoint> updatePoints = new Dictionary<IFieldPoint, IFieldPoint>();
					foreach(var fp in fieldPoints)
					{
						if(currentFieldPoints.Contains(fp))
						{
							IFieldPoint fpActual;
							// TryGetValue returns the stored set member, which is the model-side
							// FieldPoint, so the edits go to its real instance.
							currentFieldPoints.TryGetValue(fp, out fpActual);
							updatePoints.Add(fp, fpActual);
						}
						else
						{
							newPoints.Add(fp);
						}
					}

					foreach(var update in updatePoints)
					{
						var point = update.Key;
						var revit_point = update.Value as FieldPoint;
						var inst = revit_point.FieldPointInstance;

						// The form's points are already taken back into model coordinates, so the
						// difference between the target and the current location is what gets
						// moved. Moving by the full target would add it to the existing position.
						// Near-zero differences are skipped so that unchanged points are not
						// touched.
						System.Numerics.Vector3 revitLocation = point.Location - revit_point.Location;
						// For example, a target of (10, 5, 0) with a current location of (8, 5, 0)
						// moves the instance by (2, 0, 0).
						if(!revitLocation.IsAlmostEqualTo_Point(System.Numerics.Vector3.Zero))
						{
							// X, Y, Z values from the form are in feet
							inst.Location.Move(revitLocation.AsXYZ());
						}

						// Existing points get type, description and status updated but not their
						// name. The null-conditional skips any parameter the instance lacks.
						inst.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointType.GUID)?.Set(point.PointType.GetDescription());
						inst.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointDescription.GUID)?.Set(point.Description);
						inst.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_point_status.GUID)?.Set(point.Status.GetDescription());
					}

					foreach(var newPoint in newPoints)
					{
						// X, Y, Z values from the form are in feet, in model coordinates
						var fi = this.Doc.Create.NewFamilyInstance(newPoint.Location.AsXYZ(), fieldPointType, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
						fi.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointType.GUID)?.Set(newPoint.PointType.GetDescription());
						fi.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointName.GUID)?.Set(newPoint.Name);
						fi.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointDescription.GUID)?.Set(newPoint.Description);
						fi.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_point_status.GUID)?.Set(newPoint.Status.GetDescription());
					}
					// Commit comes before the success message. Any exception above undoes every
					// move and parameter change made in this call.
					trans.Commit();
					TaskDialog.Show("Success", "Field Points Successfully Added / Updated");
				}
				catch(Exception ex)
				{
					Log.Instance.Error(ex);
					trans.RollBack();
					TaskDialog.Show("Error", "Field Points Failed to Add / Update\n" + ex.Message);
				}
			}
		}

		/// <summary>
		/// Returns the display value of a property of a field point
		/// </summary>
		/// <param name="key">Key of the property</param>
		/// <param name="fieldPoint">RevitFieldPoint</param>
		/// <returns>PropertyVaue</returns>
		public override string GetPropertyValue(PropertyKey key, IFieldPoint fieldPoint)
		{
			// Returns an empty string when the instance, the property definition for the key, or
			// the property value is missing.
			var fpInstance = (fieldPoint as FieldPoint).FieldPointInstance;
			if(fpInstance == null)
			{
				return string.Empty;
			}
			var propDef = PropertyKeyInterpreter.GetElementPropertyDefinition(key);
			return propDef?.GetProperty(fpInstance)?.DisplayValue ?? string.Empty;
		}

		/// <summary>
		/// Returns a list of ElementIds from the current selection list
		/// </summary>
		public List<ElementId> GetElementIds()
		{
			// Negative IDs from the selection list are dropped before they are converted to Revit
			// ElementIds.
			return this.GetSelectedIds().Where(x => x >= 0).Select(x => ElementIdUtils.New(x)).ToList();
		}

		#region Select

		/// <summary>
		/// Resets the isolation of points in the active view
		/// </summary>
		public override void IsolateReset()
		{
			this.RevitViewController.ResetIsolate();
		}

		/// <summary>
		/// Isolate all selected points using temporary hide tool in active view
		/// </summary>
		public override void IsolateSelection()
		{
			this.RevitViewController.VisibilityIsolate(GetElementIds(), false);
		}

		/// <summary>
		/// Resets all points in selection to unfaded, not scope boxed and remove from isolation
		/// </summary>
		public override void Reset()
		{
			RevitViewController.ResetAll();
		}


		#endregion

		#region Dataview manipulations

		public override void ClearSelection()
		{
		}

		public override void SelectInView()
		{
		}
		#endregion

		#region Ghost
		/// <summary>
		/// Resets all points to remove them from fade when fade is called
		/// </summary>
		public override void GhostReset()
		{
			this.RevitViewController.ResetGhost();
		}

		/// <summary>
		/// Fades visibility of all selected points.
		/// </summary>
		public override void GhostSelection()
		{
			this.RevitViewController.VisibilityGhost(this.GetElementIds(), null);
		}
		#endregion

		#region Bounding Box

		/// <summary>
		/// Resets the section box of the active view
		/// </summary>
		public override void ScopeBoxReset()
		{
			this.RevitViewController.ResetSectionBox();
		}

		/// <summary>
		/// Sets a section box around the current selection
		/// </summary>
		public override void ScopeBoxSelection()
		{
			this.RevitViewController.SetSectionBox(this.GetElementIds());
		}

		#endregion

		#region Zoom
		/// <summary>
		/// Zooms/crops view boundary to include the selected points
		/// </summary>
		public override void ZoomExtents()
		{
			try
			{
				List<Autodesk.Revit.DB.ElementId> idList = this.GetElementIds();

				// GetElementIds always returns a list, so in practice only the emptiness check
				// matters here.
				if(idList != null && idList.Any())
				{
					ActiveUIDoc.ShowElements(idList);
				}
			}
			catch(Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Zooms/crops view boundary to includes only selected points
		/// </summary>
		public override void ZoomSelection()
		{
			try
			{
				List<Autodesk.Revit.DB.ElementId> idList = GetElementIds();
				if(idList.Count > 0)
				{
					ActiveUIDoc.ShowElements(idList);
				}
			}
			catch(Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		#endregion

		/// <summary>
		/// Renumbers the points
		/// </summary>
		public override void Rename(string prefix, int number)
		{
			// Names follow the order of GetSelectedIds. With prefix "P" and number 1, three points
			// become P1, P2 and P3. An element without the name parameter still uses up a number.
			List<ElementId> elementIds = GetElementIds();
			using(var trans = new Transaction(Doc, "Renumber Points"))
			{
				trans.Start();
				foreach(var id in elementIds)
				{
					Doc.GetElement(id).get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointName.GUID)?.Set(prefix + number);
					number++;
				}
				trans.Commit();
			}
		}

		/// <summary>
		/// Retrieves all the point instances actually in the file
		/// </summary>
		public override Dictionary<int, IFieldPoint> GetInstancePoints(Dictionary<int, IFieldPoint> points)
		{
			Dictionary<int, IFieldPoint> instancePoints = new Dictionary<int, IFieldPoint>();
			foreach(var point in points)
			{
				IFieldPoint existing = point.Value;
				FamilyInstance inst = this.Doc.GetElement(ElementIdUtils.New(existing.ID)) as FamilyInstance;
				if(inst != null)
				{
					FieldPoint instPt = new FieldPoint(inst, this.Doc);
					instPt.X = existing.X;
					instPt.Y = existing.Y;
					instPt.Z = existing.Z;
					instPt.PointType = existing.PointType;
					instPt.Status = existing.Status;
					instPt.Description = existing.Description;
					instPt.Host = existing.Host;
					instPt.Nested = existing.Nested;

					instancePoints.Add(instPt.ID, instPt);
				}
			}
			return instancePoints;
		}
	}
}
