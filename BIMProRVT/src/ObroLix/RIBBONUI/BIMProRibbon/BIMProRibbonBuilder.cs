/*
 * Sets up the ribbon tab named "BIMPro" on the RibbonBuilder base, registering it with the
 * IBIMProCommand type and the panel names from setTabInfo. Buttons are visible by default only
 * when the runtime is authenticated and the REST client reports a BIMPro user. Each visibility
 * pass updates the modify flyout panel for the given document before the base class applies its
 * own rules.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;
using ObroLix.HELPERS;

namespace ObroLix.RIBBONUI.BIMProRibbon
{
    class BIMProRibbonBuilder : RibbonBuilder
    {
        private string BIMTabName { get; set; }
        private ModifyFlyoutPanel ModifyPanel { get; set; }

        public BIMProRibbonBuilder(UIControlledApplication uiApp) : base(uiApp)
        {
            BIMTabName = "BIMPro";
            // A lambda, so login and user state are read each time the base class evaluates it,
            // not once at construction.
            VisibilityDefault = () => RevitRunTime.IsAuthenticated && BradeLiaFabRestClient.Instance.IsBIMProUser;

            ModifyPanel = new ModifyFlyoutPanel(uiApp);
            // Switching beta mode reruns the visibility pass, flyout panel included.
            BetaChanged += SetButtonVisibility;
        }

        /// <summary>
        /// A new list is built on every read.
        /// </summary>
        public override List<TabInfo> TabContainers
        {
            get
            {
                return new List<TabInfo>()
                {
                    new TabInfo(BIMTabName, typeof(IBIMProCommand),
                        setTabInfo())};
            }
        }

        public override void SetButtonVisibility(Document doc = null)
        {
            ModifyPanel.SetModifyFlyOutButtonVisibilities(doc);
            base.SetButtonVisibility(doc);
        }

        private List<string> setTabInfo()
        {
            return new List<string>()
            {
                "Resources",
                "Project",
                "Spools",
                "New BRADELIA BIM Hangers",
                "Hangers",
                "New Clash Detection",
                "New Field Points",
                "Productivity Tools",
                "Data Tools",
                "Annotation",
                "ITM Hangers",
                "Legacy Points",
                "Utilities"
            };
        }
    }
}
