/*
 * A progress window driven by a ProgressFormVM that it shows as soon as it is constructed. Callers
 * then report progress through Current, Increment, SetValue or SetNewTotal and change text through
 * SetMessage. The window is closed by Dispose, or by the cancel handler, which also sets
 * IsCancelled for a polling caller. Progress changes reach the view model only through
 * ForceUIToUpdate, which limits dispatches by step count, elapsed time and boundary values. When
 * AutoParseHeader is set, each message is split into a header and a body at its first run of
 * certain punctuation.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using ObroLix.BRADELIA.WPF;

namespace ObroLix.BRADELIA.WPF
{
    internal class ProgressFormVM : BradeLia.ViewModels.IViewModel
    {
        public string Title { get => Get<string>(); set => SetNotify(value); }
        public string Header { get => Get<string>(); set => SetNotify(value); }
        public string Message { get => Get<string>(); set => SetNotify(value); }
        public bool ShowPercent { get => Get<bool>(nameof(ShowPercent), null, true); set => SetNotify(value, nameof(ProgressText)); }
        public bool ShowCurrent { get => Get<bool>(nameof(ShowCurrent), null, false); set => SetNotify(value, nameof(ProgressText)); }
        /// <summary>
        /// Example: Current 33 and Total 200 give 0.165, which is 16.5 after multiplying by 100 and
        /// rounds up to 17%.
        /// </summary>
        public string PercentText => $"{Math.Ceiling(ProgressPercent * 100f)}%";
        /// <summary>
        /// The n0 format adds group separators and no decimals in the current culture; in en-US,
        /// 1200 and 5000 give 1,200 of 5,000.
        /// </summary>
        public string CurrentText => $"{Current:n0}" + " of " + $"{Total:n0}";
        public string ProgressText 
        {
            get 
            {
                // With both flags on, the text reads, for example, 1,200 of 5,000 (24%).
                if (ShowCurrent && ShowPercent) { return $"{CurrentText} ({PercentText})"; }
                if (ShowCurrent && !ShowPercent) { return $"{CurrentText}"; }
                if (!ShowCurrent && ShowPercent){ return $"{PercentText}"; }
                return "";
            }
        }
        public float ProgressPercent => Current / (float)Total;
        public int Current { get => Get<int>(); set => SetNotify(value, nameof(ProgressText)); }
        public int Total { get => Get<int>(nameof(Total), null, 100); set => SetNotify(value, nameof(ProgressText)); }
        public bool IsCancellable 
        { 
            get => Get<bool>(nameof(IsCancellable), null, true);
            set
            {
                // The height follows the flag: 190 when cancellable, 150 when not.
                WindowHeight = value ? 190 : 150;
                SetNotify(value, nameof(WindowHeight));
            }
        }
        public int WindowHeight { get; set; } = 190;
    }

    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressForm : Window, IDisposable
    {
        /// <summary>
        /// Static, so the dictionary is loaded once and shared by every ProgressForm.
        /// </summary>
        public static ResourceDictionary BimProResources { get; private set; }
        public System.Windows.Media.ImageSource LogoImage { get => BradeLia.UI.Extensions.EmbeddedResource.BIMPRO_Logo.BitmapImage; }
        internal ProgressFormVM ViewModel;
        public bool IsCancelled;
        public bool AutoParseHeader;

        /// <summary>
        /// With step counting alone, the display updates roughly 20 times across the full Total.
        /// </summary>
        private const int _maxTotalSteps = 20;
        private int _step;
        public int Current 
        { 
            get => _current;
            set
            {
                // Uses the previous Current: while that is below Total, the value is stored as
                // given, with negatives clamped to 0. Example with Total 100: if Current is 150,
                // setting 151 stores 51. A Total of 0 skips the subtraction.
                _current = Math.Max(0, value - ((Total == 0) ? 0 : ((int)(Math.Floor(Current / (float)Total)) * Total)));
                // _current is always stored, even when the throttle skips the view-model update.
                ForceUIToUpdate(() => ViewModel.Current = _current);
            }
        }
        public int Total
        {
            get => ViewModel.Total;
            set => ViewModel.Total = value;
        }
        /// <summary>
        /// Example: Total 500 gives 25 steps per update; a Total below 20 gives 0, so the step test
        /// passes on every call.
        /// </summary>
        private int _minStep => Total / _maxTotalSteps;
        private long _stepTime => _stepTimer.ElapsedMilliseconds;
        const int _minTime = 200;

        private int _current = 0;
        /// <summary>
        /// Measures the time since the last dispatched update; ForceUIToUpdate resets and restarts
        /// it.
        /// </summary>
        System.Diagnostics.Stopwatch _stepTimer = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// The header is given explicitly, so SetMessage stores later messages unchanged.
        /// </summary>
        internal ProgressForm(string title, string message, string header, int maxValue, bool isCancellable = true, bool showPercentComplete = false, bool showCurrentOfTotal = true)
        {
            AutoParseHeader = false;
            var viewModel = new ProgressFormVM
            {
                Title = title,
                Message = message,
                Header = header,
                ShowPercent = showPercentComplete,
                ShowCurrent = showCurrentOfTotal,
                Total = maxValue,
                IsCancellable = isCancellable
            };
            Initialize(viewModel);
        }

        internal ProgressForm(string title, string message, int maxValue, bool isCancellable = true, bool showPercentComplete = false, bool showCurrentOfTotal = true)
        {
            AutoParseHeader = true;
            var viewModel = new ProgressFormVM
            {
                Title = title,
                ShowPercent = showPercentComplete,
                ShowCurrent = showCurrentOfTotal,
                Total = maxValue,
                IsCancellable = isCancellable
            };
            Initialize(viewModel);
            // The message is parsed only after Initialize, because parseHeaderFromMessage writes
            // to ViewModel, which Initialize assigns.
            parseHeaderFromMessage(message);
        }

        #region Add BradeliaRsource dictionary to fix any styles 
        private void OnWindowContentChanged(object sender, EventArgs e)
        {
            AddBradeliaResourceDictionary();
        }

        #endregion
        /// <summary>
        /// AutoParseHeader keeps its default of false here, so messages are stored as given.
        /// </summary>
        internal ProgressForm(ProgressFormVM viewModel)
        {
            Initialize(viewModel);
        }
        private void Initialize(ProgressFormVM viewModel)
        {
            this.SetRevitAsWindowOwner(WindowStartupLocation.CenterOwner);
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Watching Content through a DependencyPropertyDescriptor needs no override. The
            // handler is removed on Closed because AddValueChanged otherwise keeps a reference to
            // the window.
            var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(Window));
            if (dpd != null)
            {
                dpd.AddValueChanged(this, OnWindowContentChanged);
                Closed += (s, e) => dpd.RemoveValueChanged(this, OnWindowContentChanged);
            }

            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // the view model from the start.
            ViewModel = viewModel;
            DataContext = ViewModel;

            InitializeComponent();
            // Show is non-modal, so the constructor returns with the window already visible and
            // the caller free to keep working.
            Show();
            

            string msg = "[ProgressBar][Initialize]" + Environment.NewLine +
                         $"Header:'{ViewModel.Header}', Message:'{ViewModel.Message}'" +
                         $", Total: {ViewModel.Total}";
            Log.Instance.Info(msg);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("[ProgressBar] -- Cancelled by user.");
            // IsCancelled is set before closing so a caller polling it can stop its work.
            IsCancelled = true;
            this.Close();
        }

        /// <summary>
        /// Increments value by 1 and returns new value
        /// </summary>
        /// <returns></returns>
        public int Increment()
        {
            Current++;
            return Current;
        }

        /// <summary>
        /// Forces the UI to update if certain conditions are met to prevent
        /// overloading the Control with refresh requests (lockup)
        /// </summary>
        /// <param name="action"></param>
        private void ForceUIToUpdate(Action action)
        {
            // Any error during dispatch is logged and swallowed, so a progress failure never
            // interrupts the caller's work.
            try
            {
                _step++;
                // Current here is already the new value. An update also passes at the first value
                // (0) and at Total - 1, so the start and the end are always shown.
                if (_step >= _minStep || _stepTime > _minTime || Current == (Total - 1) || Current == 0)
                {
                    _step = 0;
                    // Reset stops the stopwatch, so time spent in Invoke is not counted toward the
                    // next interval.
                    _stepTimer.Reset();
                    // Invoke runs the action synchronously on the bar's dispatcher at Background
                    // priority, below Render, so queued rendering and input are processed before
                    // it runs.
                    ProgressBar.Dispatcher.Invoke(DispatcherPriority.Background, action);
                    _stepTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }
        /// <summary>
        /// Closing is the only cleanup, so a using block closes the window when the block ends.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
        internal void SetMessage(string message)
        {
            // Parse message beginning with capital letters as the header
            // EX: "Header Message this is the message"
            if (AutoParseHeader)
            {
                parseHeaderFromMessage(message);
            }
            else
            {
                ViewModel.Message = message;
            }
            string msg = "[ProgressBar][SetMessage]" + Environment.NewLine +
                         $"Header:'{ViewModel.Header}', Message:'{ViewModel.Message}'";
            Log.Instance.Info(msg);
        }

        private void parseHeaderFromMessage(string message)
        {
            // Matches one or more punctuation characters other than , ( ) ; / \ } { [ ] - @ # $ %
            // & * _ ' and the double quote. Example: Exporting: sheet 3 gives header Exporting:
            // and message sheet 3. Without a match, the header is null and the whole trimmed
            // message is kept.
            string searchPattern = @"[\p{P}-[,();/\\\}\{\[\]\-\@\#\$\%\&\*_'\""]]+";
            Match match = Regex.Match(message, searchPattern);

            string header = match.Success ?
                            message.Split(match.Value.ToCharArray()).FirstOrDefault() + match.Value :
                            null;
            // The header's length is cut from the front because the header is exactly the text up
            // to and including the first matched run.
            ViewModel.Message = message.Substring(header?.Length ?? 0).Trim();
            ViewModel.Header = header;
        }

        internal void SetNewTotal(int total)
        {
            Total = total;
            // After the new Total is set, Current always ends at 0, because any negative remainder
            // is clamped. The Current == 0 test in ForceUIToUpdate then forces the reset to
            // display.
            Current = 0;

            string msg = $"[ProgressBar][New Total] {ViewModel.Total}";
            Log.Instance.Info(msg);
        }

        internal void SetValue(int value)
        {
            // Passes through the same wrap-around and throttling as Current.
            Current = value;
        }
        #region Add BradeliaRsource dictionary to fix any styles 
        private void AddBradeliaResourceDictionary()
        {
            if (BimProResources == null) 
                BimProResources = BradeLia.UI.Extensions.WPFExtensions.GetBradeLiaResourceDictionary();
            // Each call appends the shared dictionary to this window's merged dictionaries, and
            // this runs on every Content change.
            if (this.Resources?.MergedDictionaries != null) this.Resources.MergedDictionaries.Add(BimProResources);
        }
        #endregion
    }
}
