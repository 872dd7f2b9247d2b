using DirectShapeManagement.Models;
using DirectShapeManagement.Serializers.Settings;

using BradeLia.Maths.Units;

using System;
using System.Collections.Generic;
using System.Linq;

using HangerWorksPro_Revit.Settings;

namespace DirectShapeManagement.Utils
{
	public static class CSVExportUtils
	{
		/// <summary>
		/// Fills estimatedHeadersNum slots from the list; positions past its end pass default(T) to
		/// func.
		/// </summary>
		public static string FormValues<T>(int estimatedHeadersNum, BillOfMaterialItem<T> elements,
			Func<T, string> func) where T : HangerManagerCountable =>
			FormValues(estimatedHeadersNum, elements.Items, func);

		/// <summary>
		/// With zero slots the result is an empty string. Every slot adds its fields, empty or not,
		/// so the row keeps as many columns as the header.
		/// </summary>
		public static string FormValues<T>(int estimatedHeadersNum, IEnumerable<T> elements,
			Func<T, string> func)
		{
			string values = "";
			for (int i = 0; i < estimatedHeadersNum; i++)
			{
				T fittingsToAdd = elements.ElementAtOrDefault(i);
				string valuesToAdd = func.Invoke(fittingsToAdd);
				values = i == 0 ? valuesToAdd : string.Join(",", values, valuesToAdd);
			}

			return values;
		}
	}
}
