/*
 * Ways to pick elements for annotation, by group or by name, using fully qualified Description
 * attributes.
 */
namespace ObroLix.HELPERS.Annotations
{
	public enum ElementSelectionType
	{
		[System.ComponentModel.Description("None")]
		None,
		[System.ComponentModel.Description("By Group")]
		ByGroup,
		[System.ComponentModel.Description("By Name")]
		ByName,
	}
}
