/*
 * Converts conduit bend data in both directions. Bend values are read from a Revit element's
 * shared parameters into ConduitBendData, and any IConduitBendData is mapped onto a
 * RevitConduitBend with non-null defaults. The collection overloads run the single-item
 * conversions and drop whatever comes back null. Inputs that are not bends, or are not backed by a
 * Revit element, are therefore left out of the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elements;
using ObroLix.HELPERS.Creation;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using PriraFen.Controllers_2_5;
using ZalraVel.Data;

namespace Revit_Core.Extensions;

internal static class ConduitBendDataExtensions
{
	/// <summary>
	/// A null entry in the input maps to null and is removed, so the output can be shorter than the
	/// input.
	/// </summary>
	public static List<RevitConduitBend> AsRevitConduitBends(this IEnumerable<IConduitBendData> conduitBendDatas, bool isPreSpoolingData)
	{
		return (from p in conduitBendDatas.Select((IConduitBendData p) => p.AsRevitConduitBend(isPreSpoolingData))
			where p != null
			select p).ToList();
	}

	public static RevitConduitBend? AsRevitConduitBend(this IConduitBendData conduitBendData, bool isPreSpoolingData)
	{
		if (conduitBendData == null)
		{
			return null;
		}
		// The source id goes into exactly one of PreSpoolingId or RevitItemId, chosen by
		// isPreSpoolingData, and the other stays null. Missing numeric values become zero, and a
		// null or empty bender type becomes an empty string. For example, a null BendAngle_1 gives
		// 0.0.
		return new RevitConduitBend
		{
			PreSpoolingId = (isPreSpoolingData ? conduitBendData.RevitItemId : null),
			RevitItemId = (isPreSpoolingData ? null : conduitBendData.RevitItemId),
			TypeId = (conduitBendData.TypeId ?? 0),
			BendAngle_1 = (conduitBendData.BendAngle_1 ?? 0.0),
			BendDeduct = (conduitBendData.BendDeduct ?? 0.0),
			BendDimA = (conduitBendData.BendDimA ?? 0.0),
			BendDimB = (conduitBendData.BendDimB ?? 0.0),
			BendDimC = (conduitBendData.BendDimC ?? 0.0),
			BendDimD = (conduitBendData.BendDimD ?? 0.0),
			BendDimE = (conduitBendData.BendDimE ?? 0.0),
			BendMark1 = (conduitBendData.BendMark1 ?? 0.0),
			BendMark2 = (conduitBendData.BendMark2 ?? 0.0),
			BendMark3 = (conduitBendData.BendMark3 ?? 0.0),
			BendMark4 = (conduitBendData.BendMark4 ?? 0.0),
			BendBenderType = (string.IsNullOrEmpty(conduitBendData.BendBenderType) ? string.Empty : conduitBendData.BendBenderType)
		};
	}

	public static List<IConduitBendData> AsConduitBendData(this IEnumerable<IConduitBendsComputable> conduitBendsComputables)
	{
		return (from p in conduitBendsComputables.Select((IConduitBendsComputable p) => p.AsConduitBendData())
			where p != null
			select p).ToList();
	}

	public static IConduitBendData? AsConduitBendData(this IConduitBendsComputable conduitBendsComputable)
	{
		// Items whose form type is not a bend return null, and the collection overload then
		// filters them out.
		if (!FormTypes.IsBend(conduitBendsComputable.FormType))
		{
			return null;
		}
		// Only items backed by a Revit element can be read, because the values come from that
		// element's parameters.
		if (!(conduitBendsComputable.ElementData.Item is Autodesk.Revit.DB.Element element))
		{
			return null;
		}
		return element.AsConduitBendData();
	}

	/// <summary>
	/// Each field is read from the parameter whose GUID is derived from the matching PropDefs
	/// definition. A missing parameter, a null value, or a value of another runtime type gives null
	/// for that field, because of the ?. chains and the as casts. For instance, a double where
	/// TypeId expects int gives null. Only BendBenderType converts any value, using ToString.
	/// </summary>
	public static IConduitBendData? AsConduitBendData(this Autodesk.Revit.DB.Element conduitBendsComputable)
	{
		return new ConduitBendData
		{
			RevitItemId = conduitBendsComputable.Id.GetValue_Integer(),
			TypeId = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_type_id.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as int?),
			BendAngle_1 = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_angle_1.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendDeduct = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_deduct.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendDimA = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_dim_a.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendDimB = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_dim_b.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendDimC = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_dim_c.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendDimD = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_dim_d.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendDimE = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_dim_e.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendMark1 = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_mark_1.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendMark2 = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_mark_2.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendMark3 = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_mark_3.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendMark4 = (conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_mark_4.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue() as double?),
			BendBenderType = conduitBendsComputable.get_Parameter(new Guid(PropDefs.BIMPro.m_bend_bender_type.GetCorrespondingEvolveParameterGUID()))?.GetParameterValue()?.ToString()
		};
	}
}
