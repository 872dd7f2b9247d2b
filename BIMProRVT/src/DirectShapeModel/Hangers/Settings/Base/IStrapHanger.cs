/*
 * A strap hanger exposes its total strap length as a plain double.
 */
namespace DirectShapeModel.Hangers.Settings.Base
{
	public interface IStrapHanger
	{
		double TotalStrapLength { get; }
	}
}
