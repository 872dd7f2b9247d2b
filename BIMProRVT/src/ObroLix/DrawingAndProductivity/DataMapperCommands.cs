/*
 * Commands a data mapper can target, each with display text.
 */
using System;
using System.ComponentModel;

namespace ObroLix.DrawingAndProductivity
{
	public enum DataMapperCommands
	{
		[Description("None")]
		None,
		[Description("Auto Spool")]
		AutoSpool,
		[Description("Break Spools")]
		BreakSpools,
		[Description("Create Spools")]
		CreateSpools,
		/// <summary>
		/// HangerPlacement is pinned to 5, so no member has value 4; AutoSpool, BreakSpools and
		/// CreateSpools are 1 to 3.
		/// </summary>
		[Description("Hanger Placement")]
		HangerPlacement = 5,
		[Description("Manage Spools >> Rebuild")]
		ManageSpools_Rebuild,
		[Description("DIY Spool Sheets")]
		DIYSpoolSheets = 6,
		[Description("Single Hanger Placement")]
		SingleHangerPlacement
	}
}
