/*
 * Options bar for ordered selection. Its buttons and isolate toggle store a SelectionModeState in
 * Flag and then throw, so each click ends its handler with an exception once the chosen state is
 * recorded. The bar binds to itself, exposing Title and HasIsolate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ObroLix.HELPERS;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for SelectionOrderOptionBar.xaml
    /// </summary>
    public sealed partial class SelectionOrderOptionBar : StackPanel
    {
        public SelectionModeState Flag { get; private set; }
        public string Title { get; }
        public bool HasIsolate { get; }
        internal SelectionOrderOptionBar(string finishToolTip = "", string cancelToolTip = "", string title = null, bool hasIsolate = false)
        {
            InitializeComponent();
            finish_btn.ToolTip = finishToolTip;
            cancel_btn.ToolTip = cancelToolTip;
            // A null, empty or whitespace title falls back to "Selection Order".
            Title = string.IsNullOrWhiteSpace(title) ? "Selection Order" : title;  
            HasIsolate = hasIsolate;
            // Set last: Title and HasIsolate do not notify, so the bindings read them once set.
            DataContext = this;
        }
        /// <summary>
        /// Flag is assigned before the throw, so it already holds Finish when the exception leaves
        /// this handler; Cancel_Click does the same with Cancel.
        /// </summary>
        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            Flag = SelectionModeState.Finish;
            throw new Exception();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Flag = SelectionModeState.Cancel;
            throw new Exception();
        }      
        private void ToggleIsolateMode_Checked(object sender, RoutedEventArgs e)
        {
            // The label is switched before throwing, so a checked toggle reads "Disable Isolate
            // Mode", naming what the next click (unchecking) will set.
            if (sender is ToggleButton tb)
            {
                Flag = SelectionModeState.IsolateEnabled;
                tb.Content = "Disable Isolate Mode";
                throw new Exception();
            }
        }

        private void ToggleIsolateMode_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton tb)
            {
                Flag = SelectionModeState.IsolateDisabled;
                tb.Content = "Enable Isolate Mode";
                throw new Exception();
            }
        }
    }
}
