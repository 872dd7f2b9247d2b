/*
 * View model contract for the hanger naming popup: its open state, apply and close handlers, and
 * one reset per hanger kind.
 */
namespace DirectShapeManagement.ViewModels
{
	public interface IHangerNamingViewModel
	{
		bool PopupOpened { get; set; }

		void OnApply();
		void OnClosed();
		
		void ResetTrapezeSettings();
		void ResetSingleRodSettings();
		void ResetToughwireSettings();
		void ResetToughwireTrapezeSettings();
		void ResetStrapSettings();
	}
}
