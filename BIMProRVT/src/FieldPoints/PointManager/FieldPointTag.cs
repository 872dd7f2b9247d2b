/*
 * Holds a tag name that is set once through the constructor and can only be read afterwards.
 */
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;

namespace FieldPoints.PointManager
{
	public class FieldPointTag
	{
		public string TagName { get; private set; }

		public FieldPointTag(string name)
		{
			TagName = name;
		}
	}
}
