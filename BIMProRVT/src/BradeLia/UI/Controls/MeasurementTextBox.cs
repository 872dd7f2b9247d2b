/*
 * A WPF TextBox that edits a Measurement by two-way binding a hidden InternalText property to the
 * measurement's DisplayValue and keeping the visible Text in step with it. When a Measurement is
 * assigned, the control subscribes to its PropertyChanged, copies its own hard and expected limits
 * into it, builds the DisplayValue binding with the outer binding's update trigger, and copies the
 * display text in. Typed text flows from Text into InternalText and on to DisplayValue. Changes
 * made to the measurement elsewhere flow back into Text only while the box is unfocused. After
 * each change the text turns dark goldenrod italic, with a range tooltip, when the value is
 * outside the expected range.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using BradeLia.Common.Products;
using BradeLia.Maths.Units;

namespace BradeLia.UI.Controls
{
    public class MeasurementTextBox : TextBox, INotifyPropertyChanged
    {
        #region Dependency Properties
        /// <summary>
        /// Binds two-way by default; each new value passes through OnMeasurementChanged, which
        /// moves the PropertyChanged handler and the InternalText binding to the new measurement.
        /// </summary>
        public static readonly DependencyProperty MeasurementProperty = DependencyProperty.Register("Measurement", typeof(Measurement), typeof(MeasurementTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMeasurementChanged));

        /// <summary>
        /// While true, the text shows "&lt;varies&gt;", typed text is not pushed into InternalText,
        /// and the out-of-range warning is suppressed.
        /// </summary>
        public static readonly DependencyProperty IsVariesProperty = DependencyProperty.Register("IsVaries", typeof(bool), typeof(MeasurementTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnGenericParamChanged));

        /// <summary>
        /// A plain property with no change callback, so a new value only takes effect at the next
        /// UpdateTextBoxFormatting run, where it decides whether the in-range tooltip is shown.
        /// </summary>
        public bool AllowTooltip { get; set; } = true;

        /// <summary>
        /// Hard limits default to 0 and double.MaxValue; they are copied into the measurement when
        /// it is assigned and again on every change.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(MeasurementTextBox), new PropertyMetadata(0.0, OnGenericParamChanged));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(MeasurementTextBox), new PropertyMetadata(double.MaxValue, OnGenericParamChanged));
        /// <summary>
        /// The expected range defaults to half of double.MinValue through half of double.MaxValue;
        /// it only drives the warning formatting.
        /// </summary>
        public static readonly DependencyProperty MinExpectedValueProperty = DependencyProperty.Register("MinExpectedValue", typeof(double), typeof(MeasurementTextBox), new PropertyMetadata(double.MinValue / 2, OnGenericParamChanged));
        public static readonly DependencyProperty MaxExpectedValueProperty = DependencyProperty.Register("MaxExpectedValue", typeof(double), typeof(MeasurementTextBox), new PropertyMetadata(double.MaxValue / 2, OnGenericParamChanged));
        /// <summary>
        /// When false, UpdateTextBoxFormatting changes nothing, so whatever foreground, font style
        /// and tooltip were last applied stay in place.
        /// </summary>
        public static readonly DependencyProperty WarnWhenOutsideExpectedRangeProperty = DependencyProperty.Register("WarnWhenOutsideExpectedRange", typeof(bool), typeof(MeasurementTextBox), new PropertyMetadata(true, OnGenericParamChanged));

        // Internal technical logic property
        protected static readonly DependencyProperty InternalTextProperty = DependencyProperty.Register("InternalText", typeof(string), typeof(MeasurementTextBox), new FrameworkPropertyMetadata(string.Empty, OnInternalTextChanged));
        #endregion

        #region Properties
        public Measurement Measurement
        {
            get => (Measurement)GetValue(MeasurementProperty);
            set => SetValue(MeasurementProperty, value);
        }

        public bool IsVaries
        {
            get => (bool)GetValue(IsVariesProperty);
            set => SetValue(IsVariesProperty, value);
        }

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public double MinExpectedValue
        {
            get => (double)GetValue(MinExpectedValueProperty);
            set => SetValue(MinExpectedValueProperty, value);
        }

        public double MaxExpectedValue
        {
            get => (double)GetValue(MaxExpectedValueProperty);
            set => SetValue(MaxExpectedValueProperty, value);
        }

        public bool WarnWhenOutsideExpectedRange
        {
            get => (bool)GetValue(WarnWhenOutsideExpectedRangeProperty);
            set => SetValue(WarnWhenOutsideExpectedRangeProperty, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Text captured each time focus arrives; Escape puts it back.
        /// </summary>
        private string previousValidText;

        #region OnPropertyChanged
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when no name is
        /// passed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion

        #region Constructor
        public MeasurementTextBox()
        {
        }
        #endregion

        #region Events Handlers

        /// <summary>
        /// Called when the text changes; passes the text on to the internal text binding
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // In the IsVaries state the text is only the "<varies>" placeholder, so it must not
            // reach DisplayValue; with no Measurement there is no binding to feed.
            if (IsVaries || Measurement == null)
                return;
            // SetCurrentValue changes the value without replacing its source, so the DisplayValue
            // binding stays attached and carries the text to the measurement when its update
            // trigger fires.
            SetCurrentValue(InternalTextProperty, Text);
        }

        /// <summary>
        /// Called when the textbox gets keyboard focus
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            previousValidText = this.Text; // Save current valid text
        }

        /// <summary>
        /// Defines behaviors for keyboard input (e.g. Escape, Enter, etc.)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Setting Text on Escape runs OnTextChanged again, so the restored text also reaches
            // InternalText before focus leaves and a LostFocus-triggered binding commits it.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Revert text and remove focus
                Text = previousValidText;
                RemoveFocus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Return)
            {
                // With the default LostFocus trigger, moving focus away is what commits the typed
                // text. Marking the key handled keeps the TextBox from receiving it.
                RemoveFocus();
                e.Handled = true;
            }
        }
        #endregion

        #region Dependency Callbacks
        private static void OnMeasurementChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is MeasurementTextBox mmTextBox)
            {
                // Remove handler from old measurement
                if (e.OldValue is Measurement oldMeasurement)
                    oldMeasurement.PropertyChanged -= mmTextBox.OnMeasurementInternalChanged;

                // Add handler to new measurement
                if (e.NewValue is Measurement newMeasurement)
                {
                    // This subscription lets edits made to the measurement elsewhere refresh the
                    // text through OnMeasurementInternalChanged.
                    newMeasurement.PropertyChanged += mmTextBox.OnMeasurementInternalChanged;
                    // The control's limits overwrite any limits the incoming measurement already
                    // carried.
                    newMeasurement.MinValue = mmTextBox.MinValue;
                    newMeasurement.MaxValue = mmTextBox.MaxValue;
                    newMeasurement.MinExpectedValue = mmTextBox.MinExpectedValue;
                    newMeasurement.MaxExpectedValue = mmTextBox.MaxExpectedValue;

                    // Reuses the UpdateSourceTrigger of the binding on Measurement for the inner
                    // binding; no binding, or Default, falls back to LostFocus. For example, a
                    // Measurement binding with PropertyChanged makes each keystroke write
                    // DisplayValue.
                    var updateOn = BindingOperations.GetBindingExpression(mmTextBox, MeasurementProperty)?.ParentBinding?.UpdateSourceTrigger ?? UpdateSourceTrigger.LostFocus;
                    var binding = new Binding("DisplayValue")
                    {
                        Source = newMeasurement,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = updateOn == UpdateSourceTrigger.Default ? UpdateSourceTrigger.LostFocus : updateOn
                    };
                    // Replaces any binding still pointing at the previous measurement.
                    BindingOperations.SetBinding(mmTextBox, InternalTextProperty, binding);

                    // Text is copied explicitly here, because the InternalText callback only
                    // reformats and never writes Text.
                    mmTextBox.SyncTextFromMeasurement();
                }
                else
                {
                    // With no measurement, InternalText is unbound and the text is emptied.
                    BindingOperations.ClearBinding(mmTextBox, InternalTextProperty);
                    mmTextBox.Text = string.Empty;
                }

                UpdateTextBoxFormatting(mmTextBox.Measurement, mmTextBox);
            }
        }

        private static void OnInternalTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is MeasurementTextBox mmTextBox)
            {
                // InternalText changes come from typing, via OnTextChanged, or from DisplayValue
                // updates; either way only the formatting is re-evaluated here.
                if (mmTextBox.Measurement == null)
                    return;
                UpdateTextBoxFormatting(mmTextBox.Measurement, mmTextBox);
            }
        }
        /// <summary>
        /// One callback shared by IsVaries, the four limits and WarnWhenOutsideExpectedRange.
        /// </summary>
        private static void OnGenericParamChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is MeasurementTextBox mmTextBox)
            {
                // Limits reach the measurement only if one is set; limits set earlier are copied
                // in by OnMeasurementChanged when it arrives.
                if (mmTextBox.Measurement != null)
                {
                    // Sync limits from TextBox properties to Measurement
                    if (e.Property == MinValueProperty) mmTextBox.Measurement.MinValue = (double)e.NewValue;
                    if (e.Property == MaxValueProperty) mmTextBox.Measurement.MaxValue = (double)e.NewValue;
                    if (e.Property == MinExpectedValueProperty) mmTextBox.Measurement.MinExpectedValue = (double)e.NewValue;
                    if (e.Property == MaxExpectedValueProperty) mmTextBox.Measurement.MaxExpectedValue = (double)e.NewValue;
                    // Toggling IsVaries swaps the text between "<varies>" and the display value.
                    if (e.Property == IsVariesProperty) mmTextBox.SyncTextFromMeasurement();
                }

                UpdateTextBoxFormatting(mmTextBox.Measurement, mmTextBox);
            }
        }
        #endregion

        #region UI Formatting
        private static void UpdateTextBoxFormatting(Measurement measurement, MeasurementTextBox control)
        {
            if (measurement == null) return;

            if (control.WarnWhenOutsideExpectedRange)
            {
                // IsVaries suppresses the warning even when the range check fails.
                if (!measurement.IsInExpectedRange && !control.IsVaries)
                {
                    control.Foreground = Brushes.DarkGoldenrod;
                    control.FontStyle = FontStyles.Italic;

                    // A bound for which ApplyFormattingTo returns null is shown as -∞ or +∞.
                    string min = measurement.ApplyFormattingTo(measurement.MinExpectedValue);
                    string max = measurement.ApplyFormattingTo(measurement.MaxExpectedValue);
                    // For example, with an expected range of 10 to 50 and a value of 60, the
                    // tooltip reads "Value outside of expected range: (" followed by the formatted
                    // 10, " to ", the formatted 50 and ")".
                    control.ToolTip = "Value outside of expected range: (" + (min ?? "-∞") + " to " + (max ?? "+∞") + ")";
                }
                else
                {
                    control.Foreground = Brushes.Black;
                    control.FontStyle = FontStyles.Normal;
                    // In range, the tooltip is "<varies>", the display value, or nothing when
                    // AllowTooltip is false.
                    control.ToolTip = control.AllowTooltip ? (control.IsVaries ? "<varies>" : measurement.DisplayValue) : null;
                }
            }
        }

        #endregion

        #region Measurement Sync
        /// <summary>
        /// This function is called when the measurement changes.
        /// </summary>
        private void OnMeasurementInternalChanged(object sender, PropertyChangedEventArgs e)
        {
            // While the user is editing, outside changes are ignored so that they do not overwrite
            // the text being typed.
            if (!IsFocused)
            {
                if (e.PropertyName == "DisplayValue" || e.PropertyName == "Value")
                {
                    SyncTextFromMeasurement();
                    UpdateTextBoxFormatting(Measurement, this);

                    // Callo to patch bindings
                    if (Measurement != null)
                        this.SetValue(MeasurementProperty, Measurement);
                }
            }
        }

        /// <summary>
        /// IsVaries takes precedence over the measurement, and a missing measurement gives empty
        /// text.
        /// </summary>
        private void SyncTextFromMeasurement()
        {
            // Update textbox text
            string newText = IsVaries ? "<varies>" : Measurement?.DisplayValue ?? string.Empty;
            // The comparison avoids a redundant TextChanged and another round trip into
            // InternalText.
            if (Text != newText)
                Text = newText;
        }
        /// <summary>
        /// Moves focus off the box so that a LostFocus-triggered binding commits. If no visual
        /// ancestor is focusable, keyboard focus is cleared entirely.
        /// </summary>
        private void RemoveFocus()
        {
            // Climb the tree until we find something focusable WITHOUT entering WPF logic (e.g no InvalidOperationException)
            for (DependencyObject d = VisualTreeHelper.GetParent(this); d != null; d = VisualTreeHelper.GetParent(d))
            {
                // The nearest focusable visual ancestor, such as a focusable panel, takes focus;
                // climbing only the visual tree never refocuses this box.
                if (d is UIElement ui && ui.Focusable && ui != this)
                {
                    ui.Focus();   // Use  standard Focus()
                    return;
                }
            }

            // While not recommended. ClearFocus is the safest fallback.
            System.Windows.Input.Keyboard.ClearFocus();
        }
        #endregion
    }
}
