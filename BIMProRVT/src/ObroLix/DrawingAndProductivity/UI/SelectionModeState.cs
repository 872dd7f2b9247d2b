/*
 * States of a selection mode: finish, isolate enabled or disabled, cancel, or None.
 */
namespace ObroLix.DrawingAndProductivity.UI
{
	public enum SelectionModeState
	{
		None,
		Finish,
		IsolateEnabled,
		IsolateDisabled,
		Cancel
	}
}
