/*
 * Logs how long this dialog took to open, using a stopwatch handed in by the caller and read when
 * the content-rendered handler runs.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System;
using System.Diagnostics;
using System.Windows;

namespace DirectShapeControl.UI.Views.Rules
{
    public partial class PlaceHangersWindow : BIMProWindow
    {
        private readonly Stopwatch Stopwatch;

        public PlaceHangersWindow(Stopwatch stopwatch)
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
            this.Stopwatch = stopwatch;
        }

        private void window_content_rendered(object sender, EventArgs e)
        {
            // Elapsed is read without stopping the stopwatch, so the logged time runs up to the
            // moment this handler fires.
            Log.Instance.Info($"{this}: Time to open dialog: {Stopwatch.Elapsed}");
        }
    }
}
