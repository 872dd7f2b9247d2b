using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.ProjectManagement.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Logging;
using BradeLia.UI.Extensions;

namespace ObroLix.ProjectManagement.UI;

public class RunDrawingsDataValidationDlg : BIMProWindow, IComponentConnector, IStyleConnector
{
	private UIDocument _uiDoc;

	private Document _doc;

	private List<FabProObjectView> _fabProObjectItemInfos;

	private FabProObjectFactory _factory;

	internal DataGrid tblInvalidElements;

	internal DataGridTextColumn clName;

	internal DataGridTextColumn clType;

	internal DataGridTextColumn clDescription;

	internal DataGridTextColumn clMaterialName;

	internal DataGridTextColumn clSize;

	internal DataGridTextColumn clEndPrep1;

	internal DataGridTextColumn clEndprep2;

	internal Button btnSelectAll;

	internal Button btnOK;

	internal Button btnExportToCsv;

	private bool _contentLoaded;

	private BIMProElementPool _elementPool => _factory.ElementPool as BIMProElementPool;

	internal RunDrawingsDataValidationDlg(UIDocument uiDoc, FabProObjectFactory factory, List<FabProObject> fabProObjects)
	{
		_uiDoc = uiDoc;
		_factory = factory;
		_doc = uiDoc.Document;
		_fabProObjectItemInfos = new List<FabProObjectView>();
		foreach (FabProObject fabProObject in fabProObjects)
		{
			_fabProObjectItemInfos.Add(new FabProObjectView(fabProObject));
		}
		InitializeComponent();
		tblInvalidElements.ItemsSource = _fabProObjectItemInfos;
	}

	private void pbLogo_Loaded(object sender, RoutedEventArgs e)
	{
		Image_Loaded(sender, EmbeddedResource.BIMPRO_Logo.IntPtr);
	}

