/*
 * Asks whether spools should be processed in the active view or in the whole model, shows how many
 * assembly instances each scope holds, and leaves the answer in SELECTION for the caller to read
 * after the window closes.
 */
using Autodesk.Revit.DB;
using ObroLix.BRADELIA.WPF.Controls;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ObroLix.Spools.UI;

/// <summary>
/// Interaction logic for SpoolSelectionDlg.xaml.
/// </summary>
public partial class SpoolSelectionDlg : BIMProWindow
{
    internal enum SPOOL_SELECTION { VIEW, MODEL, CANCEL };
    internal SPOOL_SELECTION SELECTION;
    internal SpoolSelectionDlg(Document pDoc)
    {
        InitializeComponent();
        // Starts as CANCEL, so closing the window any other way reports no choice.
        SELECTION = SPOOL_SELECTION.CANCEL;

        int pViewCount;
        int pModelCount;
        // The first collector counts only assembly instances visible in the active view, the
        // second counts all of them in the document; the lists serve only the two labels.
        List<AssemblyInstance> pViewSpools = new FilteredElementCollector(pDoc, pDoc.ActiveView.Id).OfClass(typeof(AssemblyInstance)).OfType<AssemblyInstance>().ToList();
        List<AssemblyInstance> pModelSpools = new FilteredElementCollector(pDoc).OfClass(typeof(AssemblyInstance)).OfType<AssemblyInstance>().ToList();

        pViewCount = pViewSpools.Count;
        pModelCount = pModelSpools.Count;

        this.lblModel.Content = "There are " + pModelCount.ToString() + " Spools in the entire Model.";
        this.lblView.Content = "There are " + pViewCount.ToString() + " Spools in the current View";
    }
    private void getSelection()
    {
        // The view option is tested first, so it wins if both are checked; with neither checked
        // the result is CANCEL.
        if (this.pViewOpt.IsChecked.Value)
        {
            this.SELECTION = SPOOL_SELECTION.VIEW;
        }
        else if (this.pModelOpt.IsChecked.Value)
        {
            this.SELECTION = SPOOL_SELECTION.MODEL;
        }
        else
        {
            this.SELECTION = SPOOL_SELECTION.CANCEL;
        }
    }

    private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // This handler records the checked option before closing, so it is the path that returns
        // VIEW or MODEL.
        this.getSelection();
        this.Close();
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
                // Enter goes through the same handler and keeps the radio choice, whereas Escape
                // forces CANCEL.
                this.btnCancel_Click(sender, e);
                break;
            case Key.Escape:
                this.SELECTION = SPOOL_SELECTION.CANCEL;
                this.Close();
                break;
        }
    }
}
