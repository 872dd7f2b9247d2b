/*
 * Wraps Revit elements as traversable nodes that hold ids, a category name, connector data and a
 * form type, and treats nodes as equal when their id strings match. The constructor fills the ids
 * first, then the category, element type, connectors and form type.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;

using Creation;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;


namespace BradeLia.Revit.Traversal
{
	public static class Selections
	{
		internal class Traversable : ITraversable, ITraversable_Revit
		{
			public Element Element { get; }

			public string Id { get; set; }
			public string UniqueId { get; set; }
			public string AssemblyInstanceId { get; set; }

			public FormType FormType { get; }

			public List<ConnectorData> ConnectorDatas { get; set; }

			public string CategoryName { get; set; }


			public Traversable(Element element, ObjectPool<ITraversable> elementPool)
			{
				try
				{
					Element = element;
					Id = element.Id.ToString();
					UniqueId = element.UniqueId;
					AssemblyInstanceId = element.AssemblyInstanceId.ToString();
					// The name is empty when the element has no category or its category id is
					// invalid or -1; otherwise it is the name of the matching BuiltInCategory
					// value.
					CategoryName = element is null ||
								   element.Category is null ||
								   element.Category.Id == ElementId.InvalidElementId ||
								   element.Category.Id.GetValue_Integer() == -1 ?
										   string.Empty :
										   ((BuiltInCategory)element.Category.Id.GetValue_Integer()).ToString();

					RevitElementType elementType = ElementIdentification.GetRevitElementType(Element);
					// Element and Id are already set at this point, because this object is passed
					// to the connector lookup.
					ConnectorDatas = Connectors_Extension.GetConnectionData_Unsorted(this, elementPool);
					FormType = ElementIdentification.GetFormType(Element, elementType, false);
				}
				catch (Exception ex)
				{
					// Exceptions are only logged, so every field after the failing step keeps its
					// default value.
					Log.Instance.Error(ex);
				}
			}

			public Traversable() { }

			public override bool Equals(object obj)
			{
				// Two nodes with the same Id are equal even if their other fields differ, and
				// GetHashCode hashes only Id to match.
				return obj is ITraversable s && this.Id == s.Id;
			}

			public override int GetHashCode()
			{
				return -703426257 + EqualityComparer<string>.Default.GetHashCode(this.Id);
			}
		}

		public interface ITraversable_Revit : ITraversable
		{
			Element Element { get; }
		}
	}
}
