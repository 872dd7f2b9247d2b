/*
 * Relabels the login ribbon button to match the REST client's current authentication state.
 */
using System.Collections.Generic;
using Autodesk.Windows;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Ribbon;
using static BradeLia.Revit.Ribbon.RibbonUtils;

namespace BradeLia.Revit.Utilities {
  public static class LoginUtils {
    #region Properties
    /// <summary>
    /// Both properties read IsAuthenticated on each access, so they reflect the state at the moment
    /// of the call.
    /// </summary>
    internal static string ToolTip => BradeLiaFabRestClient.Instance.IsAuthenticated ? 
                              "Securely log out of your BRADELIA BIM account." : 
                              "Access your BRADELIA BIM account with your credentials to get started.";
    internal static string ButtonName => BradeLiaFabRestClient.Instance.IsAuthenticated ? "Log Out" :
                                     "Log In";
    #endregion Properties

    #region Methods
    public static void UpdateButtonInfo( List<string> PanelNames, string initialButtonName ) {
      foreach ( string panelName in PanelNames ) {
        // Panels where no button is found, or where the found item is not a RibbonButton, are
        // skipped.
        RibbonButton ribbonButton = GetButton(panelName, initialButtonName) as RibbonButton;
        if ( ribbonButton != null ) {
          // Name is overwritten as well, so after this call the button no longer carries
          // initialButtonName.
          ribbonButton.Name = ButtonName;
          ribbonButton.Text = ButtonName;
          RibbonToolTip styledToolTip = new RibbonToolTip();
          styledToolTip.Title = ButtonName;
          styledToolTip.Content = ToolTip;
          ribbonButton.ToolTip = styledToolTip;
        }

      }
    }
    #endregion Methods
  }
}
