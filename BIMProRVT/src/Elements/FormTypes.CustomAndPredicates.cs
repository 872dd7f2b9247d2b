/*
 * Classifies a fabrication element into a FormType from its family name, type name, Revit category
 * name and connector count. It also provides one-line extension predicates that test a FormType
 * against static collections of the FormTypes class. Classification is a cascade in which each
 * rule applies only while the result is still None, so an earlier rule wins and anything unmatched
 * falls through to Accessory. The access-panel check is the one rule that overwrites an earlier
 * name match. The predicates keep no state of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using BradeLia.Common;
using BradeLia.Common.Enumerations;

namespace Elements
{
	public static partial class FormTypes
	{
		/// <summary>
		/// familyName and typeName must be non-null, because both are lowercased; categoryName is
		/// compared exactly and case-sensitively against OST_ names. The cascade ends in a
		/// fallback, so the result is never None.
		/// </summary>
		static FormType GetFormTypeCustom(string familyName, string typeName, string categoryName, int connectorCount)
		{
			// The definition list is rebuilt on every call, and its order matters: FirstOrDefault
			// returns the first definition whose IsEquivalentTo accepts the combined "family:
			// type" string.
			List<FormTypeDefinition> formTypeDefinitions = new List<FormTypeDefinition>();
			formTypeDefinitions.Add(new FormTypeDefinition() { FormType = FormType.StrutClamp, Names = new List<string>() { "strut clamp", "clip", } });
			formTypeDefinitions.Add(new FormTypeDefinition() { FormType = FormType.SupplementalSteel, Names = new List<string>() { "angle iron", "channel", "plate steel", " strut", "threaded rod", "tube steel", "unistrut", } });
			formTypeDefinitions.Add(new FormTypeDefinition() { FormType = FormType.HoldRite, Names = new List<string>() { "hold rite", } });
			formTypeDefinitions.Add(new FormTypeDefinition() { FormType = FormType.Sleeve, Names = new List<string>() { "core", } });

			FormType formType = BradeLia.Common.Enumerations.FormType.None;
			FormTypeDefinition found = formTypeDefinitions.FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, 0, RevitPartType.Undefined));
			if (found != null) { formType = found.FormType; }
			// Matches the whole family name case-insensitively and replaces any result from the
			// definitions above. For example, "Access Panel" gives AccessPanel even if a
			// definition had matched.
			if (familyName.ToLower().Equals("access panel")) { formType = FormType.AccessPanel; }
			if (formType == FormType.None)
			{
				if (categoryName == "OST_FabricationHangers")
				{
					// Two connectors give Hanger and three or more give HangerBearer. Zero or one
					// leaves None, so the later rules still run.
					if (connectorCount == 2) { formType = FormType.Hanger; }
					else if (connectorCount > 2) { formType = FormType.HangerBearer; }
				}
			}

			if (formType == FormType.None)
			{
				// These family names are matched exactly and case-sensitively, so a differently
				// cased name is not ignored.
				HashSet<string> toBeIgnored = new HashSet<string> { "FabPro_ReferencePoint", "FabPro_SpoolId", "FabPro_DistanceToGrid", "FabPro_RollingOffsetBox", "FabPro_FieldPoint", "FabPro_Attachment", };
				if (toBeIgnored.Contains(familyName)) { formType = FormType.Ignore; }
			}

			if (formType == FormType.None)
			{
				HashSet<string> zeroConnectorCategories = new HashSet<string> { "OST_CableTray", "OST_Conduit", "OST_DuctCurves", "OST_PipeCurves", };
				// Run categories become Straight whatever their connector count.
				if (zeroConnectorCategories.Contains(categoryName)) { formType = FormType.Straight; }
			}

			if (formType == FormType.None)
			{
				HashSet<string> equipmentCategories = new HashSet<string> { "OST_DuctTerminal", "OST_ElectricalEquipment", "OST_MechanicalEquipment", "OST_SpecialityEquipment", "OST_PlumbingFixtures", "OST_CommunicationDevices", "OST_DataDevices", "OST_ElectricalEquipment", "OST_FireAlarmDevices", "OST_LightingDevices", "OST_LightingFixtures", "OST_NurseCallDevices", "OST_SecurityDevices", "OST_Sprinklers", "OST_TelephoneDevices", };
				if (equipmentCategories.Contains(categoryName)) { formType = FormType.Equipment; }
			}

			if (formType == FormType.None)
			{
				Dictionary<string, FormType> buildingCategories = new Dictionary<string, FormType>() { { "OST_Casework", FormType.Casework }, { "OST_Ceilings", FormType.Ceiling }, { "OST_Columns", FormType.Column }, { "OST_CurtainWallMullions", FormType.CurtainWallMullion }, { "OST_CurtainWallPanels", FormType.CurtainWallPanel }, { "OST_Doors", FormType.Door }, { "OST_Floors", FormType.Floor }, { "OST_AreaRein", FormType.StructuralAreaReinforcement }, { "OST_StructuralColumns", FormType.StructuralColumn }, { "OST_StructConnections", FormType.StructuralConnection }, { "OST_FabricReinforcement", FormType.StructuralFabricReinforcement }, { "OST_StructuralFoundation", FormType.StructuralFoundation }, { "OST_StructuralFraming", FormType.StructuralFraming }, { "OST_PathRein", FormType.StructuralPathReinforcement }, { "OST_Rebar", FormType.StructuralRebar }, { "OST_Coupler", FormType.StructuralRebarCoupler }, { "OST_StructuralStiffener", FormType.StructuralStiffener }, { "OST_Walls", FormType.Wall }, { "OST_Windows", FormType.Window }, };
				// ContainsKey guards the indexer, which would throw KeyNotFoundException for an
				// unmapped category.
				if (buildingCategories.ContainsKey(categoryName)) { formType = buildingCategories[categoryName]; }
			}

			// The lowercased "family.type" string must contain "flange" and must not contain
			// "flanged" anywhere. For example, "weld neck flange.150" gives Flange, while "flanged
			// elbow.std" and "flange.flanged" both fail the negative lookahead.
			if (formType == FormType.None && new Regex(@"^(?=.*flange)(?!.*flanged).*").IsMatch(familyName.ToLower() + "." + typeName.ToLower())) { formType = FormType.Flange; }

			if (formType == FormType.None)
			{
				// Union detection applies only to duct accessories and duct fittings. Pipe
				// categories with "union" in the name fall through to Accessory.
				if (categoryName == "OST_DuctAccessory" || categoryName == "OST_DuctFitting")
				{
					List<Tuple<string, FormType>> namesToFormTypes = new List<Tuple<string, FormType>>() { new Tuple<string, FormType>("union", FormType.Union), };
					// This is a plain substring test on the lowercased "family: type" string. For
					// example, "Union Fitting: 4in" becomes "union fitting: 4in" and matches.
					Tuple<string, FormType> nameMatch = namesToFormTypes.FirstOrDefault(p => ($"{familyName}: {typeName}").ToLower().Contains(p.Item1));
					if (nameMatch != null) { formType = nameMatch.Item2; }
				}
			}

			// This fallback guarantees callers never receive None from this classifier.
			if (formType == FormType.None) { formType = FormType.Accessory; }
			return formType;
		}
		/// <summary>
		/// Each predicate below is a membership test against a static collection of FormTypes, so
		/// changing a collection changes every caller of its predicate.
		/// </summary>
		public static bool IsAccessory(this FormType formType) => FormTypes.AccessoryFormTypes.Contains(formType);
		public static bool IsAngledTap(this FormType formType) => FormTypes.AngledTapFormTypes.Contains(formType);
		public static bool IsBend(this FormType formType) => FormTypes.BendFormTypes.Contains(formType);
		public static bool IsCap(this FormType formType) => FormTypes.CapFormTypes.Contains(formType);
		public static bool IsCoupling(this FormType formType) => FormTypes.CouplingFormTypes.Contains(formType);
		public static bool IsCross(this FormType formType) => FormTypes.CrossFormTypes.Contains(formType);
		public static bool IsElbow(this FormType formType) => FormTypes.ElbowFormTypes.Contains(formType);
		/// <summary>
		/// PTrap is checked by direct equality rather than through a collection.
		/// </summary>
		public static bool IsPTrap(this FormType formType) => formType == FormType.PTrap;
		public static bool IsEquipment(this FormType formType) => FormTypes.EquipmentFormTypes.Contains(formType);
		public static bool IsFlange(this FormType formType) => FormTypes.FlangeFormTypes.Contains(formType);
		public static bool IsHanger(this FormType formType) => FormTypes.HangerFormTypes.Contains(formType);
		public static bool IsJoint(this FormType formType) => FormTypes.JointFormTypes.Contains(formType);
		public static bool IsWeld(this FormType formType) => FormTypes.WeldFormTypes.Contains(formType);
		public static bool IsMultiDirection(this FormType formType) => FormTypes.MultiDirectionFormTypes.Contains(formType);
		public static bool IsIgnorable(this FormType formType) => FormTypes.IgnorableFormTypes.Contains(formType);
		public static bool IsOffset(this FormType formType) => FormTypes.OffsetFormTypes.Contains(formType);
		public static bool IsOLet(this FormType formType) => FormTypes.OLetFormTypes.Contains(formType);
		public static bool IsTap(this FormType formType) => FormTypes.TapFormTypes.Contains(formType);
		/// <summary>
		/// Marked Obsolete so remaining uses are flagged; IsOLet and IsTap test their groups
		/// separately.
		/// </summary>
		[Obsolete]
		public static bool IsOLetOrTap(this FormType formType) => OLetOrTapFormTypes.Contains(formType);
		public static bool IsPoint(this FormType formType) => FormTypes.PointFormTypes.Contains(formType);
		public static bool IsReducerConcentric(this FormType formType) => FormTypes.ReducerConcentricFormTypes.Contains(formType);
		/// <summary>
		/// Internal, so unlike its concentric counterpart it can only be called within this
		/// assembly.
		/// </summary>
		internal static bool IsReducerEccentric(this FormType formType) => FormTypes.ReducerEccentricFormTypes.Contains(formType);
		public static bool IsStraight(this FormType formType) => FormTypes.StraightFormTypes.Contains(formType);
		public static bool IsSupport(this FormType formType) => FormTypes.SupportFormTypes.Contains(formType);
		public static bool IsTeeOrWye(this FormType formType) => FormTypes.TeeOrWyeFormTypes.Contains(formType);
		/// <summary>
		/// Despite its name, this returns only a collection-membership result for the given
		/// FormType.
		/// </summary>
		public static bool IsZeroConnectorDefinitions(this FormType formType) => FormTypes.ZeroConnectorDefinitionsFromTypes.Contains(formType);
		public static bool IsElbowSpacing(this FormType formType) => FormTypes.ElbowSpacingFormTypes.Contains(formType);
		public static bool IsCapSpacing(this FormType formType) => FormTypes.CapSpacingFormTypes.Contains(formType);
		public static bool IsTeeWyeCrossSpacing(this FormType formType) => FormTypes.TeeWyeCrossFormTypes.Contains(formType);
		/// <summary>
		/// Reads TapsFormTypes, which is a different collection from the TapFormTypes used by
		/// IsTap.
		/// </summary>
		public static bool IsTapSpacing(this FormType formType) => FormTypes.TapsFormTypes.Contains(formType);
		public static bool IsTransitionReducerSpacing(this FormType formType) => FormTypes.TransitionReducerFormTypes.Contains(formType);
		public static bool IsUnionWeldCouplingSpacing(this FormType formType) => FormTypes.UnionWeldCouplingFormTypes.Contains(formType);
		/// <summary>
		/// Reads EquipmentsFormTypes rather than the EquipmentFormTypes used by IsEquipment.
		/// </summary>
		public static bool IsEquipmentSpacing(this FormType formType) => FormTypes.EquipmentsFormTypes.Contains(formType);
		public static bool IsBendSpacing(this FormType formType) => FormTypes.BendSpacingFormTypes.Contains(formType);
		/// <summary>
		/// The logic is inverted: this returns true for every FormType outside
		/// NotStraightFittingsFormTypes.
		/// </summary>
		public static bool IsStraightFittingsSpacing(this FormType formType) => !FormTypes.NotStraightFittingsFormTypes.Contains(formType);
	}
}
