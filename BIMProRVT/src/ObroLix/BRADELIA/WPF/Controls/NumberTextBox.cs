/*
 * A numeric input control around an inner text box that keeps the entry between 0 and MaxValue, in
 * whole numbers unless AllowDecimals is set. Invalid input is stopped at several points: space and
 * minus keys are swallowed, invalid pastes are cancelled, and any text change that fails
 * validation is reverted to oldText, the last accepted text. The plus, minus and max buttons write
 * to the inner box, so their results pass through the same check. Text is a dependency property
 * whose setter also announces IntValue and DoubleValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for NumberTextBox.xaml
    /// </summary>
    public partial class NumberTextBox : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int IntValue
        {
            // Returns 0 for empty or non-integer text, so "2.5" gives 0 even when decimals are
            // allowed.
            get { return string.IsNullOrEmpty(Text) || (!int.TryParse(Text, out int val)) ? 0 : val; }
        }

        public double DoubleValue
        {
            get { return string.IsNullOrEmpty(Text) || (!double.TryParse(Text, out double val)) ? 0 : val; }
        }

        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(NumberTextBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// When WPF sets this through a binding or markup it calls SetValue directly, so the three
        /// notifications fire only when code assigns the property.
        /// </summary>
        public string Text
        {
            get { return ((string)GetValue(TextProperty)); }
            set
            {
                SetValue(TextProperty, value);
                OnPropertyChanged();
                OnPropertyChanged("IntValue");
                OnPropertyChanged("DoubleValue");
            }
        }

        public static readonly DependencyProperty AllowDoubleProperty =
        DependencyProperty.Register("AllowDecimals", typeof(bool), typeof(NumberTextBox), new PropertyMetadata(false));

        public bool AllowDecimals
        {
            get { return ((bool)GetValue(AllowDoubleProperty)); }
            set { SetValue(AllowDoubleProperty, value); }
        }

        public static readonly DependencyProperty AddNumberSpinnerProperty =
        DependencyProperty.Register("HideNumberSpinner", typeof(bool), typeof(NumberTextBox), new PropertyMetadata(false));

        public bool HideNumberSpinner
        {
            get { return ((bool)GetValue(AddNumberSpinnerProperty)); }
            set { SetValue(AddNumberSpinnerProperty, value); }
        }

        public static readonly DependencyProperty HideMaxButtonProperty =
        DependencyProperty.Register("HideMaxButton", typeof(bool), typeof(NumberTextBox), new PropertyMetadata(false));

        public bool HideMaxButton
        {
            get { return ((bool)GetValue(HideMaxButtonProperty)); }
            set { SetValue(HideMaxButtonProperty, value); }
        }

        /// <summary>
        /// This is the upper bound for validation and for the plus and max buttons; it defaults to
        /// int.MaxValue.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
        DependencyProperty.Register("MaxValue", typeof(int), typeof(NumberTextBox), new PropertyMetadata(int.MaxValue));

        public int MaxValue
        {
            get { return ((int)GetValue(MaxValueProperty)); }
            set { SetValue(MaxValueProperty, value); }
        }

        public NumberTextBox()
        {
            InitializeComponent();

            textBox.GotFocus += TextBox_GotFocus;
            textBox.GotKeyboardFocus += TextBox_GotKeyboardFocus;
            textBox.TextChanged += TextBox_TextChanged;
            textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            DataObject.AddPastingHandler(textBox, TextBox_OnPaste);
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Queued on the dispatcher rather than run inline, so the selection happens after the
            // current focus event has been handled.
            textBox.Dispatcher.BeginInvoke(new Action(() => textBox.SelectAll()));
        }

        private string oldText { get; set; }
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // A snapshot is taken on focus so the first invalid change has a value to fall back
            // to.
            oldText = textBox.Text;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Example with MaxValue 100: "10" followed by a typed "5" gives "105", which fails, so
            // "10" is restored and the caret is moved to its end. Restoring raises TextChanged
            // again, which passes and leaves oldText unchanged.
            if (!passesValidation(textBox.Text))
            {
                textBox.Text = oldText;
                textBox.Select(textBox.Text.Length, 0);
            }
            oldText = textBox.Text;
        }
        
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Checks the current text with the input appended; for example, "9" plus "." fails
            // when decimals are off, because "9." is not an int.
            e.Handled = !passesValidation(textBox.Text + e.Text);
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.OemMinus)
            {
                e.Handled = true;
            }
        }

        private void TextBox_OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Only Unicode text is checked, and it is validated on its own rather than merged with
            // the existing text.
            if (e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
                if (!passesValidation(text))
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Empty text passes, since getCurrentValue treats it as 0.
        /// </summary>
        private bool passesValidation(string s)
        {
            if (s.Contains("-"))
            {
                return false;
            }

            double? val = getCurrentValue(s);
            if (val == null || val < 0 || val > MaxValue)
            {
                return false;
            }

            return true;
        }

        private void btn_Add1_Click(object sender, RoutedEventArgs e)
        {
            double? val = getCurrentValue(Text);
            if (val == null)
                return;

            // Rounding up before adding keeps the result within MaxValue: with MaxValue 10, 8.5
            // becomes 9.5, but 9.2 stays because 10 + 1 exceeds 10.
            if (Math.Ceiling(val.Value) + 1 <= MaxValue)
            {
                textBox.Text = (val + 1).ToString();
            }
        }

        private void btn_Minus1_Click(object sender, RoutedEventArgs e)
        {
            double? val = getCurrentValue(Text);
            if (val == null)
                return;

            // Truncating first means 1.5 steps down to 0.5, while 0.5 stays because 0 - 1 is below
            // 0.
            if (Math.Truncate(val.Value) - 1 >= 0)
            {
                textBox.Text = (val - 1).ToString();
            }
        }

        /// <summary>
        /// Empty text gives 0; text that fails to parse, or a value outside 0 to MaxValue, gives
        /// null.
        /// </summary>
        private double? getCurrentValue(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }

            double textEntry = 0;
            int intEntry = 0;
            if(AllowDecimals ? !double.TryParse(s, out textEntry) : !int.TryParse(s, out intEntry)) 
                return null;

            var returnValue = (double?) (AllowDecimals ? textEntry : intEntry);
            return (returnValue < 0 || returnValue > MaxValue) ? (double?) null : returnValue;
        }

        private void btn_Max_Click(object sender, RoutedEventArgs e)
        {
            textBox.Text = MaxValue.ToString();
        }
    }
}
