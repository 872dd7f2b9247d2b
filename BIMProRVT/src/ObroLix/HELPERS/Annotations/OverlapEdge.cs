/*
 * The edges an overlap can be on, plus Encompass, numbered 0 to 5.
 */
namespace ObroLix.HELPERS.Annotations
{
	public enum OverlapEdge
	{
		None = 0,
		Top = 1,
		Left = 2,
		Right = 3,
		Bottom = 4,
		Encompass = 5
	}
}
