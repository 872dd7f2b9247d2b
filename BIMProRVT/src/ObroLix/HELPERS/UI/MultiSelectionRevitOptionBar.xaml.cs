/*
 * Runs an interactive Revit element pick loop with a WPF option bar. RunSelection clears the
 * current selection, then calls PickObject over and over, with the filter if one was given. Each
 * valid pick toggles the element in SelectedElementsId and toggles its highlight. With MultiplyCB
 * off, the first element added ends the loop. The Finish and Cancel buttons call
 * ExitFromSelectionMode, which stores an exit code and sends Escape so the pending PickObject
 * throws OperationCanceledException. Afterwards callers read ExitCode and SelectedElementsId.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS.UI;
using BradeLia.Revit.Controllers;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Revit;
using System.Windows.Controls.Primitives;

namespace ObroLix.HELPERS.UI
{
    /// <summary>
    /// Interaction logic for MultiSelectionRevitOptionBar.xaml
    /// </summary>
    public sealed partial class MultiSelectionRevitOptionBar : StackPanel
    {
        /// <summary>
        /// The same data model is the bar's DataContext for bindings and the target of its button
        /// handlers.
        /// </summary>
        MultiSelectionRevitOptionBar_DataModel DataModel;

        internal MultiSelectionRevitOptionBar(MultiSelectionRevitOptionBar_DataModel dm)
        {
            DataContext = dm;
            DataModel = dm;

            InitializeComponent();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // ExitFromSelectionMode takes an int, so the enum value is cast; it must be set before
            // the Escape it sends is handled.
            DataModel.ExitFromSelectionMode((int)eSelectionResult.Cancel);
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            DataModel.ExitFromSelectionMode((int)eSelectionResult.Select);
        }
    }

    /// <summary>
    /// How the selection mode ended, as read back from ExitCode: 0 while it runs, 1 Cancel, 2 Select
    /// (Finish, or the single pick when Multiple is off), 3 Aborted (Escape).
    /// </summary>
    internal enum eSelectionResult
    {
        None = 0,
        Cancel = 1,
        Select = 2,
        Aborted = 3
    }

    public class MultiSelectionRevitOptionBar_DataModel : IViewModel
    {
        UIDocument UIDoc;
        ISelectionFilter FilterSelection;
        


        public int ExitCode
        {
            get { return Get<int>(nameof(ExitCode), null, 0); }
            // Only this class writes ExitCode: at the start of RunSelection, on exit from the pick
            // loop, and in ExitFromSelectionMode.
            private set { SetNotify(value); }
        }
        public string PrefixText
        {
            get { return Get<string>(nameof(PrefixText), null, nameof(PrefixText)); }
            set { SetNotify(value); }
        }

        public string StepMessage
        {
            get { return Get<string>(nameof(StepMessage), null, nameof(StepMessage)); }
            set { SetNotify(value); }
        }

        /// <summary>
        /// When false, the loop stops after the first element is added, giving a single-pick mode.
        /// </summary>
        public bool MultiplyCB
        {
            get { return Get<bool>(nameof(MultiplyCB), null, true); }
            set { SetNotify(value); }
        }

        /// <summary>
        /// Reset after every pick to whether SelectedElementsId is empty, so it is false while any
        /// element is selected.
        /// </summary>
        public bool MultiplyCbIsEnabled
        {
            get { return Get<bool>(nameof(MultiplyCbIsEnabled), null, true); }
            set { SetNotify(value); }

        }

        /// <summary>
        /// Filled and emptied by RunSelection. The finally block resets colors but leaves the ids
        /// here for the caller.
        /// </summary>
        public List<ElementId> SelectedElementsId;

        ViewController RevitViewController { get; }


        public MultiSelectionRevitOptionBar_DataModel(UIDocument uiDoc, string prefixText, string stepMessage, ISelectionFilter filterSelection = null) : base()
        {
            PrefixText = prefixText;
            StepMessage = stepMessage;
            FilterSelection = filterSelection;
            UIDoc = uiDoc;

            SelectedElementsId = new List<ElementId>();
            RevitViewController = new ViewController(uiDoc);

        }

        public void ExitFromSelectionMode(int exitKey)
        {
            ExitCode = (int)exitKey;

            // SendKeys sends Escape to the active window. That cancels the waiting PickObject call
            // and ends RunSelection through its cancel handler.
            SendKeys.Send("{ESC}");

        }       

        public void RunSelection()
        {
            // Clears Revit's own selection so earlier selected elements do not mix with the picks
            // made here.
            UIDoc.Selection.SetElementIds(new List<ElementId>());

            ExitCode = 0;
            try
            {                 
                // The loop ends only by the single-pick break or by an exception from PickObject,
                // such as Escape.
                while (true)
                {
                    Reference refObj;
                    if (FilterSelection == null)
                    {
                        refObj = UIDoc.Selection.PickObject(ObjectType.Element, StepMessage);
                    }
                    else
                    {
                        refObj = UIDoc.Selection.PickObject(ObjectType.Element, FilterSelection, StepMessage);
                    }

                    // Picks with an invalid element id are ignored and the loop asks again.
                    if (ElementIdentification.IsValid(refObj.ElementId))
                    {
                        // Picking an already selected element again deselects it and removes its
                        // highlight.
                        if (SelectedElementsId.Contains(refObj.ElementId))
                        {
                            RevitViewController.ResetColorChanges(new List<ElementId> { refObj.ElementId });
                            SelectedElementsId.Remove(refObj.ElementId);
                            MultiplyCbIsEnabled = !SelectedElementsId.Any();
                        }
                        else
                        {
                            RevitViewController.HighlightOnlyPrimaryElement(new List<ElementId>() { refObj.ElementId });
                            SelectedElementsId.Add(refObj.ElementId);
                            MultiplyCbIsEnabled = !SelectedElementsId.Any();

                            // Only an element being added can end single-pick mode; deselecting
                            // never does.
                            if (!MultiplyCB)
                                break;
                        }
                    }
                }
                // Reached only through the single-pick break, so that case reports Select.
                ExitCode = (int)eSelectionResult.Select;

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {

                // Escape, whether from the keyboard or from ExitFromSelectionMode, lands here. An
                // ExitCode already set by Finish or Cancel is kept; only a plain Escape is Aborted.
                if (ExitCode == 0)
                    ExitCode = (int)eSelectionResult.Aborted;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Removes the highlights of everything still selected on every way out of the
                // loop, including errors swallowed above.
                if (SelectedElementsId.Any())
                    RevitViewController.ResetColorChanges(SelectedElementsId);
            }
        }
    }
}
