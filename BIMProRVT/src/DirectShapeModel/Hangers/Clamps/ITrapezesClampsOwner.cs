/*
 * A clamp owner that also carries a settable list of trapeze models.
 */
using System.Collections.Generic;
using DirectShapeControl.Model;

namespace DirectShapeModel.Hangers.Clamps
{
	public interface ITrapezesClampsOwner : IClampsOwner
	{
		List<TrapezeModel> Trapezes { get; set; }
	}
}
