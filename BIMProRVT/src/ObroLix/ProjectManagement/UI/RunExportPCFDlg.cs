using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.PCF;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools;
using BradeLia;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI;

public class RunExportPCFDlg : BIMProWindow, IComponentConnector
{
	internal class PCFSpool : INotifyPropertyChanged
	{
		private AssemblyInstance _assembly;

		private bool _selected;

		public string SpoolName { get; set; }

		public PCFSpool(AssemblyInstance assembly)
		{
			_assembly = assembly;
			SpoolName = assembly.Name;
		}

		internal AssemblyInstance GetAssembly()
		{
			return _assembly;
		}

		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				_selected = value;
				onChanged("Selected");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void onChanged(string sProp)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sProp));
		}
	}

	private Document _doc;

	private List<AssemblyInstance> _allAssemblies = new List<AssemblyInstance>();

	private List<PCFSpool> _availableSpools = new List<PCFSpool>();

	private List<PCFSpool> _stagedSpools = new List<PCFSpool>();

	private Job _job;

	private Package _package;

	internal Button BtnStageSpools;

	internal Button BtnGetPcfs;

	internal DataGrid DgAvailableSpools;

	internal DataGridCheckBoxColumn clSelected;

	internal DataGridTextColumn clSpoolName;

	internal DataGrid DgStagedSpools;

	internal DataGridTextColumn clStagedSpools;

	private bool _contentLoaded;

	internal RunExportPCFDlg(UIDocument uiDoc)
	{
		_doc = uiDoc.Document;
		_allAssemblies = SpoolHelpers_Revit.GetModelAssemblies(_doc);
		_job = _doc.GetAssignedJob();
		_package = _doc.GetAssignedPackage(_job?.Id);
		InitializeComponent();
		List<AssemblyInstance> spoolAssemblies = SpoolHelpers_Revit.GetSelectedAssemblies(uiDoc);
		if (spoolAssemblies.Count == 0)
		{
			spoolAssemblies = SpoolHelpers_Revit.GetActiveViewAssemblies(uiDoc);
		}
		if (spoolAssemblies.Count == 0)
		{
			spoolAssemblies = _allAssemblies;
		}
		foreach (AssemblyInstance item in spoolAssemblies)
		{
			PCFSpool pcfSpool = new PCFSpool(item);
			_availableSpools.Add(pcfSpool);
		}
		DgAvailableSpools.ItemsSource = _availableSpools;
	}

	private void BtnStageSpools_Click(object sender, RoutedEventArgs e)
	{
		_stagedSpools.Clear();
		DgStagedSpools.ItemsSource = null;
		for (int i = 0; i < _availableSpools.Count; i++)
		{
			if (_availableSpools[i].Selected)
			{
				_stagedSpools.Add(_availableSpools[i]);
			}
		}
		DgStagedSpools.ItemsSource = _stagedSpools;
	}

	private void BtnGetPcfs_Click(object sender, RoutedEventArgs e)
	{
		if (_stagedSpools.Count == 0)
		{
			return;
		}
		string pcfPath;
		using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
		{
			Description = "PCF Folder Location:"
		})
		{
			if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			pcfPath = folderBrowserDialog.SelectedPath;
		}
		Log.Instance.Info(ParameterNames.GetLogElementIds(_stagedSpools.Select((PCFSpool p) => p.GetAssembly().AssemblyInstanceId)));
		Document document = _stagedSpools.FirstOrDefault()?.GetAssembly()?.Document;
		if (document == null)
		{
			return;
		}
		BIMProElementPool _elementPool = new BIMProElementPool(document, (List<Element>)null);
		List<string> failedFiles = new List<string>();
		foreach (PCFSpool _item in _stagedSpools)
		{
			PcfFile pcfFile = PcfFile.Create(new SpoolAssembly(_item.GetAssembly().GetMemberIds().Select((ElementId p) => _elementPool[p])
				.OfType<BIMProElement_Revit>()
				.ToList(), _item.GetAssembly()), _job, _package);
			if (pcfFile != null && !WritePcfFile(pcfPath, pcfFile.Name, pcfFile))
			{
				failedFiles.Add(pcfFile.Name);
			}
		}
		if (failedFiles.Count > 0)
		{
			TaskDialog.Show("Export PCF", "These PCF files could not be written:\n" + string.Join("\n", failedFiles));
		}
		System.Diagnostics.Process.Start(new ProcessStartInfo(pcfPath) { UseShellExecute = true });
	}

	private void BtnSendWorkReport_Click(object sender, RoutedEventArgs e)
	{
	}

	internal bool WritePcfFile(string FilePath, string FileName, PcfFile pcfFile)
	{
		List<string> pcfLines = new List<string>();
		char space = ' ';
		string indent = new string(space, 4);
		foreach (string header in pcfFile.Headers)
		{
			pcfLines.Add(header);
		}
		foreach (PcfItem item in pcfFile.Items)
		{
			if (item.Name != null)
			{
				pcfLines.Add(item.Name);
			}
			if (item.EndPoints != null)
			{
				foreach (PcfCoord endPoint in item.EndPoints)
				{
					string endPointText = endPoint.X?.ToString(CultureInfo.InvariantCulture) + space + endPoint.Y?.ToString(CultureInfo.InvariantCulture) + space + endPoint.Z?.ToString(CultureInfo.InvariantCulture) + space + endPoint.Size.ToString(CultureInfo.InvariantCulture) + space + endPoint.EndType.ToString();
					pcfLines.Add(indent + "END-POINT " + endPointText);
				}
			}
			if (item.CenterPoint != null)
			{
				string centrePointText = item.CenterPoint.X?.ToString(CultureInfo.InvariantCulture) + space + item.CenterPoint.Y?.ToString(CultureInfo.InvariantCulture) + space + item.CenterPoint.Z?.ToString(CultureInfo.InvariantCulture);
				pcfLines.Add(indent + "CENTRE-POINT " + centrePointText);
			}
			if (item.BranchPoints != null)
			{
				foreach (PcfCoord branchPoint in item.BranchPoints)
				{
					string branchPointText = branchPoint.X?.ToString(CultureInfo.InvariantCulture) + space + branchPoint.Y?.ToString(CultureInfo.InvariantCulture) + space + branchPoint.Z?.ToString(CultureInfo.InvariantCulture) + space;
					if (branchPoint.Size > 0.0)
					{
						branchPointText = branchPointText + branchPoint.Size.ToString(CultureInfo.InvariantCulture) + space;
					}
					if (branchPoint.EndType != EndType.None.ToString())
					{
						branchPointText += branchPoint.EndType.ToString();
					}
					pcfLines.Add(indent + "BRANCH1-POINT " + branchPointText);
				}
			}
			if (item.SKey != null)
			{
				pcfLines.Add(indent + "SKEY " + item.SKey);
			}
			if (item.ItemCode != null)
			{
				pcfLines.Add(indent + "ITEM-CODE " + item.ItemCode);
			}
			if (item.ItemDescription != null)
			{
				pcfLines.Add(indent + "ITEM-DESCRIPTION " + item.ItemDescription);
			}
			if (item.PcfElementType == PcfElementType.FabricationItem.GetDescription())
			{
				pcfLines.Add(indent + "FABRICATION-ITEM");
			}
			if (item.PipingSpec != null)
			{
				pcfLines.Add(indent + "PIPING-SPEC " + item.PipingSpec);
			}
			if (item.SpoolIdentifier != null)
			{
				pcfLines.Add(indent + "SPOOL-IDENTIFIER " + item.SpoolIdentifier);
			}
			if (item.UniqueComponentIdentifier != null)
			{
				pcfLines.Add(indent + "UNIQUE-IDENTIFIER " + item.UniqueComponentIdentifier);
			}
			if (item.Weight != null)
			{
				pcfLines.Add(indent + "WEIGHT " + item.Weight);
			}
		}
		try
		{
			using (StreamWriter streamWriter = new StreamWriter(FilePath + "\\" + FileName))
			{
				foreach (string pcfLine in pcfLines)
				{
					streamWriter.WriteLine(pcfLine);
				}
				streamWriter.Close();
			}
			return true;
		}
		catch (Exception ex)
		{
			Log.Instance.Error(ex);
			return false;
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/BIMPro;component/ui/projectmanagement/runexportpcfdlg.xaml", UriKind.Relative);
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
	void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			BtnStageSpools = (Button)target;
			BtnStageSpools.Click += new RoutedEventHandler(BtnStageSpools_Click);
			break;
		case 2:
			BtnGetPcfs = (Button)target;
			BtnGetPcfs.Click += new RoutedEventHandler(BtnGetPcfs_Click);
			break;
		case 3:
			DgAvailableSpools = (DataGrid)target;
			break;
		case 4:
			clSelected = (DataGridCheckBoxColumn)target;
			break;
		case 5:
			clSpoolName = (DataGridTextColumn)target;
			break;
		case 6:
			DgStagedSpools = (DataGrid)target;
			break;
		case 7:
			clStagedSpools = (DataGridTextColumn)target;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
