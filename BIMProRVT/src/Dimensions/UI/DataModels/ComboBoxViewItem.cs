using System.Windows.Media;

namespace ObroLix.BRADELIA.WPF
{
    /// <summary>
    /// One entry of a combo box: the text shown, the value selected, its tool tip, and whether and
    /// in which colour it shows.
    /// </summary>
    public class ComboBoxViewItem
    {
        public string DisplayValue { get; set; }
        public object SelectedValue { get; set; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true;
        public Brush Foreground { get; set; } = Brushes.Black;

        public override string ToString() => DisplayValue;
    }
}
