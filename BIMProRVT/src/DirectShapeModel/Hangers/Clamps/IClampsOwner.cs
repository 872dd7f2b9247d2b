/*
 * Something that holds pipe clamps: a name, the clamp type and a mutable list of clamp models.
 */
using System.Collections.Generic;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Clamps;

namespace DirectShapeModel.Hangers.Clamps
{
	public interface IClampsOwner
	{
		string Name { get; }
		PipeClampTypes ClampType { get; }
		List<ClampModel> Clamps { get; }
	}
}
