/*
 * Creates and reuses Revit ribbon panels, push buttons, pulldowns and split buttons, and fills in
 * tooltips and icons from GDI bitmap handles. Items are built through the Revit UI API, while
 * existence checks and sizing go through the underlying Autodesk.Windows ribbon. Items there are
 * found by a composite id made of tab, panel and item names. Button names come from ButtonId, so
 * definitions can be matched back to created items by Name. Added buttons and split buttons are
 * recorded in a caller-owned dictionary with their access level and a visibility predicate.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using BradeLia.Logging;
using BradeLia.Net.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using RibbonButton = Autodesk.Revit.UI.RibbonButton;
using RibbonItem = Autodesk.Revit.UI.RibbonItem;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;

namespace BradeLia.Revit.Ribbon
{
	public static class RibbonUtils
	{
		/// <summary>
		/// Places two definitions as a stacked pair, creating them only when either is not yet on
		/// the panel, then makes both large and shows text according to displayText. A null panel
		/// or definition logs an error and returns an empty list. The returned list holds only the
		/// RibbonButtons created by this call, so it is empty when both already existed.
		/// </summary>
		internal static List<RibbonButton> AddStackedPushResourceButtons(RibbonPanel panel, PushButtonDefinition pushButtonDefinition01,
			PushButtonDefinition pushButtonDefinition02,
			bool displayText = false)
		{
			if (panel == null)
			{
				Log.Instance.Error("Panel is null");
				return new List<RibbonButton>();
			}

			if (pushButtonDefinition01 == null ||
				pushButtonDefinition02 == null)
			{
				Log.Instance.Error("Buttons are null");
				return new List<RibbonButton>();
			}

			List<RibbonButton> ribbonPushButtons = new List<RibbonButton>();
			List<PushButtonDefinition> pushButtonDefinitions = new List<PushButtonDefinition>()
			{
				pushButtonDefinition01,
				pushButtonDefinition02
			};

			RibbonItemData itemData01 = GetItemData(pushButtonDefinition01);
			RibbonItemData itemData02 = GetItemData(pushButtonDefinition02);

			// Determine whether to create the stacked items
			Autodesk.Windows.RibbonItem pushButton01 = GetButton(panel.Name, pushButtonDefinition01.ButtonId);
			Autodesk.Windows.RibbonItem pushButton02 = GetButton(panel.Name,
				pushButtonDefinition02.ButtonId);

			if (pushButton01 == null || pushButton02 == null)
			{
				IList<RibbonItem> ribbonItems = panel.AddStackedItems(
					itemData01,
					itemData02);

				ribbonPushButtons.AddRange(ribbonItems.OfType<RibbonButton>());


				// Set the large image for the buttons
				foreach (RibbonItem item in ribbonItems)
				{
					// Items are matched to definitions by Name, which GetItemData took from
					// ButtonId.
					PushButtonDefinition buttonDefinition =
						pushButtonDefinitions.FirstOrDefault(
							p => p.ButtonId == item.Name);

					if (buttonDefinition != null)
					{
						UpdateRibbonButton(item, buttonDefinition);
					}
				}

				// The Autodesk.Windows items are fetched again because the lookups above ran
				// before the stacked items existed.
				pushButton01 = GetButton(panel.Name, pushButtonDefinition01.ButtonId);
				pushButton02 = GetButton(panel.Name,
					pushButtonDefinition02.ButtonId);

				// Each pulldown among the new items gets a command button added inside it.
				FinalizeStackedButtonsCreation(ribbonItems, pushButtonDefinitions);
			}

			pushButton01.Size = RibbonItemSize.Large;
			pushButton01.ShowText = displayText;

			pushButton02.Size = RibbonItemSize.Large;
			pushButton02.ShowText = displayText;

			return ribbonPushButtons;
		}

		/// <summary>
		/// Follows the same flow as the two-button overload, for three definitions, except that the
		/// items end at standard size.
		/// </summary>
		internal static List<RibbonButton> AddStackedPushResourceButtons(RibbonPanel panel, PushButtonDefinition pushButtonDefinition01,PushButtonDefinition pushButtonDefinition02,
			PushButtonDefinition pushButtonDefinition03,bool displayText = false)
		{
			if (panel == null)
			{
				Log.Instance.Error("Panel is null");
				return new List<RibbonButton>();
			}

			if (pushButtonDefinition01 == null ||
				pushButtonDefinition02 == null || pushButtonDefinition03 == null)
			{
				Log.Instance.Error("Buttons are null");
				return new List<RibbonButton>();
			}

			List<RibbonButton> ribbonPushButtons = new List<RibbonButton>();
			List<PushButtonDefinition> pushButtonDefinitions = new List<PushButtonDefinition>()
			{
				pushButtonDefinition01,
				pushButtonDefinition02,
				pushButtonDefinition03,
			};

			RibbonItemData itemData01 = GetItemData(pushButtonDefinition01);
			RibbonItemData itemData02 = GetItemData(pushButtonDefinition02);
			RibbonItemData itemData03 = GetItemData(pushButtonDefinition03);

			// Determine whether to create the stacked items
			Autodesk.Windows.RibbonItem pushButton01 = GetButton(panel.Name, pushButtonDefinition01.ButtonId);
			Autodesk.Windows.RibbonItem pushButton02 = GetButton(panel.Name,
				pushButtonDefinition02.ButtonId);
			Autodesk.Windows.RibbonItem pushButton03 = GetButton(panel.Name,
				pushButtonDefinition03.ButtonId);

			if (pushButton01 == null || pushButton02 == null  || pushButton03 == null)
			{
				IList<RibbonItem> ribbonItems = panel.AddStackedItems(
					itemData01,
					itemData02,
					itemData03);

				ribbonPushButtons.AddRange(ribbonItems.OfType<RibbonButton>());

				// Set the large image for the buttons
				foreach (RibbonItem item in ribbonItems)
				{
					PushButtonDefinition buttonDefinition =
						pushButtonDefinitions.FirstOrDefault(
							p => p.ButtonId == item.Name);

					if (buttonDefinition != null)
					{
						UpdateRibbonButton(item, buttonDefinition);
					}
				}

				pushButton01 = GetButton(panel.Name, pushButtonDefinition01.ButtonId);
				pushButton02 = GetButton(panel.Name,
					pushButtonDefinition02.ButtonId);
				pushButton03 = GetButton(panel.Name,
					pushButtonDefinition03.ButtonId);

				FinalizeStackedButtonsCreation(ribbonItems, pushButtonDefinitions);
			}

			pushButton01.Size = RibbonItemSize.Standard;
			pushButton01.ShowText = displayText;

			pushButton02.Size = RibbonItemSize.Standard;
			pushButton02.ShowText = displayText;

			pushButton03.Size = RibbonItemSize.Standard;
			pushButton03.ShowText = displayText;

			return ribbonPushButtons;
		}

		/// <summary>
		/// A SplitPushButtonDefinition becomes a pulldown shown with SplitName and carrying no
		/// command. Any other definition becomes a push button that runs ClassDirectory from this
		/// add-in's assembly. Both take ButtonId as their internal name.
		/// </summary>
		internal static RibbonItemData GetItemData(PushButtonDefinition pushButtonDefinition)
		{
			if (pushButtonDefinition is SplitPushButtonDefinition splitPushButtonDefinition)
			{
				return new PulldownButtonData(splitPushButtonDefinition.ButtonId,
					splitPushButtonDefinition.SplitName);
			}

			return new PushButtonData(pushButtonDefinition.ButtonId,
				pushButtonDefinition.ButtonName,
				AssemblyFacade.Instance.AssemblyLocation,
				pushButtonDefinition.ClassDirectory);
		}

		/// <summary>
		/// Dispatches on the item's runtime type, so push buttons and pulldowns both receive the
		/// definition's tooltip and icons.
		/// </summary>
		internal static void UpdateRibbonButton(RibbonItem item,
			PushButtonDefinition pushButtonDefinition)
		{
			if (item is PushButton pushButton)
			{
				if (pushButton != null)
				{
					UpdateRibbonButton(pushButton, pushButtonDefinition.ToolTip,
						pushButtonDefinition.Icon, pushButtonDefinition.SmallIcon);
				}
			}
			else
			{
				UpdateRibbonButton(item as PulldownButton,
					pushButtonDefinition.ToolTip,
					pushButtonDefinition.Icon, pushButtonDefinition.SmallIcon);
			}
		}

		/// <summary>
		/// Gives each pulldown in the stack one push button with the pulldown's own name, which
		/// runs the matching definition's ClassDirectory and uses its tooltip and icons. Plain push
		/// buttons are left as they are.
		/// </summary>
		internal static void FinalizeStackedButtonsCreation(IList<RibbonItem> ribbonItems,
			List<PushButtonDefinition> pushButtonDefinitions)
		{
			PulldownButton[] pulldownButtons = ribbonItems.OfType<PulldownButton>()
				.ToArray();

			for (int i = 0; i < pulldownButtons.Length; i++)
			{
				PulldownButton pulldownButton = pulldownButtons[i];

				// This matches the definition's ButtonId to the pulldown's Name, as the earlier
				// loop does, because the pulldown's name comes from ButtonId.
				PushButtonDefinition pushButtonDefinition
					= pushButtonDefinitions.FirstOrDefault(
						def => def.ButtonId == pulldownButton.Name);

				UpdateRibbonButton(pulldownButton.AddPushButton(
						new PushButtonData(pulldownButton.Name, pulldownButton.Name,
						AssemblyFacade.Instance.AssemblyLocation,
						pushButtonDefinition.ClassDirectory)),
					pushButtonDefinition.ToolTip, pushButtonDefinition.Icon,
					pushButtonDefinition.SmallIcon);
			}
		}

		/// <summary>
		/// Searches, recursively, every panel in every tab whose title is panelName for the
		/// composite id formed from the tab name, panel title and item name. Only the first
		/// matching panel's result is returned. A null from that panel is returned even when a
		/// later panel with the same title holds the item.
		/// </summary>
		internal static Autodesk.Windows.RibbonItem GetButton(string panelName, string itemName)
		{
			return
				ComponentManager.Ribbon.Tabs.SelectMany(tab => tab.Panels)
					.Where(p => p.Source.Title == panelName).Select(x =>
						x.FindItem($"CustomCtrl_%CustomCtrl_%{x.Tab.Name}%{x.Source.Title}%{itemName}", true)
					).FirstOrDefault();
		}

		/// <summary>
		/// Works like GetButton, but the id has one more level, the split name, before the button
		/// name.
		/// </summary>
		internal static Autodesk.Windows.RibbonItem GetSplitButton(string groupName, string splitName, string buttonName)
		{
			return
				ComponentManager.Ribbon.Tabs.SelectMany(tab => tab.Panels)
					.Where(p => p.Source.Title == groupName).Select(x =>
						x.FindItem($"CustomCtrl_%CustomCtrl_%CustomCtrl_%{x.Tab.Name}%{x.Source.Title}%{splitName}%{buttonName}", true)
					).FirstOrDefault();
		}

		/// <summary>
		/// Returns the panel's item whose id is buttonId, or buttonName when buttonId is empty, and
		/// creates it only when it is absent. Only a newly created button gets a tooltip and icons
		/// and is recorded in ribbonItems, with visibilityPredicate or, if that is null,
		/// _visibilityDefault. buttonAccess is only stored there; no availability class is set
		/// here.
		/// </summary>
		internal static PushButton AddPushButton(RibbonPanel panel,
			string buttonName, string tooltip,
			string classDirectory, IntPtr icon,
			IntPtr smallIcon,
			Dictionary<RibbonItem, (BtnAccess access, Func<bool> visibilityPredicate)>
				ribbonItems, Func<bool> _visibilityDefault,
			BtnAccess buttonAccess = BtnAccess.Project, Func<bool> visibilityPredicate = null,
			string buttonId = null)
		{
			string _id = !string.IsNullOrEmpty(buttonId) ? buttonId : buttonName;
			// Check if PushButton already exists
			PushButton pushButton = panel.GetItems().FirstOrDefault(item => item.Name == _id) as PushButton;

			if (pushButton == null)
			{
				// Add the button to this panel
				pushButton =
					panel.AddItem(new PushButtonData(
							_id,
							buttonName,
							AssemblyFacade.Instance.AssemblyLocation,
							classDirectory))
						as PushButton;
				UpdateRibbonButton(pushButton, tooltip, icon, smallIcon);

				ribbonItems[pushButton] = (buttonAccess, visibilityPredicate ?? (_visibilityDefault));
			}

			return pushButton;
		}

		/// <summary>
		/// The tooltip is always replaced, while each image is set only for a non-zero handle, so
		/// passing IntPtr.Zero keeps the current image. Each handle is converted to a WPF bitmap at
		/// its full source size.
		/// </summary>
		internal static void UpdateRibbonButton(PushButton pushButton, string tooltip,
			IntPtr icon, IntPtr smallIcon)
		{
			pushButton.ToolTip = tooltip;

			if (icon != IntPtr.Zero)
			{
				BitmapSource imageSource;
				imageSource = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, System.Windows.Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
				pushButton.LargeImage = imageSource;
			}

			if (smallIcon != IntPtr.Zero)
			{
				BitmapSource imageSource;
				imageSource = Imaging.CreateBitmapSourceFromHBitmap(smallIcon, IntPtr.Zero, System.Windows.Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
				pushButton.Image = imageSource;
			}
		}

		/// <summary>
		/// Does the same as the push button overload, applied to a pulldown.
		/// </summary>
		internal static void UpdateRibbonButton(PulldownButton pullDownButton,
			string tooltip,
			IntPtr icon, IntPtr smallIcon)
		{
			pullDownButton.ToolTip = tooltip;

			if (icon != IntPtr.Zero)
			{
				BitmapSource imageSource;
				imageSource = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, System.Windows.Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
				pullDownButton.LargeImage = imageSource;
			}

			if (smallIcon != IntPtr.Zero)
			{
				BitmapSource imageSource;
				imageSource = Imaging.CreateBitmapSourceFromHBitmap(smallIcon,
					IntPtr.Zero, System.Windows.Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
				pullDownButton.Image = imageSource;
			}
		}

		/// <summary>
		/// Adds a command button to splitButton under buttonName, or reuses the one already there,
		/// then records both in ribbonItems. The tooltip and images are set on the button data, so
		/// they reach only a newly created button; an existing one keeps its current ones.
		/// </summary>
		internal static PushButton AddSplitButton(SplitButton splitButton,
			string buttonName,
			string tooltip, string classDirectory,
			IntPtr icon, IntPtr smallIcon,
			Dictionary<RibbonItem, (BtnAccess access, Func<bool> visibilityPredicate)>
				ribbonItems, Func<bool> _visibilityDefault,
			BtnAccess access = BtnAccess.Project,
			Func<bool> visibilityPredicate = null)
		{
			PushButtonData _btnData = new PushButtonData(buttonName,
				buttonName, AssemblyFacade.Instance.AssemblyLocation,
				classDirectory);

			// AlwaysAvailable is named by its full type name, so Revit consults it and the command
			// is enabled in any context, because its check always returns true.
			if (access == BtnAccess.Always)
			{
				_btnData.AvailabilityClassName = typeof(AlwaysAvailable).FullName;
			}


			if (icon != IntPtr.Zero)
			{
				BitmapSource imageSource;
				imageSource = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, System.Windows.Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
				_btnData.LargeImage = imageSource;
			}

			if (smallIcon != IntPtr.Zero)
			{
				BitmapSource imageSource;
				imageSource = Imaging.CreateBitmapSourceFromHBitmap(smallIcon, IntPtr.Zero, System.Windows.Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
				_btnData.Image = imageSource;
			}

			_btnData.ToolTip = tooltip;

			PushButton pushButton = splitButton.GetItems()
				.FirstOrDefault(item => item.Name == _btnData.Name);

			if (pushButton == null)
			{
				pushButton = splitButton.AddPushButton(_btnData);
			}

			// The first registration makes the split visible while any child is visible. Later
			// registrations update only the access and keep that predicate.
			if (!ribbonItems.ContainsKey(splitButton))
			{
				ribbonItems.Add(splitButton, (access,
					() => splitButton.GetItems().Any(x => x.Visible)));
			}

			// A child's entry is overwritten on every call, so the latest access and predicate
			// win.
			ribbonItems[pushButton] = (access, visibilityPredicate ?? _visibilityDefault);
			ribbonItems[splitButton] = (access, ribbonItems[splitButton].visibilityPredicate);

			return pushButton;
		}

		/// <summary>
		/// Finds panelName in tabName or creates it there. Only a panel created by this call is
		/// appended to Panels, and only when requireLogin is true; a reused panel is never added
		/// again.
		/// </summary>
		internal static RibbonPanel AddRibbonPanel(UIControlledApplication _uiApp,
			List<RibbonPanel> Panels
			,
			string tabName, string panelName, bool requireLogin = true)
		{
			RibbonPanel ribbonPanel = _uiApp.GetRibbonPanels(tabName).FirstOrDefault(p => p.Name == panelName);

			if (ribbonPanel == null)
			{
				ribbonPanel = _uiApp.CreateRibbonPanel(tabName, panelName);

				if (requireLogin)
				{
					Panels.Add(ribbonPanel);
				}
			}

			return ribbonPanel;
		}
	}

	/// <summary>
	/// Availability class that enables a command regardless of the application state or the
	/// selected categories.
	/// </summary>
	class AlwaysAvailable : IExternalCommandAvailability
	{
		public bool IsCommandAvailable(UIApplication uiApp, Autodesk.Revit.DB.CategorySet categories)
		{
			return true;
		}
	}
}
