/*
 * Keeps the ribbon login button in step with the authentication state. ToolTip and ButtonName read
 * the shared client's state on every access, and UpdateButtonInfo writes both into the matching
 * button on each named panel.
 */
using Autodesk.Windows;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Ribbon;
using System.Collections.Generic;

namespace BradeLia.Revit.Utilities
{
    public static class LoginUtils
    {
        internal static string ToolTip
        {
            get
            {
                if (BradeLiaFabRestClient.Instance.IsAuthenticated)
                {
                    return "Securely log out of your BRADELIA BIM account.";
                }
                else
                {
                    return "Access your BRADELIA BIM account with your credentials to get started.";
                }
            }
        }

        internal static string ButtonName
        {
            get
            {
                return BradeLiaFabRestClient.Instance.IsAuthenticated ? "Log Out" : "Log In";
            }
        }

        public static void UpdateButtonInfo(List<string> PanelNames, string initialButtonName)
        {
            foreach (var panelName in PanelNames)
            {
                // Panels with no button under initialButtonName, or whose match is not a
                // RibbonButton, are skipped.
                var ribbonButton = RibbonUtils.GetButton(panelName, initialButtonName) as RibbonButton;
                if (ribbonButton != null)
                {
                    // Name and Text both take the current label, so after a login each found
                    // button reads Log Out with the matching tooltip.
                    ribbonButton.Name = ButtonName;
                    ribbonButton.Text = ButtonName;

                    var toolTip = new RibbonToolTip()
                    {
                        Title = ButtonName,
                        Content = ToolTip
                    };

                    ribbonButton.ToolTip = toolTip;
                }
            }
        }

    }
}