	private void Image_Loaded(object sender, IntPtr pIcon)
	{
		BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(pIcon, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		(sender as System.Windows.Controls.Image).Source = source;
	}

	private void OnWindowClosing(object sender, CancelEventArgs e)
	{
	}

	private void btnOK_Click(object sender, RoutedEventArgs e)
	{
		for (int i = 0; i < tblInvalidElements.Items.Count; i++)
		{
			FabProObjectView fabProObjectView = tblInvalidElements.Items[i] as FabProObjectView;
			if (fabProObjectView.GetFabProObject().ObjectType == ObjectType.Cut)
			{
				if (string.IsNullOrWhiteSpace(fabProObjectView.Description) || string.IsNullOrWhiteSpace(fabProObjectView.MaterialName) || string.IsNullOrWhiteSpace(fabProObjectView.Size) || string.IsNullOrWhiteSpace(fabProObjectView.EndPrep1) || string.IsNullOrWhiteSpace(fabProObjectView.EndPrep2))
				{
					System.Windows.MessageBox.Show("Please correct elements with invalid data and try again.", "Invalid Element Data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}
			}
			else if (string.IsNullOrWhiteSpace(fabProObjectView.Description) || string.IsNullOrWhiteSpace(fabProObjectView.MaterialName) || string.IsNullOrWhiteSpace(fabProObjectView.Size))
			{
				System.Windows.MessageBox.Show("Please correct elements with invalid data and try again.", "Invalid Element Data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
		}
		Close();
	}

	private void btnSelectAll_Click(object sender, RoutedEventArgs e)
	{
		if (btnSelectAll.Content.ToString() == "Select All")
		{
			tblInvalidElements.SelectAll();
			btnSelectAll.Content = "Select None";
		}
		else if (btnSelectAll.Content.ToString() == "Select None")
		{
			tblInvalidElements.SelectedIndex = -1;
			btnSelectAll.Content = "Select All";
		}
	}

	private void btnExportToCsv_Click(object sender, RoutedEventArgs e)
	{
		List<string> csvLines = new List<string> { FabProObjectView.CSVHeader };
		foreach (FabProObjectView fabProObjectItemInfo in _fabProObjectItemInfos)
		{
			csvLines.Add(fabProObjectItemInfo.GetCSVLine());
		}
		string fileName;
		using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
		{
			Title = "Save CSV Export:",
			Filter = "CSV Files (*.csv) | *.csv",
			DefaultExt = ".csv",
			FileName = System.IO.Path.GetFileNameWithoutExtension(_uiDoc.Document.Title) + " Missing Data Report.csv"
		})
		{
			if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			fileName = saveFileDialog.FileName;
		}
		System.IO.File.WriteAllLines(fileName, csvLines);
		System.Diagnostics.Process.Start(fileName);
	}

	private void tblInvalidElements_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		try
		{
			List<ElementId> selectedIds = new List<ElementId>();
			foreach (object selectedItem in tblInvalidElements.SelectedItems)
			{
				BIMProElement_Revit selectedElement = ((FabProObjectView)selectedItem).GetFabProObject().BimProElement as BIMProElement_Revit;
				selectedIds.Add(selectedElement.Element.Id);
			}
			if (selectedIds.Count <= 0)
			{
				return;
			}
			List<BIMProElement_Revit> selectedElements = new List<BIMProElement_Revit>();
			foreach (ElementId id in selectedIds)
			{
				BIMProElement_Revit bimProElement = BIMProElement_Revit.Create(_doc.GetElement(id), _elementPool);
				if (bimProElement != null)
				{
					selectedElements.Add(bimProElement);
				}
			}
			if (selectedElements.Count != 1 || !selectedElements.First().IsOLetOrTap)
			{
				_uiDoc.Selection.SetElementIds(selectedIds);
			}
		}
		catch (Exception ex)
		{
			Log.Instance.Error(ex);
		}
	}

	private void TblInvalidElements_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
	{
		if (e.EditAction == DataGridEditAction.Cancel)
		{
			return;
		}
		List<(Parameter, string)> parameterEdits = new List<(Parameter, string)>();
		foreach (FabProObjectView item in tblInvalidElements.SelectedItems.OfType<FabProObjectView>())
		{
			FabProObject fabProObject = item.GetFabProObject();
			Parameter parameter = null;
			string newValue = string.Empty;
			if (e.Column == clDescription)
			{
				if (!(e.EditingElement is System.Windows.Controls.TextBox textBox))
				{
					return;
				}
				fabProObject.Description = textBox.Text;
				parameter = ((fabProObject.ObjectType == ObjectType.Joint) ? (fabProObject.JointDataElement as BIMProElement_Revit)?.Element.get_Parameter(FpJointDescription.GUID) : (fabProObject.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpDescription.GUID));
				newValue = textBox.Text;
			}
			if (e.Column == clMaterialName)
			{
				if (!(e.EditingElement is System.Windows.Controls.TextBox textBox2))
				{
					return;
				}
				fabProObject.MaterialName = textBox2.Text;
				parameter = ((fabProObject.ObjectType == ObjectType.Joint) ? (fabProObject.JointDataElement as BIMProElement_Revit)?.Element.get_Parameter(FpJointMaterialName.GUID) : (fabProObject.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpMaterialName.GUID));
				newValue = textBox2.Text;
			}
			if (e.Column == clSize)
			{
				if (!(e.EditingElement is System.Windows.Controls.TextBox textBox3))
				{
					return;
				}
				fabProObject.Size = textBox3.Text;
				parameter = ((fabProObject.ObjectType == ObjectType.Joint) ? (fabProObject.JointDataElement as BIMProElement_Revit)?.Element.get_Parameter(FpJointSize.GUID) : (fabProObject.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpSize.GUID));
				newValue = textBox3.Text;
			}
			if (e.Column == clEndPrep1 && fabProObject.ObjectType == ObjectType.Cut)
			{
				if (!(e.EditingElement is System.Windows.Controls.TextBox textBox4))
				{
					return;
				}
				fabProObject.EndPrep1 = textBox4.Text;
				parameter = (fabProObject.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpEndPrep1.GUID);
				newValue = textBox4.Text;
			}
			if (e.Column == clEndprep2 && fabProObject.ObjectType == ObjectType.Cut)
			{
				if (!(e.EditingElement is System.Windows.Controls.TextBox textBox5))
				{
					return;
				}
				fabProObject.EndPrep2 = textBox5.Text;
				parameter = (fabProObject.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpEndPrep2.GUID);
				newValue = textBox5.Text;
			}
			if (parameter != null && !parameter.IsReadOnly)
			{
				parameterEdits.Add((parameter, newValue));
			}
		}
		try
		{
			using (Transaction transaction = new Transaction(_doc, "Update Parameters on Invalid Elements"))
			{
				transaction.Start();
				foreach (var parameterEdit in parameterEdits)
				{
					parameterEdit.Item1.Set(parameterEdit.Item2);
				}
				transaction.Commit();
			}
		}
		catch (Exception ex)
		{
			Log.Instance.Error(ex);
		}
	}

	private void spoolColors_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (!(sender is DataGrid dataGrid))
		{
			return;
		}
		dataGrid.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
	}

	private void spoolColors_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
	{
		if (sender is DataGrid dataGrid)
		{
			dataGrid.UpdateSelectedRows_CellEditEnding(e, null);
		}
		TblInvalidElements_CellEditEnding(sender, e);
	}

	private void DataGridCell_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
	{
		if (!(sender is DataGridCell dataGridCell))
		{
			return;
		}
		dataGridCell.UpdateSelectedRows_KeyDown(e);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/BIMPro;component/ui/projectmanagement/rundrawingsdatavalidationdlg.xaml", UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	internal Delegate _CreateDelegate(Type delegateType, string handler)
	{
		return Delegate.CreateDelegate(delegateType, this, handler);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			tblInvalidElements = (DataGrid)target;
			tblInvalidElements.SelectionChanged += new SelectionChangedEventHandler(tblInvalidElements_SelectionChanged);
			tblInvalidElements.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(spoolColors_PreviewMouseLeftButtonDown);
			tblInvalidElements.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(spoolColors_CellEditEnding);
			break;
		case 3:
			clName = (DataGridTextColumn)target;
			break;
		case 4:
			clType = (DataGridTextColumn)target;
			break;
		case 5:
			clDescription = (DataGridTextColumn)target;
			break;
		case 6:
			clMaterialName = (DataGridTextColumn)target;
			break;
		case 7:
			clSize = (DataGridTextColumn)target;
			break;
		case 8:
			clEndPrep1 = (DataGridTextColumn)target;
			break;
		case 9:
			clEndprep2 = (DataGridTextColumn)target;
			break;
		case 10:
			btnSelectAll = (Button)target;
			btnSelectAll.Click += new RoutedEventHandler(btnSelectAll_Click);
			break;
		case 11:
			btnOK = (Button)target;
			btnOK.Click += new RoutedEventHandler(btnOK_Click);
			break;
		case 12:
			btnExportToCsv = (Button)target;
			btnExportToCsv.Click += new RoutedEventHandler(btnExportToCsv_Click);
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
	{
		if (connectionId == 2)
		{
			EventSetter eventSetter = new EventSetter();
			eventSetter.Event = UIElement.KeyDownEvent;
			eventSetter.Handler = new System.Windows.Input.KeyEventHandler(DataGridCell_KeyDown);
			((Style)target).Setters.Add(eventSetter);
		}
	}
}
