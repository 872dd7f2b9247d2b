/*
 * A coordinate whose X, Y and Z are nullable, so each may be left unset.
 */
namespace Elements
{
	public interface IGenericCoordinate
	{
		double? X { get; set; }
		double? Y { get; set; }
		double? Z { get; set; }
	}
}
