/*
 * Maps a rod top hardware kind to its full display name.
 */
using DirectShapeModel.Enums;

namespace DirectShapeModel
{
	public interface IModelManager
	{
		string GetFullName(RodTopHardware rodTopHardware);
	}
}
