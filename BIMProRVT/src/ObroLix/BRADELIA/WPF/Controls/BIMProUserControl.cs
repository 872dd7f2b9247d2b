using System.Windows.Controls;
using BradeLia.UI.Extensions;

namespace ObroLix.BRADELIA.WPF.Controls
{
	public class BIMProUserControl : UserControl
	{
		/// <summary>
		/// The scroll viewer will not receive preview mouse wheel events from a child control,
		/// so we have to pass inside scrollable controls mouse wheel scrolling events to the parent scrollviewer
		/// </summary>
		protected void HandlePreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			if (!e.Handled)
			{
				// Marks the event handled so the inner control does not scroll as well, then
				// re-raises it as MouseWheel on the nearest ScrollViewer ancestor. If there is
				// none, the wheel turn is dropped.
				e.Handled = true;
				var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
				{
					RoutedEvent = MouseWheelEvent,
					Source = sender
				};
				((Control)sender).FindParent<ScrollViewer>()?.RaiseEvent(eventArg);
			}
		}
	}
}
