/*
 * Sizes a hanger placed as a family instance by writing its dimension parameters and moving it
 * into place. The factory picks a fab-part or family sizable according to the placed hanger's
 * type. The family version reads its parameters through lazy lookups and builds one rod sizable
 * per nested anchor. SetAttachmentSize then either works out strut span and cut length for
 * multi-run content or writes the span as a diameter. ReCenterHanger moves the instance by its
 * offset from the starting position, allowing for strut height.
 */
using System.Linq;
using System.Numerics;
using ObroLix.HELPERS.Creation;
using HangerWorksPro.HangerSizing;
using HangerWorksPro.Settings;
using HangerWorksPro_Revit.AnchorPlacement;
using HangerWorksPro_Revit.HangerPlacement;
using HangerWorksPro_Revit.HangerRodSizing;
using BradeLia.Data;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.Families;
using BradeLia.Revit.VectorMath;

namespace HangerWorksPro_Revit.HangerSizing;

internal class HangerSizable_Family : HangerSizable_Revit
{
	private BradeLia.Revit.Families.RevitContent_Base BradeLiaContent { get; }

	private global::Autodesk.Revit.DB.FamilyInstance FamilyInstance { get; }

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _mb_Diameter { get; set; }

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _mb_StrutSpanBetweenRods { get; set; }

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _mb_StrutExtension { get; set; }

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _mb_CutLength { get; set; }

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _mb_FlipStrut { get; set; }

	private global::System.Lazy<global::Autodesk.Revit.DB.Parameter> _mb_StrutHeight { get; set; }

	private global::Autodesk.Revit.DB.Parameter MB_Diameter => _mb_Diameter.Value;

	private global::Autodesk.Revit.DB.Parameter MB_StrutSpanBetweenRods => _mb_StrutSpanBetweenRods.Value;

	private global::Autodesk.Revit.DB.Parameter MB_StrutExtension => _mb_StrutExtension.Value;

	private global::Autodesk.Revit.DB.Parameter MB_CutLength => _mb_CutLength.Value;

	private global::Autodesk.Revit.DB.Parameter MB_FlipStrut => _mb_FlipStrut.Value;

	private global::Autodesk.Revit.DB.Parameter MB_StrutHeight => _mb_StrutHeight.Value;

	private global::System.Lazy<bool> _canSupportMultiRun { get; set; }

	internal override bool CanSupportMultiRun => _canSupportMultiRun.Value;

	private AnchorSymbolDataPool AnchorPool { get; }

	public override global::System.Numerics.Vector3 StartingPosition { get; }

	internal override global::System.Collections.Generic.List<RodSizable_Base> RodSizables { get; }

