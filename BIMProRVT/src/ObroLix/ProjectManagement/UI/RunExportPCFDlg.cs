using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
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
		List<AssemblyInstance> list = SpoolHelpers_Revit.GetSelectedAssemblies(uiDoc);
		if (list.Count == 0)
		{
			list = SpoolHelpers_Revit.GetActiveViewAssemblies(uiDoc);
		}
		if (list.Count == 0)
		{
			list = _allAssemblies;
		}
		foreach (AssemblyInstance item in list)
		{
			PCFSpool item2 = new PCFSpool(item);
			_availableSpools.Add(item2);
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
		foreach (PCFSpool _item in _stagedSpools)
		{
			PcfFile pcfFile = PcfFile.Create(new SpoolAssembly(_item.GetAssembly().GetMemberIds().Select((ElementId p) => _elementPool[p])
				.OfType<BIMProElement_Revit>()
				.ToList(), _item.GetAssembly()), _job, _package);
			if (pcfFile != null)
			{
				WritePcfFile(pcfPath, pcfFile.Name, pcfFile);
			}
		}
		System.Diagnostics.Process.Start(pcfPath);
	}

	private void BtnSendWorkReport_Click(object sender, RoutedEventArgs e)
	{
	}

	internal void WritePcfFile(string FilePath, string FileName, PcfFile pcfFile)
	{
		List<string> list = new List<string>();
		char c = ' ';
		string text = new string(c, 4);
		foreach (string header in pcfFile.Headers)
		{
			list.Add(header);
		}
		foreach (PcfItem item in pcfFile.Items)
		{
			if (item.Name != null)
			{
				list.Add(item.Name);
			}
			if (item.EndPoints != null)
			{
				foreach (PcfCoord endPoint in item.EndPoints)
				{
					string text2 = endPoint.X.ToString() + c + endPoint.Y.ToString() + c + endPoint.Z.ToString() + c + endPoint.Size.ToString() + c + endPoint.EndType.ToString();
					list.Add(text + "END-POINT " + text2);
				}
			}
			if (item.CenterPoint != null)
			{
				string text3 = item.CenterPoint.X.ToString() + c + item.CenterPoint.Y.ToString() + c + item.CenterPoint.Z.ToString();
				list.Add(text + "CENTRE-POINT " + text3);
			}
			if (item.BranchPoints != null)
			{
				foreach (PcfCoord branchPoint in item.BranchPoints)
				{
					string text4 = branchPoint.X.ToString() + c + branchPoint.Y.ToString() + c + branchPoint.Z.ToString() + c;
					if (branchPoint.Size > 0.0)
					{
						text4 = text4 + branchPoint.Size.ToString() + c;
					}
					if (branchPoint.EndType != EndType.None.ToString())
					{
						text4 += branchPoint.EndType.ToString();
					}
					list.Add(text + "BRANCH1-POINT " + text4);
				}
			}
			if (item.SKey != null)
			{
				list.Add(text + "SKEY " + item.SKey);
			}
			if (item.ItemCode != null)
			{
				list.Add(text + "ITEM-CODE " + item.ItemCode);
			}
			if (item.ItemDescription != null)
			{
				list.Add(text + "ITEM-DESCRIPTION " + item.ItemDescription);
			}
			if (item.PcfElementType == PcfElementType.FabricationItem.GetDescription())
			{
				list.Add(text + "FABRICATION-ITEM");
			}
			if (item.PipingSpec != null)
			{
				list.Add(text + "PIPING-SPEC " + item.PipingSpec);
			}
			if (item.SpoolIdentifier != null)
			{
				list.Add(text + "SPOOL-IDENTIFIER " + item.SpoolIdentifier);
			}
			if (item.UniqueComponentIdentifier != null)
			{
				list.Add(text + "UNIQUE-IDENTIFIER " + item.UniqueComponentIdentifier);
			}
			if (item.Weight != null)
			{
				list.Add(text + "WEIGHT " + item.Weight);
			}
		}
		try
		{
			using (StreamWriter streamWriter = new StreamWriter(FilePath + "\\" + FileName))
			{
				foreach (string item2 in list)
				{
					streamWriter.WriteLine(item2);
				}
				streamWriter.Close();
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine("Exception: " + ex.Message);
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
