/*
 * An element with a form type, a settable list of connector data, and a computed center
 * coordinate.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using System.Collections.Generic;

namespace Elements
{
	public interface IHasCoordinates
	{
		FormType FormType { get; }
		List<ConnectorData> ConnectorDatas { get; set; }

		CoordinateModel GetCenter();
	}
}
