/*
 * The scope of elements to act on: the selection, the view, the model, or the results of a
 * select-all-like search, with None at 0.
 */
namespace ObroLix.HELPERS
{
	public enum ElementSelectionOptions
	{
		[System.ComponentModel.Description("None")]
		None,
		[System.ComponentModel.Description("Elements in Selection")]
		ElementsInSelection,
		[System.ComponentModel.Description("Elements in View")]
		ElementsInView,
		[System.ComponentModel.Description("Elements in Model")]
		ElementsInModel,
		[System.ComponentModel.Description("Elements in Select All Like Search")]
		ElementsInSearch
	}
}
