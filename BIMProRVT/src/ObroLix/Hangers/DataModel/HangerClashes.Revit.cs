/*
 * Shows and recolours hanger clashes in a Revit 3D view. The constructor takes the active 3D view
 * as the working view and records its section box, orientation and override state. It then
 * detaches any view template and applies a dimming filter for the assembly categories. Clashes
 * come either from saved settings or from a HangerSetFactory built lazily over that view.
 * Selection changes flow through ShowClashesInModel into Color, which writes per-element overrides
 * in a transaction. ResetSectionBox and ResetCameraView restore the recorded state. If the active
 * view is not 3D, the view and factory stay null and the view-dependent methods cannot work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ObroLix.DrawingAndProductivity;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace ObroLix.Hangers.DataModel
{
	public class HangerClashesDataModel_Revit : HangerClashesDataModel
	{
		internal SettingsXML<HangerClashesSettings> Settings { get; set; }

		protected View3D HangerClashesModelView { get; private set; }

		/// <summary>
		/// Look for elements that are neither hangers nor clashing: grey at 50% transparency when
		/// the toggle is on, otherwise the empty override set recorded at view creation. A new
		/// empty set is the fallback when that field has not been assigned yet.
		/// </summary>
		protected OverrideGraphicSettings UnselectedOGS => (IsTransparencyToggled
				? _dimmedOGS
				: _originalGraphicOverrides)
				?? new OverrideGraphicSettings();

		/// <summary>
		/// Null when no 3D view was found, because the loader is only assigned in that case.
		/// </summary>
		internal HangerSetFactory HangerSetFactory => _hangerSetFactoryLoader?.Value;

		public override bool IsTransparencyToggled
		{
			get
			{
				return Get(false);
			}
			// ResetSectionBox repaints every view element with the new UnselectedOGS. The
			// selection colours are then painted on top of it, which is why the reset must come
			// first.
			set
			{
				SetNotify(value);

				ResetSectionBox();

				if (SelectedClashes.Any())
				{
					Color(PreviousSelectedIds, SelectedHangerIds, SelectedClashingIds);
				}
			}
		}

		protected const string NotMissingElementsFilterName = "Not_HangerClashes";

		/// <summary>
		/// Categories the view filter is built on, so these elements take the unselected look.
		/// </summary>
		private static List<BuiltInCategory> _notHangerCategories =
				CategoryHelpers.AssemblyCategories.ToList();

		private bool _originalSectionBoxIsActive;

		private Autodesk.Revit.DB.BoundingBoxXYZ _originalSectionBox;

		private Autodesk.Revit.DB.FillPatternElement _solidFillPattern;

		private Lazy<HangerSetFactory> _hangerSetFactoryLoader;

		private Autodesk.Revit.DB.OverrideGraphicSettings _dimmedOGS;

		private Autodesk.Revit.DB.OverrideGraphicSettings _selectedHangerOGS;

		private Autodesk.Revit.DB.OverrideGraphicSettings _selectedClashedElementsOGS;

		private Autodesk.Revit.DB.OverrideGraphicSettings _originalGraphicOverrides;

		private Autodesk.Revit.DB.ViewOrientation3D _originalViewOrientation;

		private UIDocument _uiDoc;

		private IEnumerable<HangerClash> _previousSelectedClashes = new List<HangerClash>();

		/// <summary>
		/// Override settings are built before the view is configured. UnselectedOGS is read as an
		/// argument before createHangerClashesModelView sets _originalGraphicOverrides, so the
		/// filter gets the dimmed settings or the empty fallback.
		/// </summary>
		public HangerClashesDataModel_Revit(UIDocument uiDoc, SettingsXML<HangerClashesSettings> settings)
		{
			//	Settings
			_uiDoc = uiDoc;
			Settings = settings;

			//	Initialize OverrideGraphicSettings
			initializeOverrideGraphicsSettings();

			//	Create HangerClashes ModelView
			HangerClashesModelView = createHangerClashesModelView(_uiDoc.Document, UnselectedOGS);

			if (HangerClashesModelView != null)
			{
				//	Set Active View to HangerClashes ModelView
				_uiDoc.SetActiveView_Safe(HangerClashesModelView);

				_hangerSetFactoryLoader = new Lazy<HangerSetFactory>(() => new HangerSetFactory(HangerClashesModelView));
			}

			// Saved clashes are loaded under IsDataLoading, in the same way as RunClashDetection.
			if (Settings?.XMLSettings?.HangerClashes?.Any() == true)
			{
				IsDataLoading = true;

				HangerClashes.AddRange(Settings.XMLSettings.HangerClashes);

				UpdateFilterCollections();

				IsDataLoading = false;
			}
		}

		/// <summary>
		/// Replaces the clash list. Without a factory the list is left empty, but the filter
		/// collections are still refreshed.
		/// </summary>
		public override void RunClashDetection()
		{
			IsDataLoading = true;

			HangerClashes.Clear();

			if (HangerSetFactory != null)
			{
				var clashes = HangerSetFactory.GetHangerClashes();

				if (clashes.Any())
				{
					HangerClashes.AddRange(clashes);
				}
			}

			UpdateFilterCollections();

			IsDataLoading = false;
		}

		/// <summary>
		/// Writes the clash table to a user-chosen CSV file and opens it with the associated
		/// program. Cancelling the dialog returns at once, and any exception is logged, not thrown.
		/// </summary>
		public override void ExportClashesToCsv()
		{
			try
			{
				string csvFilepath = string.Empty;

				using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog())
				{
					saveFileDialog.Title = "Save CSV Export:";
					saveFileDialog.Filter = "CSV Files (*.csv) | *.csv";
					saveFileDialog.DefaultExt = ".csv";
					saveFileDialog.FileName = "Hanger Clash Report.csv";

					if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					{
						return;
					}

					csvFilepath = saveFileDialog.FileName;
				}

				if (!string.IsNullOrEmpty(csvFilepath))
				{
					var clashesTable = HangerClashes.CreateDataTable(true);

					if (clashesTable != null)
					{
						clashesTable.CreateCsv(csvFilepath);

						if (File.Exists(csvFilepath))
						{
							Process.Start(csvFilepath);
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.Instance.Error(e, "Failed to export Hanger Clashes data to CSV file.");
			}
		}

		/// <summary>
		/// Repaints only when the two selections differ in either direction, as compared by Except.
		/// For example, old {A,B} and new {B,A} gives no repaint, while {A} and {A,C} does. The
		/// snapshot is copied with ToList so later changes to SelectedClashes cannot alter it.
		/// </summary>
		public override void SelectClashesInModel()
		{
			if (_previousSelectedClashes.Except(SelectedClashes).Any()
					|| SelectedClashes.Except(_previousSelectedClashes).Any())
			{
				ShowClashesInModel();
			}

			_previousSelectedClashes = SelectedClashes.ToList();
		}

		public override void ShowClashesInModel()
		{
			if (!AnyClashSelected)
			{
				return;
			}

			// Order matters: first zoom to the hangers, then repaint, then remember the painted
			// ids so the next call returns them to the unselected look.
			SetSelection(SelectedHangerIds);
			Color(PreviousSelectedIds, SelectedHangerIds, SelectedClashingIds);
			PreviousSelectedIds = SelectedHangerIds.Concat(SelectedClashingIds).ToList();
		}

		/// <summary>
		/// The three colour passes share one transaction and run in order, so a later pass
		/// overwrites an earlier one. For example, id 42 that was previously selected and is still
		/// a hanger is first reset, then painted red. The outer catch covers failures in id
		/// conversion or transaction setup.
		/// </summary>
		public override void Color(IEnumerable<int> previousSelectedIds, IEnumerable<int> selectedHangerIds, IEnumerable<int> selectedClashingIds)
		{
			try
			{
				var previousSelectedElementsIdCollection = previousSelectedIds.Select(p => new ElementId(p)).ToList();
				var selectedClashingElementIdCollection = selectedClashingIds.Select(p => new ElementId(p)).ToList();
				var selectedHangerElementIdCollection = selectedHangerIds.Select(p => new ElementId(p)).ToList();

				using (var trans = new Transaction(_uiDoc.Document, "Hanger Clashes"))
				{
					trans.Start();

					try
					{
						color(previousSelectedElementsIdCollection, UnselectedOGS);

						color(selectedHangerElementIdCollection, _selectedHangerOGS);

						color(selectedClashingElementIdCollection, _selectedClashedElementsOGS);

						trans.Commit();
					}
					catch (Exception ex)
					{
						// The rollback discards any partial colouring before the error is logged.
						trans.RollBack();
						Log.Instance.Error(ex, "Failed to color clash elements.");
					}
				}
			}
			catch (Exception e)
			{
				Log.Instance.Error(e, "Failed to color clash elements.");
			}
		}

		/// <summary>
		/// Empty input does nothing.
		/// </summary>
		public override void SetSelection(IEnumerable<int> selectedHangerIds)
		{
			var selectedElementIdCollection = selectedHangerIds.Select(p => new ElementId(p)).ToList();

			if (selectedElementIdCollection.Count > 0)
			{
				// The selection is set and then read back. If none of the ids survive, the
				// elements are treated as gone and a message is shown instead of zooming.
				_uiDoc.Selection.SetElementIds(selectedElementIdCollection);
				var oUidoc_Selection = _uiDoc.Selection.GetElementIds();

				if (!oUidoc_Selection.Any())
				{
					TaskDialog.Show("Hangers are not found", "The selected hangers are no longer in the view.");
					return;
				}

				_uiDoc.ShowElements(oUidoc_Selection);
				// The selection is cleared again, so it is only used to drive ShowElements.
				_uiDoc.Selection.SetElementIds(new List<ElementId>());
			}
		}

		/// <summary>
		/// Crops the view to the hangers' combined bounding box, enlarged by 3 in model units.
		/// </summary>
		public override void SetSectionBox(IEnumerable<int> selectedHangerIds)
		{
			using (var transaction = new Transaction(_uiDoc.Document, "Hanger Clashes"))
			{
				try
				{
					transaction.Start();

					var hangerElementIds = selectedHangerIds.Select(x => new ElementId(x)).ToList();
					var bbox = _uiDoc.Document.GetElementsBBox(hangerElementIds).GetEnlargedBBox(3);

					HangerClashesModelView.SetSectionBox(bbox);

					// Committing before the pick prompt makes the section box visible while the
					// prompt waits. The hangers are preselected as references until the user ends
					// the prompt.
					transaction.Commit();

					var oISel = new ISel();
					var oRefList = hangerElementIds.Select(x => new Reference(_uiDoc.Document.GetElement(x))).ToList();
					var oPickedOband = _uiDoc.Selection.PickObjects_Safe(ObjectType.Element, oISel, "Temporary view of selected items from Fabrication Properties. Esc to return.", oRefList);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Zooms the open UI view of the working view to fit, then restores the orientation
		/// recorded at construction.
		/// </summary>
		public override void ResetCameraView()
		{
			var hangerUI = _uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId == HangerClashesModelView.Id);

			if (hangerUI != null)
			{
				hangerUI.ZoomToFit();
			}

			using (var transaction = new Transaction(_uiDoc.Document, "Reset Camera View"))
			{
				transaction.Start();
				HangerClashesModelView.SetOrientation(_originalViewOrientation);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Restores the recorded section box and its active flag. Every element returned for the
		/// active view is then repainted with UnselectedOGS, which clears the selection colours.
		/// </summary>
		public override void ResetSectionBox()
		{
			using (var transaction = new Transaction(_uiDoc.Document, "Reset Isolation"))
			{
				transaction.Start();
				{
					HangerClashesModelView.SetSectionBox(_originalSectionBox);
					HangerClashesModelView.IsSectionBoxActive = _originalSectionBoxIsActive;
					List<Element> selectedElements = Selections.GetActiveViewElements(_uiDoc.Document);

					if (selectedElements.Count > 0)
					{
						color(selectedElements, UnselectedOGS);
					}
				}
				transaction.Commit();
			}
		}

		private void initializeOverrideGraphicsSettings()
		{
			// First throws if the document has no solid fill pattern, so construction fails before
			// any view change.
			this._solidFillPattern =
					new FilteredElementCollector(this._uiDoc.Document)
						.OfClass(typeof(FillPatternElement))
						.Cast<FillPatternElement>()
						.Where(p => p.GetFillPattern().IsSolidFill)
						.ToList()
						.First();

			// Dimmed: light grey at 50% transparency. Selected hangers: red at 25%. Clashing
			// elements: blue at 25%.
			_dimmedOGS = new BradeLia.Common.Interfaces.ColorSetting
			{
				SurfaceTransparencyPercent = 50,
				R = 200,
				G = 200,
				B = 200,
				ColorSurfaces = true,
				ColorLines = true
			}.GetOverrideGraphicSettings(_solidFillPattern);

			_selectedHangerOGS = new BradeLia.Common.Interfaces.ColorSetting
			{
				SurfaceTransparencyPercent = 25,
				R = 255,
				G = 0,
				B = 0,
				ColorSurfaces = true,
				ColorLines = true
			}.GetOverrideGraphicSettings(this._solidFillPattern);

			_selectedClashedElementsOGS = new BradeLia.Common.Interfaces.ColorSetting
			{
				SurfaceTransparencyPercent = 25,
				R = 0,
				G = 0,
				B = 255,
				ColorSurfaces = true,
				ColorLines = true
			}.GetOverrideGraphicSettings(this._solidFillPattern);
		}

		private View3D createHangerClashesModelView(Document doc, OverrideGraphicSettings nonHangerOGS)
		{
			// A non-3D active view returns null with nothing recorded or changed.
			View3D activeView = doc.ActiveView as View3D;

			if (activeView == null)
			{
				return null;
			}

			// The original state is captured before the transaction, so the reset methods can
			// restore it later.
			_originalSectionBoxIsActive = activeView.IsSectionBoxActive;
			_originalSectionBox = activeView.GetSectionBox();
			_originalGraphicOverrides = new OverrideGraphicSettings();
			_originalViewOrientation = activeView.GetOrientation();

			using (Transaction trans = new Transaction(doc, "Configure Hanger Clashes View"))
			{
				trans.Start();

				try
				{
					// The view template is detached so the filter and element overrides set below
					// can take effect on this view.
					if (activeView.ViewTemplateId != ElementId.InvalidElementId)
					{
						activeView.ViewTemplateId = ElementId.InvalidElementId;
					}

					// An existing filter with this name is reused; the filter is created only when
					// none exists.
					var hangerClashesFilter =
							new FilteredElementCollector(doc)
								.OfClass(typeof(ParameterFilterElement))
								.OfType<ParameterFilterElement>()
								.ToList()
								.FirstOrDefault(pfe => pfe.Name == NotMissingElementsFilterName);

					//	If the 'Not_HangerClashes' ParameterFilterElement is not found create it
					if (hangerClashesFilter == null)
					{
						hangerClashesFilter = ParameterFilterElement.Create(
								doc,
								NotMissingElementsFilterName,
								_notHangerCategories
										.Select(bic => new ElementId(bic))
										.ToList());
					}

					ParameterFilterElement pfeNotNotHangerElements = hangerClashesFilter;

					// The filter is added only once, but its override is rewritten on every
					// construction.
					if (!activeView.IsFilterApplied(pfeNotNotHangerElements.Id))
					{
						activeView.AddFilter(pfeNotNotHangerElements.Id);
					}

					activeView.SetFilterOverrides(pfeNotNotHangerElements.Id, nonHangerOGS);

					//	Commit transaction
					trans.Commit();
				}
				catch (Exception e)
				{
					// The view is still returned after a rollback, so later methods may work on an
					// unconfigured view.
					trans.RollBack();
					Log.Instance.Error(e, "Failed to create Hanger Clashes View");
				}
			}

			return activeView;
		}

		/// <summary>
		/// Ids that no longer resolve to an element are dropped, and nothing happens when none
		/// remain.
		/// </summary>
		private void color(IEnumerable<ElementId> elementIds, OverrideGraphicSettings overrideGraphicSettings)
		{
			if (!elementIds.Any())
			{
				return;
			}

			var elementCollection =
					elementIds
					.Select(p => _uiDoc.Document.GetElement(p))
					.Where(p => p != null)
					.ToList();

			if (elementCollection.Any())
			{
				color(elementCollection, overrideGraphicSettings);
			}
		}

		/// <summary>
		/// Each family instance's subcomponents get the same override as the parent. Callers must
		/// have a transaction open, as Color and ResetSectionBox do.
		/// </summary>
		private void color(IEnumerable<Element> elements, OverrideGraphicSettings overrideGraphicSettings)
		{
			foreach (var element in elements)
			{
				if (element != null)
				{
					var fi = element as FamilyInstance;

					var subElements =
							fi?.GetSubComponentIds()
							.Select(p => _uiDoc.Document.GetElement(p))
							.ToList()
							?? new List<Element>();

					HangerClashesModelView.SetElementOverrides(element.Id, overrideGraphicSettings);

					foreach (var subElement in subElements)
					{
						HangerClashesModelView.SetElementOverrides(subElement.Id, overrideGraphicSettings);
					}
				}
			}
		}
	}
}
