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
			// The XAML binds to this instance's own Glyph and ItemContent. These raise no change
			// notification, so set them before the bindings first read them.
			DataContext = this;
		}

		public string Glyph { get; set; }
		public string ItemContent { get; set; }
	}
}
