using System.Windows;
using System.Windows.Controls;

namespace BradeLia.UI.Controls
{
    /// <summary>
    /// The page of a window: the header on top, the footer at the bottom and the content between
    /// them, filling what is left.
    /// </summary>
    public class Screen : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(Screen), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register(nameof(Footer), typeof(object), typeof(Screen), new PropertyMetadata(null));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public object Footer
        {
            get => GetValue(FooterProperty);
            set => SetValue(FooterProperty, value);
        }

        public Screen()
        {
            // The last child of the dock panel fills the room the header and footer leave.
            var panel = new FrameworkElementFactory(typeof(DockPanel));

            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            panel.AppendChild(header);

            var footer = new FrameworkElementFactory(typeof(ContentPresenter));
            footer.SetValue(DockPanel.DockProperty, Dock.Bottom);
            footer.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(FooterProperty));
            panel.AppendChild(footer);

            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            Template = new ControlTemplate(typeof(Screen)) { VisualTree = panel };
        }
    }
}
