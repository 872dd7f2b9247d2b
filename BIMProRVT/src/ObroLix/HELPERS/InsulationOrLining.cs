/*
 * Insulation or lining kinds for ducts and pipes, with None at 0.
 */
namespace ObroLix.HELPERS
{
	internal enum InsulationOrLining
	{
		None = 0,
		DuctInsulation = 1,
		DuctLining = 2,
		PipeInsulation = 3,
	}
}
