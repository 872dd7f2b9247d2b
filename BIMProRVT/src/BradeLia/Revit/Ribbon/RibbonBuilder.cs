/*
 * Builds the Revit ribbon by reflection. It finds command classes in the executing assembly,
 * groups them by group name into panels ordered as each TabInfo lists them, and adds their
 * buttons. Each created item is registered with a visibility predicate so SetButtonVisibility can
 * re-check it later. CreateButtons drives the process: it makes sure each tab exists, builds its
 * groups and then applies the theme. All registries are static, so every builder instance shares
 * them. Stacked split buttons are queued as definitions, stacked in pairs or triples, and then
 * filled as pulldowns from stacksSplitMapper.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using Autodesk.Windows;
using BradeLia.Net.Utilities;
using BradeLia.Logging;
using Autodesk.Revit.DB;
using System.Reflection;
using BradeLia.Fab.Authentication;
using ObroLix.HELPERS;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;
using RibbonItem = Autodesk.Revit.UI.RibbonItem;

namespace BradeLia.Revit.Ribbon {
	public abstract class RibbonBuilder {
		/// <summary>
		/// Filled by RibbonUtils.AddRibbonPanel in buildGroup; SetButtonVisibility later shows or
		/// hides these panels as a whole.
		/// </summary>
		protected static List<RibbonPanel> PanelsToHideWhenLoggedOut { get; } = new List<RibbonPanel>();

		private static bool isBetaEnabled;
		public static Func<bool> AlwaysVisible => () => true;

		public static Func<bool> NotVisible => () => false;

		/// <summary>
		/// Has no initial value, yet SetButtonVisibility invokes it for every recorded panel and
		/// buildGroup passes it to RibbonUtils, so it must be assigned before either runs.
		/// </summary>
		public static Func<bool> VisibilityDefault { get; set; }
		/// <summary>
		/// These lambdas read login, beta and feature state each time they are invoked, so
		/// re-running SetButtonVisibility picks up any change.
		/// </summary>
		public static Func<bool> VisiblityBetaEnabled = () => IsBetaEnabled && Application.RevitRunTime.IsAuthenticated && BradeLiaFabRestClient.Instance.IsBIMProUser;

		public static Func<bool> BIMAndHWUser = () => Application.RevitRunTime.IsAuthenticated && BradeLiaFabRestClient.Instance.IsBIMProUser
			&& BradeLiaFabRestClient.Instance.IsHangerWorksUser;
		public static Func<bool> VisiblityEnabledCustomColumns = () => IsBetaEnabled && Application.RevitRunTime.IsAuthenticated && BradeLiaFabRestClient.Instance.IsBIMProUser
			&& BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.CustomColumns);
		public static Func<bool> VisiblityEnabledBIMProClassic = () => IsBetaEnabled && Application.RevitRunTime.IsAuthenticated && BradeLiaFabRestClient.Instance.IsBIMProUser
			&& BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.BimProClassic);
		public static Func<bool> VisiblityEnabledDirectShapesHangers = () => IsBetaEnabled && Application.RevitRunTime.IsAuthenticated && BradeLiaFabRestClient.Instance.IsBIMProUser
		&& BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.DirectShapesHangers);

		/// <summary>
		/// Maps each ribbon item created through RibbonUtils to its access level and visibility
		/// predicate; SetButtonVisibility invokes each predicate to set the item's Visible flag.
		/// </summary>
		public static Dictionary<RibbonItem, (BtnAccess, Func<bool>)> RibbonItems { get; } = new Dictionary<RibbonItem, (BtnAccess, Func<bool>)>();

		/// <summary>
		/// Keyed by tab name, then split name, so a later command with the same SplitName in the
		/// same tab reuses the SplitButton already created there.
		/// </summary>
		private static Dictionary<string, Dictionary<string, RibbonItem>> splitsMapper { get; set; } = new Dictionary<string, Dictionary<string, RibbonItem>>();
		/// <summary>
		/// Keyed by tab name, then split name; each list holds the definitions of every command in
		/// that stacked split, and populatePulldownButtons reads them back by the pulldown's text.
		/// </summary>
		private static Dictionary<string, Dictionary<string, List<PushButtonDefinition>>> stacksSplitMapper { get; set; } = new Dictionary<string, Dictionary<string, List<PushButtonDefinition>>>();

		/// <summary>
		/// Every button of every built command; UpdateTheme and RefreshButtons iterate over this
		/// list.
		/// </summary>
		public static List<BradeLiaButton> Buttons { get; set; } = new List<BradeLiaButton>();
		public Autodesk.Revit.UI.UIControlledApplication UiApp;

		public delegate void BetaEnabledChangedEventHandler(Document doc = null);

		public static event BetaEnabledChangedEventHandler BetaChanged;
		/// <summary>
		/// Setting the flag raises BetaChanged with no document, so subscribers can re-evaluate
		/// visibility.
		/// </summary>
		public static bool IsBetaEnabled {
			get { return isBetaEnabled; }
			set {
				isBetaEnabled = value;
				BetaChanged?.Invoke();
			}
		}

		public virtual List<TabInfo> TabContainers { get; set; }

		public RibbonBuilder(Autodesk.Revit.UI.UIControlledApplication uiApp) {
			UiApp = uiApp;
		}

		/// <summary>
		/// Reads the current theme once and passes the same dark flag to every button.
		/// </summary>
		public static void UpdateTheme() {
			bool isDark = Autodesk.Revit.UI.UIThemeManager.CurrentTheme == UITheme.Dark;
			Buttons.ForEach(button => {
				button.UpdateTheme(isDark);
			});
		}

		public static void RefreshButtons() {
			Buttons.ForEach(button => {
				button?.RefreshButton?.Invoke();
			});
		}
		/// <summary>
		/// Steps run in order, and later steps override earlier ones: item predicates first, then
		/// the default for all tracked panels, then feature locks that can only hide the named
		/// panels. An exception stops the remaining steps and is logged.
		/// </summary>
		public virtual void SetButtonVisibility(Document doc = null)
		{
			try {
				RibbonItems.ForEach(item => {
					item.Key.Visible = item.Value.Item2.Invoke();

				});

				// Define default at this point.
				PanelsToHideWhenLoggedOut.ForEach(panel => {
					panel.Visible = VisibilityDefault.Invoke();
				});

				if (!BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.IsFeatureEnabled(BradeLia.Fab.Authentication.FeatureLocks.BimProClassic))
				{
					PanelsToHideWhenLoggedOut.Where(panel => panel.Name.Equals("Spools")).ForEach(panel =>
					{
						panel.Visible = false;
					});
				}
				if (!BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.IsFeatureEnabled(BradeLia.Fab.Authentication.FeatureLocks.DirectShapesHangers))
				{
					PanelsToHideWhenLoggedOut.Where(panel => panel.Name.Equals("New BRADELIA BIM Hangers")).ForEach(panel =>
					{
						panel.Visible = false;
					});
				}
			}
			catch (Exception e) {
				Log.Instance.Error(e);
			}
		}

		/// <summary>
		/// Creates the tab only when no ribbon tab with that name exists, so several TabInfo
		/// entries naming the same tab share it.
		/// </summary>
		protected void setTabFromTabName(string tabName) {
			RibbonTab revitTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(x => x.Name == tabName);
			if (revitTab == null) {
				UiApp.CreateRibbonTab(tabName);
			}
		}

		public void CreateButtons() {
			
			// The theme is applied once, after every tab's buttons have been added to Buttons.
			TabContainers.ForEach(tab => {
				setTabFromTabName(tab.TabName);
				buildPlacementButtons(tab);
			});

			UpdateTheme();
		}

		public void buildPlacementButtons(TabInfo tabinfo) {


			// Instantiates each subclass of the tab's command type that has a public parameterless
			// constructor. Commands with no Button, or with "#Dev" in the button or group name,
			// are dropped, as are groups not listed in RibbonGroup. For example, RibbonGroup
			// ["Spools","Hangers"] builds Spools first.
			List<IGrouping<string, IBradeliaCommand_Revit>> groups = Assembly.GetExecutingAssembly().GetTypes()
				.Where(x => x.IsSubclassOf(tabinfo.CommandType) && x.GetConstructor(Type.EmptyTypes) != null)
				.Select(x => x.GetConstructor(Type.EmptyTypes).Invoke(null) as IBradeliaCommand_Revit)
				.Where(x => x.Button != null && !x.Button.ButtonName.Contains("#Dev") && !x.Button.GroupName.Contains("#Dev")) // Don't build commands that are in dev.
				.GroupBy(x => x.Button.GroupName)
				.Where(x => tabinfo.RibbonGroup.Contains(x.Key))
				.OrderBy(x => tabinfo.RibbonGroup.IndexOf(x.Key)).ToList();

			groups.ForEach(x => buildGroup(x, tabinfo.TabName));

		}
		
		private void buildGroup(IGrouping<string, IBradeliaCommand_Revit> group, string tabName) 
		{
			// need this to know whether or not to dim button
			bool requireLogin = group.All(x => x.RequireLogin); 
			RibbonPanel ribbonPanel = RibbonUtils.AddRibbonPanel( UiApp, PanelsToHideWhenLoggedOut, tabName, group.Key, requireLogin);

			// Add buttons to Buttons list
			var sortedButtons = group.OrderBy(x => x.Button.Order).ToList();

			Buttons.AddRange(sortedButtons.Select(x => x.Button).ToList());

			// Each entry is either an Action that creates a button or a PushButtonDefinition
			// waiting to be stacked; all entries are processed in queue order once this loop
			// finishes.
			List<object> asyncActions = new List<object>();
			foreach (var command in sortedButtons)
			{
				// Only the first definition for a tab and split name is queued as a stack slot.
				// All of them, the first included, go into the mapper. For example, three commands
				// sharing SplitName "X" queue one slot and list three definitions.
				if (command.Button is BradeLiaStackedSplitButton stackedSplitButton)
				{
					string splitName = stackedSplitButton.SplitName ;
					var splitButtonDef = new SplitPushButtonDefinition
					{
						ButtonName = command.Button.ButtonName,
						SplitName = splitName ,
						ButtonId = command.Name,
						ToolTip = command.Button.ToolTip,
						ClassDirectory = command.GetType().FullName,
						Icon = command.Button.LargeIcon,
						SmallIcon = command.Button.SmallIcon,
						ButtonAccess = BtnAccess.Always,
					};


					if (!stacksSplitMapper.ContainsKey(tabName))
					{
						stacksSplitMapper[tabName] = new Dictionary<string, List<PushButtonDefinition>>();
					}
					if (!stacksSplitMapper[tabName].ContainsKey(splitName ))
					{
						stacksSplitMapper[tabName][splitName ] = new List<PushButtonDefinition>();
						asyncActions.Add(splitButtonDef); 
					}

					stacksSplitMapper[tabName][splitName].Add(splitButtonDef); 
				}

				else if (command.Button is BradeLiaSplitButton splitButton)
				{
					// The first command with a given split name adds the SplitButton to this
					// panel; later ones append to the stored item.
					asyncActions.Add(new Action(() =>
					{
						string splitName = splitButton.SplitName;
						if (!splitsMapper.ContainsKey(tabName))
						{
							splitsMapper[tabName] = new Dictionary<string, RibbonItem>();
						}
						RibbonItem ribbonItem;
						if (!splitsMapper[tabName].ContainsKey(splitName))
						{ 
							ribbonItem = ribbonPanel.AddItem(new SplitButtonData(splitName, splitName)) as SplitButton;
							splitsMapper[tabName][splitName] = ribbonItem;
						}
						else
                        {
							ribbonItem = splitsMapper[tabName][splitName];
						}
						RibbonUtils.AddSplitButton(ribbonItem as SplitButton,
							splitButton.ButtonName, splitButton.ToolTip,
							command.GetType().FullName, splitButton.LargeIcon, splitButton.SmallIcon,
							RibbonItems, VisibilityDefault, BtnAccess.Project, splitButton.VisibilityPredicate);
					}));
					
				}
				else if (command.Button is BradeLiaStackedButton)
				{
                    // Two consecutive plain stacked definitions become one two-row stack.
                    var pushBtnDef = new PushButtonDefinition()
					{
						ButtonName = command.Button.ButtonName,
						ButtonId = command.Name,
						ToolTip = command.Button.ToolTip,
						ClassDirectory = command.GetType().FullName,
						Icon = command.Button.LargeIcon,
						SmallIcon = command.Button.SmallIcon,
						ButtonAccess = BtnAccess.Always
					};
					asyncActions.Add(pushBtnDef);
				}
				else if (command.Button is BradeLiaStackedButtonThree)
				{
					// Three consecutive definitions become a three-row stack when the third is of
					// this type.
					var pushBtnDef = new PushButtonDefinitionThree()
					{
						ButtonName = command.Button.ButtonName,
						ButtonId = command.Name,
						ToolTip = command.Button.ToolTip,
						ClassDirectory = command.GetType().FullName,
						Icon = command.Button.LargeIcon,
						SmallIcon = command.Button.SmallIcon,
						ButtonAccess = BtnAccess.Always
                    };
					asyncActions.Add(pushBtnDef);
				}
				else if (command.Button is BradeLiaButton button)
				{
					asyncActions.Add(new Action(() =>
					{
						RibbonUtils.AddPushButton(ribbonPanel, button.ButtonName,
							button.ToolTip, command.GetType().FullName,
							button.LargeIcon, button.SmallIcon, RibbonItems, VisibilityDefault, BtnAccess.Project, button.VisibilityPredicate, button.ButtonID);
					}));
					
				}

			}


			// Accumulates queued definitions until a stack can be built. For example, plain, plain
			// makes a pair, and Three, Three, Three makes a triple; after each stack the list is
			// cleared.
			List<PushButtonDefinition> defs = new List<PushButtonDefinition>();
			foreach (var act in asyncActions)
			{
				try {
					if (act is Action action) {
						action.Invoke();
					}
						
					else if (act is PushButtonDefinition pushButtonDef) {

						defs.Add(pushButtonDef);
						// Stack items returned as PulldownButton are the split slots, so they are
						// filled from stacksSplitMapper.
						if (defs.Count == 3 && act is PushButtonDefinitionThree) {

							// Create a stacked button maybe 
							List<PulldownButton> pbs = RibbonUtils.AddStackedPushResourceButtons(ribbonPanel, defs[0], defs[1], defs[2], false).OfType<PulldownButton>().ToList();
							populatePulldownButtons(pbs, tabName);
							defs.Clear();

						}
						if (defs.Count == 2 && !(act is PushButtonDefinitionThree)) {
							// Create a stacked button maybe 
							List<PulldownButton> pbs = RibbonUtils.AddStackedPushResourceButtons(ribbonPanel, defs[0], defs[1], false).OfType<PulldownButton>().ToList();
							populatePulldownButtons(pbs, tabName);
							defs.Clear();

						}
					}
				}
				catch (Exception e) {
					// Logs the failure and moves on to the next queued entry, so one bad button
					// does not stop the rest of the panel.
					Log.Instance.Error($"Failed to load icon.\n{e.Message}");
				}

			}
        }

		
		/// <summary>
		/// Uses each pulldown's ItemText as the split name to look up its definitions. Every
		/// definition whose ButtonName differs from the pulldown's Name becomes a push button bound
		/// to its command class in the assembly at AssemblyFacade's location.
		/// </summary>
		private void populatePulldownButtons(List<PulldownButton> pulldownButtons, string tabName)
		{
			if (pulldownButtons.Any())
            {
				foreach (var pullButton in pulldownButtons) {

					// map var should already exist since we call this method at the end of buildGroup method
					foreach (PushButtonDefinition pushButtonDef in stacksSplitMapper[tabName][pullButton.ItemText])
                    {
						if (pushButtonDef.ButtonName != pullButton.Name){
							PushButton subStackedButton = pullButton.AddPushButton(new PushButtonData(pushButtonDef.ButtonName, pushButtonDef.ButtonName, AssemblyFacade.Instance.AssemblyLocation, pushButtonDef.ClassDirectory));
							RibbonUtils.UpdateRibbonButton(subStackedButton, pushButtonDef.ToolTip, pushButtonDef.Icon, pushButtonDef.SmallIcon);
						}
							
					}
				}
            }
		}

	}
}
