/*
 * Point report length units. Each carries a display description and an Abbreviation attribute for
 * the unit suffix, such as ft or m.
 */
using BradeLia.Common.Attributes;
using System;
using System.ComponentModel;

namespace ObroLix.FieldPoints
{
	public enum PointReportUnits
	{
		[Abbreviation("None")]
		[Description("None")]
		None,
		[Abbreviation("ft")]
		[Description("Decimal Feet")]
		DecimalFeet,
		[Abbreviation("in")]
		[Description("Decimal Inches")]
		DecimalInches,
		[Abbreviation("m")]
		[Description("Decimal Meters")]
		DecimalMeters,
		[Abbreviation("ussf")]
		[Description("Survey Feet")]
		SurveyFeet
	}
}