	/// <summary>
	/// With a null instance only the plain fields are set, so the lazy parameters,
	/// CanSupportMultiRun and RodSizables stay null.
	/// </summary>
	public HangerSizable_Family(global::Autodesk.Revit.DB.FamilyInstance hanger, global::Autodesk.Revit.DB.XYZ startingPosition, global::BradeLia.Revit.Families.RevitContent_Base bradeliaContent, AnchorSymbolDataPool anchorPool)
		: base(hanger)
	{
		FamilyInstance = hanger;
		StartingPosition = startingPosition.AsVector3();
		BradeLiaContent = bradeliaContent;
		AnchorPool = anchorPool;
		if (FamilyInstance != null)
		{
			_mb_Diameter = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => FamilyInstance.get_Parameter(KeyDefs.BradeLia.Diameter.GUID));
			_mb_StrutSpanBetweenRods = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => FamilyInstance.get_Parameter(KeyDefs.HangerWorksPro.StrutSpanBetweenRods.GUID));
			_mb_StrutExtension = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => FamilyInstance.get_Parameter(KeyDefs.HangerWorksPro.StrutExtension.GUID));
			_mb_CutLength = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => FamilyInstance.get_Parameter(KeyDefs.HangerWorksPro.CutLength.GUID));
			_mb_FlipStrut = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => FamilyInstance.get_Parameter(KeyDefs.HangerWorksPro.FlipStrut.GUID));
			_mb_StrutHeight = new global::System.Lazy<global::Autodesk.Revit.DB.Parameter>(() => FamilyInstance.get_Parameter(KeyDefs.HangerWorksPro.StrutHeight.GUID));
			// Multi-run support depends on the content object's type, not on the instance.
			_canSupportMultiRun = new global::System.Lazy<bool>(() => bradeliaContent is ISupportsMultiRun);
			global::System.Collections.Generic.IEnumerable<global::Autodesk.Revit.DB.FamilyInstance> nestedFamilyAnchors = FamilyInstance.GetNestedFamilyAnchors(AnchorPool);
			// Builds one rod sizable per nested anchor family and drops anchors for which
			// RodSizable_Family.Create returns null.
			RodSizables = (from x in nestedFamilyAnchors.Select((global::Autodesk.Revit.DB.FamilyInstance x) => RodSizable_Family.Create(FamilyInstance, x))
				where x != null
				select x).ToList<RodSizable_Base>();
		}
	}

	/// <summary>
	/// Multi-run content gets the full strut layout. Other content only has the span written, in
	/// decimal feet, into its diameter parameter when that parameter exists.
	/// </summary>
	public override void SetAttachmentSize(global::BradeLia.Maths.Units.Length elementSpanLength, RackHangerCuts_Settings cutSettings, HangerSupport_Settings supportSettings, GlobalSettings globalSettings)
	{
		if (CanSupportMultiRun)
		{
			setStrutHangerDimensions(cutSettings, elementSpanLength, supportSettings, globalSettings);
			return;
		}
		global::Autodesk.Revit.DB.Parameter mB_Diameter = MB_Diameter;
		if (mB_Diameter != null)
		{
			mB_Diameter.SetParameterValue(elementSpanLength[global::BradeLia.Maths.Units.LengthUnits.DecimalFeet]);
		}
	}

	private void setStrutHangerDimensions(RackHangerCuts_Settings cutSettings, global::BradeLia.Maths.Units.Length spanLength, HangerSupport_Settings supportSettings, GlobalSettings globalSettings)
	{
		global::Autodesk.Revit.DB.Parameter mB_StrutExtension = MB_StrutExtension;
		if (mB_StrutExtension != null)
		{
			mB_StrutExtension.SetParameterValue(cutSettings.AttachmentExtensionLength[global::BradeLia.Maths.Units.LengthUnits.DecimalFeet]);
		}
		// Sum of all rod diameters, or zero with no rods. Aggregate without a seed throws on an
		// empty sequence, hence the count check.
		global::BradeLia.Maths.Units.Length totalRodDiameter = ((RodSizables.Count == 0) ? global::BradeLia.Maths.Units.Length.Zero : global::System.Linq.Enumerable.Aggregate(RodSizables.Select((RodSizable_Base x) => x.GetRodDiameter()), (global::BradeLia.Maths.Units.Length x, global::BradeLia.Maths.Units.Length y) => x + y));
		// Unrounded cut length: the span, plus a rod offset and an extension at each end, plus
		// half the summed rod diameters.
		global::BradeLia.Maths.Units.Length rawCutLength = spanLength + cutSettings.RodOffsetFromElementLength * 2.0 + cutSettings.AttachmentExtensionLength * 2.0 + totalRodDiameter / 2.0;
		// Amount added by rounding the raw cut length up to the rounding step; it is zero when
		// rounding is off or the step is not positive. Example: span 1.0 ft, rod offset 0.25,
		// extension 0.1 and rods summing 0.1 give a raw length of 1.0 + 0.5 + 0.2 + 0.05 = 1.75. A
		// 0.5 step rounds this to 2.0, so the excess is 0.25.
		global::BradeLia.Maths.Units.Length roundingExcess = new global::BradeLia.Maths.Units.Length(global::System.Math.Abs((((globalSettings.RoundAttachmentLength && globalSettings.AttachmentRoundingLength > global::BradeLia.Maths.Units.Length.Zero) ? rawCutLength.RoundTo_Ceiling<Length, LengthUnits>(globalSettings.AttachmentRoundingLength) : rawCutLength) - rawCutLength)[global::BradeLia.Maths.Units.LengthUnits.DecimalFeet]), LengthUnits.DecimalFeet);

		// The rounding excess goes into the span between rods, so the extensions keep their set
		// length. In the example this gives 1.0 + 0.5 + 0.05 + 0.25 = 1.8.
		global::BradeLia.Maths.Units.Length spanBetweenRods = spanLength + cutSettings.RodOffsetFromElementLength * 2.0 + totalRodDiameter / 2.0 + roundingExcess;
		global::Autodesk.Revit.DB.Parameter mB_StrutSpanBetweenRods = MB_StrutSpanBetweenRods;
		if (mB_StrutSpanBetweenRods != null)
		{
			mB_StrutSpanBetweenRods.SetParameterValue(spanBetweenRods[global::BradeLia.Maths.Units.LengthUnits.DecimalFeet]);
		}
		global::Autodesk.Revit.DB.Parameter mB_CutLength = MB_CutLength;
		// Cut length is the span plus both extensions: 1.8 + 0.2 = 2.0, matching the rounded
		// value.
		mB_CutLength?.SetParameterValue((spanBetweenRods + cutSettings.AttachmentExtensionLength * 2.0)[global::BradeLia.Maths.Units.LengthUnits.DecimalFeet]);
	}

	public override void ReCenterHanger(global::System.Numerics.Vector3 newOrigin)
	{
		// A missing or non-boolean flip value counts as false, so the target is lowered by the
		// strut height. A missing or non-double height counts as zero.
		if (!(MB_FlipStrut?.GetParameterValue() as bool?).GetValueOrDefault())
		{
			float strutHeight = (float)(MB_StrutHeight?.GetParameterValue() as double? ?? 0.0);
			newOrigin -= global::System.Numerics.Vector3.UnitZ * strutHeight;
		}
		// The instance moves by its offset from the starting position. For example, target (0, 0,
		// 10) with strut height 0.5 becomes (0, 0, 9.5), and from a start of (0, 0, 9) the move is
		// (0, 0, 0.5). Near-zero offsets skip the move.
		global::System.Numerics.Vector3 vector = newOrigin - StartingPosition;
		if (!vector.IsAlmostEqualTo_Point(global::System.Numerics.Vector3.Zero))
		{
			FamilyInstance.Location.Move(vector.AsXYZ());
		}
	}
}
/// <summary>
/// Common shape of a sizable hanger: the Revit element, its starting position, whether it spans
/// several runs, and its rods.
/// </summary>
internal abstract class HangerSizable_Revit : HangerWorksPro.HangerSizing.IHangerSizable
{
	public global::Autodesk.Revit.DB.Element Hanger { get; }

