using System.Windows;
using System.Windows.Controls;

namespace ObroLix.BRADELIA.WPF.Controls
{
	/// <summary>
	/// Interaction logic for CheckboxItem.xaml
	/// </summary>
	public partial class CheckboxItem : UserControl
	{
		public CheckboxItem()
		{
			InitializeComponent();
			// The XAML binds to this instance's own Glyph and ItemContent. Both are dependency
			// properties, so a value set after construction reaches the bindings.
			DataContext = this;
		}

		public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(nameof(Glyph), typeof(string), typeof(CheckboxItem));
		public static readonly DependencyProperty ItemContentProperty = DependencyProperty.Register(nameof(ItemContent), typeof(string), typeof(CheckboxItem));

		public string Glyph { get => (string)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
		public string ItemContent { get => (string)GetValue(ItemContentProperty); set => SetValue(ItemContentProperty, value); }
	}
}
