/*
 * An anchor whose drop length, a unit-aware Length value, can be read and set.
 */
using BradeLia.Maths.Units;

namespace DirectShapeModel.Anchors
{
	public interface IWireLengthDependentAnchor
	{
		Length DropLength { get; set; }
	}
}
