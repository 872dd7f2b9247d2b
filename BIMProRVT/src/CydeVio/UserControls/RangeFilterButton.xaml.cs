/*
 * Wraps a two-ended range filter that works either on plain doubles (Minimum, Maximum, Start, End)
 * or, when IsMeasurement is true, on Measurement objects whose Value is edited in place. When the
 * inner RangeSlider reports a change, RangeSlider_RangeChanged works out from this control's own
 * properties whether the range is narrower than its bounds. It stores that in IsFilterApplied,
 * which raises PropertyChanged, and re-raises the change as this control's own bubbling
 * RangeChanged event. ClearFilter, the clear button and Loaded reset the flag, and the text-box
 * LostFocus handler repairs blank or crossed Measurement entries.
 */
using BradeLia.UI.Controls;
using BradeLia.Maths.Units;
using BradeLia.UI.Extensions;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CydeVio.UserControls
{
    /// <summary>
    /// Interaction logic for RangeFilterButton.xaml
    /// </summary>
    public partial class RangeFilterButton : UserControl, IFilterButton, INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses which property set ClearFilter and RangeSlider_RangeChanged read: the
        /// Measurement ones when true, the double ones when false.
        /// </summary>
        public static readonly DependencyProperty IsMeasurementProperty =
            DependencyProperty.Register(
                nameof(IsMeasurement), typeof(bool),
                typeof(RangeFilterButton),
                new PropertyMetadata(false));

        /// <summary>
        /// WPF shares a default value like this among every instance that leaves the property
        /// unset, so these Length objects are the same objects across controls. Start and End are
        /// changed in place, so the constructor gives each control its own copies of those two.
        /// </summary>
        public static readonly DependencyProperty MeasurementMinimumProperty =
            DependencyProperty.Register(
                nameof(MeasurementMinimum),
                typeof(BradeLia.Maths.Units.Measurement),
                typeof(RangeFilterButton),
                new PropertyMetadata(new Length(0.0, LengthUnits.FractionalFootInches)));

        public static readonly DependencyProperty MeasurementMaximumProperty =
            DependencyProperty.Register(
                nameof(MeasurementMaximum),
                typeof(BradeLia.Maths.Units.Measurement),
                typeof(RangeFilterButton),
                new PropertyMetadata(new Length(100.0, LengthUnits.FractionalFootInches)));

        public static readonly DependencyProperty MeasurementStartProperty =
            DependencyProperty.Register(
                nameof(MeasurementStart),
                typeof(BradeLia.Maths.Units.Measurement),
                typeof(RangeFilterButton),
                new PropertyMetadata(new Length(0.0, LengthUnits.FractionalFootInches)));

        public static readonly DependencyProperty MeasurementEndProperty =
            DependencyProperty.Register(
                nameof(MeasurementEnd),
                typeof(BradeLia.Maths.Units.Measurement),
                typeof(RangeFilterButton),
                new PropertyMetadata(new Length(100.0, LengthUnits.FractionalFootInches)));

        /// <summary>
        /// The text-box handler uses this as the gap it leaves when Start and End cross; only its
        /// Value is read, so sharing the default object does no harm here.
        /// </summary>
        public static readonly DependencyProperty MeasurementStepProperty =
            DependencyProperty.Register(
                nameof(MeasurementStep),
                typeof(BradeLia.Maths.Units.Measurement),
                typeof(RangeFilterButton),
                new PropertyMetadata(new Length(1.0, LengthUnits.FractionalFootInches)));

        /// <summary>
        /// Bounds for the double mode; ClearFilter copies them into Start and End, and
        /// RangeSlider_RangeChanged compares against them.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double),
                typeof(RangeFilterButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double),
                typeof(RangeFilterButton),
                new PropertyMetadata(100.0));

        public static readonly DependencyProperty StartProperty =
            DependencyProperty.Register(nameof(Start), typeof(double),
                typeof(RangeFilterButton),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty EndProperty =
            DependencyProperty.Register(
                nameof(End), typeof(double),
                typeof(RangeFilterButton),
                new PropertyMetadata(100.0));

        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register(
                nameof(Step), typeof(double),
                typeof(RangeFilterButton),
                new PropertyMetadata(1.0));

        public static readonly DependencyProperty FilterPropertyProperty =
            DependencyProperty.Register(
                nameof(FilterProperty), typeof(string), typeof(RangeFilterButton),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ColumnNameProperty =
            DependencyProperty.Register(
                nameof(ColumnName), typeof(string), typeof(RangeFilterButton),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Bubbles, so one handler on a shared ancestor can receive changes from many filter
        /// buttons; the arguments are FilterRangeEventArgs.
        /// </summary>
        public static readonly RoutedEvent RangeChangedEvent = EventManager.RegisterRoutedEvent(
            name: nameof(RangeChanged),
            routingStrategy: RoutingStrategy.Bubble,
            handlerType: typeof(EventHandler<FilterRangeEventArgs>),
            ownerType: typeof(RangeFilterButton));

        public static readonly DependencyProperty DisableSliderProperty = DependencyProperty.Register(nameof(DisableSlider), typeof(bool), typeof(RangeFilterButton), new PropertyMetadata(false));

        private bool isFilterApplied;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsFilterApplied
        {
            get => isFilterApplied;
            // Raises PropertyChanged on every assignment, even when the value is unchanged, so
            // Loaded and ClearFilter can send repeated false notifications.
            set
            {
                isFilterApplied = value;

                NotifyPropertyChanged();
            }
        }

        public bool IsMeasurement
        {
            get { return (bool)GetValue(IsMeasurementProperty); }
            set { SetValue(IsMeasurementProperty, value); }
        }

        public Measurement MeasurementMinimum
        {
            get { return (Measurement)GetValue(MeasurementMinimumProperty); }
            set { SetValue(MeasurementMinimumProperty, value); }
        }

        public Measurement MeasurementMaximum
        {
            get { return (Measurement)GetValue(MeasurementMaximumProperty); }
            set { SetValue(MeasurementMaximumProperty, value); }
        }

        public Measurement MeasurementStart
        {
            get { return (Measurement)GetValue(MeasurementStartProperty); }
            set { SetValue(MeasurementStartProperty, value); }
        }

        public Measurement MeasurementEnd
        {
            get { return (Measurement)GetValue(MeasurementEndProperty); }
            set { SetValue(MeasurementEndProperty, value); }
        }

        public Measurement MeasurementStep
        {
            get { return (Measurement)GetValue(MeasurementStepProperty); }
            set { SetValue(MeasurementStepProperty, value); }
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set { SetValue(MaximumProperty, value); }
        }

        public double Start
        {
            get => (double)GetValue(StartProperty);
            set { SetValue(StartProperty, value); }
        }

        public double End
        {
            get => (double)GetValue(EndProperty);
            set { SetValue(EndProperty, value); }
        }

        public double Step
        {
            get => (double)(GetValue(StepProperty));
            set => SetValue(StepProperty, value);
        }

        public string FilterProperty
        {
            get => (string)GetValue(FilterPropertyProperty);
            set { SetValue(FilterPropertyProperty, value); }
        }

        public string ColumnName
        {
            get => (string)GetValue(ColumnNameProperty);
            set { SetValue(ColumnNameProperty, value); }
        }

        /// <summary>
        /// Custom routed event for the parent page's / control's event handler
        /// </summary>
        public event EventHandler<FilterRangeEventArgs> RangeChanged
        {
            add => AddHandler(RangeChangedEvent, value);
            remove => RemoveHandler(RangeChangedEvent, value);
        }

        public bool DisableSlider
        {
            get => (bool)GetValue(DisableSliderProperty);
            set => SetValue(DisableSliderProperty, value);
        }

        public RangeFilterButton()
        {
            this.MergeBradeLiaResourceDictionary();
            // SetCurrentValue gives this control its own Start and End objects, so the in-place
            // Value edits in ClearFilter and MeasurementTextBox_LostFocus don't reach other
            // instances. Minimum, Maximum and Step are only read, so they are not copied. A value
            // or binding set later replaces these objects.
            SetCurrentValue(MeasurementStartProperty, new Length(0.0, LengthUnits.FractionalFootInches));
            SetCurrentValue(MeasurementEndProperty, new Length(100.0, LengthUnits.FractionalFootInches));
            InitializeComponent();
        }

        public void ClearFilter()
        {
            // The measurement branch writes Value into the existing Start and End objects and
            // doesn't assign new ones, so no dependency-property change occurs for them. The
            // double branch goes through the properties. Neither branch raises RangeChanged
            // itself.
            IsFilterApplied = false;

            if (IsMeasurement)
            {
                MeasurementStart.Value = MeasurementMinimum.Value;
                MeasurementEnd.Value = MeasurementMaximum.Value;
            }
            else
            {
                Start = Minimum;
                End = Maximum;
            }
        }

        /// <summary>
        /// The compiler fills propertyName with the calling member's name, so IsFilterApplied's
        /// setter passes nothing; an optional action runs before the event.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            action?.Invoke();

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again whenever the control re-enters the visual tree. Only the flag
            // is cleared; Start, End and the measurement values keep what they held.
            IsFilterApplied = false;
        }

        private void ButtonClearFilter_Click(object sender, RoutedEventArgs e)
        {
            ClearFilter();
        }

        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs in the tunnelling pass and acts only when the event's source is a Border
            // itself. If the border is focusable, focusing it takes keyboard focus from a text box
            // being edited, which runs MeasurementTextBox_LostFocus. Marking the event handled
            // keeps later preview and bubbling mouse-down handlers from seeing the click.
            if (e.Source is Border border)
            {
                if (border.Focusable)
                {
                    border.Focus();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// The text boxes are told apart by x:Name, so these nameof checks must match the XAML
        /// names. Each box edits its Measurement, and this handler compares the Measurement
        /// values, not the typed text.
        /// </summary>
        private void MeasurementTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is MeasurementTextBox measurementTextBox)
            {
                if (string.Equals(measurementTextBox.Name, nameof(MeasurementStartTextBox)))
                {
                    if (string.IsNullOrWhiteSpace(measurementTextBox.Text))
                    {
                        // The shown text and MeasurementStart.Value are both reset to the minimum.
                        MeasurementStart.Value = MeasurementMinimum.Value;
                        measurementTextBox.Text = MeasurementMinimum.DisplayValue;
                    }
                    else if (MeasurementStart.Value >= MeasurementEnd.Value)
                    {
                        // A typed start at or past End is put one step below it; for example, End
                        // 10, Step 1 and a typed 12 give 9.
                        MeasurementStart.Value = MeasurementEnd.Value - MeasurementStep.Value;
                    }
                }
                else if (string.Equals(measurementTextBox.Name, nameof(MeasurementEndTextBox)))
                {
                    // Same as the start branch, but toward the maximum: a blank entry resets both
                    // the value and the text to MeasurementMaximum.
                    if (string.IsNullOrWhiteSpace(measurementTextBox.Text))
                    {
                        MeasurementEnd.Value = MeasurementMaximum.Value;
                        measurementTextBox.Text = MeasurementMaximum.DisplayValue;
                    }
                    else if (MeasurementEnd.Value <= MeasurementStart.Value)
                    {
                        // An end at or below Start is moved one step above it; for example, Start
                        // 4 and Step 1 give 5.
                        MeasurementEnd.Value = MeasurementStart.Value + MeasurementStep.Value;
                    }
                }
            }
        }

        private void RangeSlider_RangeChanged(object sender, SliderRangeEventArgs e)
        {
            // Other senders are ignored. The handler reads this control's own properties, not the
            // slider's event arguments, so it depends on those properties already holding the new
            // range when the event arrives.
            if (!(sender is RangeSlider)) return;

            if (IsMeasurement)
            {
                var start = MeasurementStart;
                var end = MeasurementEnd;

                // The filter counts as applied only when the shown text differs from a bound and
                // the number is actually inside it. A Start that exceeds the minimum by less than
                // the display precision shows the minimum's text and doesn't count. A Start whose
                // text differs but whose Value is at or below the minimum doesn't count either.
                // Text is compared case-insensitively.
                var isFilterAppliedFromDisplayValue =
                    !string.Equals(start.DisplayValue, MeasurementMinimum.DisplayValue, StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(end.DisplayValue, MeasurementMaximum.DisplayValue, StringComparison.OrdinalIgnoreCase);
                
                var isFilterAppliedFromValue = start.Value > MeasurementMinimum.Value || end.Value < MeasurementMaximum.Value;
                
                IsFilterApplied = isFilterAppliedFromDisplayValue && isFilterAppliedFromValue;

                // The arguments hold the Measurement objects themselves, so a handler that keeps
                // them will see later in-place edits from ClearFilter or the text boxes.
                var filterArgs = new FilterRangeEventArgs(start, end);
                filterArgs.RoutedEvent = RangeChangedEvent;
                RaiseEvent(filterArgs);
            }
            else
            {
                // For example, Minimum 0, Maximum 100, Start 0 and End 90 give true; Start 0 and
                // End 100 give false.
                IsFilterApplied = Start > Minimum || End < Maximum;

                // Here Start and End are boxed doubles, so handlers must cast
                // FilterRangeEventArgs.Start and End according to IsMeasurement.
                var filterArgs = new FilterRangeEventArgs(Start, End);
                filterArgs.RoutedEvent = RangeChangedEvent;
                RaiseEvent(filterArgs);
            }
        }
    }

    /// <summary>
    /// Custom event args class for the parent page's / control's event handler.
    /// </summary>
    public class FilterRangeEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Holds Measurement objects or boxed doubles, depending on which branch of
        /// RangeSlider_RangeChanged raised the event; the private setters leave handlers read-only
        /// access.
        /// </summary>
        public object Start { get; private set; }
        public object End { get; private set; }

        public FilterRangeEventArgs(object start, object end)
        {
            Start = start;
            End = end;
        }
    }
}
