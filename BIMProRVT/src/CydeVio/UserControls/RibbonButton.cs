/*
 * Builds the button's Content from its two text properties; both dependency properties share one
 * change callback, which rebuilds Content whenever either is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace CydeVio.UserControls
{
    /// <summary>
    /// A ribbon-style button: its caption is TextTop, with TextBottom on a second line when set.
    /// Click handlers receive the RibbonButton itself as sender.
    /// </summary>
    public class RibbonButton : Button
    {
        public static readonly DependencyProperty TextTopProperty = DependencyProperty.Register(
            nameof(TextTop), typeof(string), typeof(RibbonButton), new PropertyMetadata(null, onTextChanged));

        public static readonly DependencyProperty TextBottomProperty = DependencyProperty.Register(
            nameof(TextBottom), typeof(string), typeof(RibbonButton), new PropertyMetadata(null, onTextChanged));

        public string TextTop
        {
            get { return (string)GetValue(TextTopProperty); }
            set { SetValue(TextTopProperty, value); }
        }

        public string TextBottom
        {
            get { return (string)GetValue(TextBottomProperty); }
            set { SetValue(TextBottomProperty, value); }
        }

        /// <summary>
        /// Reads both properties afresh instead of e.NewValue, so the order TextTop and TextBottom
        /// are set in does not matter; "Run" and "Clash" give a two-line caption, and an empty or
        /// null TextBottom leaves TextTop alone. Content assigned directly is replaced on the next
        /// text change.
        /// </summary>
        private static void onTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RibbonButton)d;
            button.Content = string.IsNullOrEmpty(button.TextBottom)
                ? button.TextTop
                : $"{button.TextTop}\n{button.TextBottom}";
        }

        public override string ToString()
        {
            // Trim drops the trailing space left when TextBottom is null.
            return $"RibbonButton: {TextTop} {TextBottom}".Trim();
        }
    }
}