	public abstract global::System.Numerics.Vector3 StartingPosition { get; }

	internal abstract bool CanSupportMultiRun { get; }

	internal abstract global::System.Collections.Generic.List<RodSizable_Base> RodSizables { get; }

	public HangerSizable_Revit(global::Autodesk.Revit.DB.Element hanger)
		: base()
	{
		Hanger = hanger;
	}

	public abstract void ReCenterHanger(global::System.Numerics.Vector3 newOrigin);

	public abstract void SetAttachmentSize(global::BradeLia.Maths.Units.Length elementSpanLength, RackHangerCuts_Settings cutSettings, HangerSupport_Settings supportSettings, GlobalSettings globalSettings);
}
/// <summary>
/// Maps a placed hanger to the sizable for its kind, and hands the anchor pool only to family
/// hangers.
/// </summary>
internal class HangerSizableFactory
{
	protected AnchorSymbolDataPool AnchorPool { get; }

	internal HangerSizableFactory(AnchorSymbolDataPool anchorPool)
	{
		AnchorPool = anchorPool;
	}

	internal virtual HangerSizable_Revit GetHangerSizable(IPlacedHanger placedHanger)
	{
		if (placedHanger is PlacedHanger_FabPart placedHanger_FabPart)
		{
			return new HangerSizable_FabPart(placedHanger_FabPart.Hanger, placedHanger_FabPart.HangerPosition);
		}
		if (placedHanger is PlacedHanger_Family placedHanger_Family)
		{
			return new HangerSizable_Family(placedHanger_Family.FamilyInstance, placedHanger.HangerPosition, placedHanger_Family.BradeLiaContent, AnchorPool);
		}
		// Any other placed-hanger type yields null.
		return null;
	}
}
