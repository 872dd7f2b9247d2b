using System.Windows;

namespace ObroLix.BRADELIA.WPF.Themes
{
    /// <summary>
    /// A style that hides the dashed focus rectangle of the control it is applied to.
    /// </summary>
    public class SuppressFocus : Style
    {
        public SuppressFocus()
        {
            Setters.Add(new Setter(FrameworkElement.FocusVisualStyleProperty, null));
        }
    }
}
