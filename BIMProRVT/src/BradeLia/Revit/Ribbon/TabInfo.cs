using System;
using System.Collections.Generic;

namespace BradeLia.Revit.Ribbon
{
	/// <summary>
	///   Class to store related ribbon tab details
	/// </summary>
	public class TabInfo
	{
		/// <summary>
		///   Constructor using name,command type, and group
		/// </summary>
		/// <param name="tabName">
		///   <see cref="TabName" />
		/// </param>
		/// <param name="commandType">
		///   <see cref="CommandType" />
		/// </param>
		/// <param name="ribbonGroup">
		///   <see cref="RibbonGroup" />
		/// </param>
		public TabInfo(string tabName, Type commandType, List<string> ribbonGroup)
		{
			TabName = tabName;
			CommandType = commandType;
			RibbonGroup = ribbonGroup;
		}


		/// <summary>
		///   Name of tab in Revit Ribbon
		/// </summary>
		public string TabName { get; set; }

		/// <summary>
		///   Type referring to command that handles related ribbon panel
		/// </summary>
		public Type CommandType { get; set; }

		/// <summary>
		///   Group name in Revit Ribbon
		/// </summary>
		public List<string> RibbonGroup { get; set; }
	}
}
