/*
 * Treats two Revit elements as equal only when both are non-null, both have valid ids and those
 * ids have the same integer value. Two nulls also count as equal.
 */
using System.Collections.Generic;

using static Autodesk.Revit.DB.ElementId;
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;

namespace BradeLia.Revit.ElementDistillation
{
	class ElementIdComparer : IEqualityComparer<Element> 
	{ 
		private ElementIdComparer() { }
		
		public bool Equals(Element x, Element y)
		{
			if(x == null && y == null)
				return true;

			var x_id = x?.Id ?? InvalidElementId;
			var y_id = y?.Id ?? InvalidElementId;
			
			return x_id != InvalidElementId
				&& y_id != InvalidElementId
				&& x?.Id.GetValue_Integer() == y?.Id.GetValue_Integer();
		}

		public int GetHashCode(Element obj)
		{
			var isNull = obj == null;
			var isInvalidId = obj?.Id == InvalidElementId;
			var id = obj?.Id.GetValue_Integer() ?? -1;
			
			// The hash combines a null flag, an invalid-id flag and the id, using -1 for null.
			// Elements with matching ids therefore hash alike.
			return new { isNull, isInvalidId, id }.GetHashCode();
		}

		public static IEqualityComparer<Element> Instance = new ElementIdComparer();
	}
}
