using System.Windows;
using System.Windows.Controls;

namespace ViewFrames_UI
{
    /// <summary>
    /// Asks for a transparency from 0 to 100: the slider and the text box show the same value,
    /// and OK returns true with the slider holding the choice.
    /// </summary>
    public partial class TransparencyDialog
    {
        public TransparencyDialog(int transparency)
        {
            InitializeComponent();
            transparencySlider.Value = transparency;
            transparencyValue.Text = transparency.ToString();
        }

        private void transparencySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (transparencyValue == null) return;

            string text = ((int)transparencySlider.Value).ToString();
            if (transparencyValue.Text != text) transparencyValue.Text = text;
        }

        /// <summary>
        /// A whole number moves the slider (which keeps it within 0 to 100); other text is left
        /// for the user to finish.
        /// </summary>
        private void transparencyValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (transparencySlider != null && int.TryParse(transparencyValue.Text, out int value))
                transparencySlider.Value = value;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
