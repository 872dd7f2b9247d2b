/*
 * Maps a Revit element's descriptive data (category, family, type, part type, connector count and
 * item custom id) to a FormType. GetFormType runs a fixed sequence of checks and stops at the
 * first one that gives something other than None. The sequence is: ignored helper families,
 * straight-run categories, then fabrication-part or family-based lookups, and finally
 * GetFormTypeCustom for non-fabrication elements. The family lookups share static tables that are
 * built on first use and then reused by every later call. Within each table, the first matching
 * definition decides the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;

namespace Elements
{
	public static partial class FormTypes
	{
		/// <summary>
		/// Keyed by item custom id; null until GetFabPartFormType first runs, which creates it
		/// empty.
		/// </summary>
		private static Dictionary<int, List<FormTypeDefinition>> _itemCustomIdFormTypeDefinitions;
		/// <summary>
		/// Keyed by parsed part type, with one single-definition list per key; built from the
		/// grouping inside GetFormTypeElectricalFamily on its first call.
		/// </summary>
		private static Dictionary<RevitPartType, List<FormTypeDefinition>> _electricalRevitPartTypeFormTypeDefinitions;
		/// <summary>
		/// An ordered list, so a name matching more than one definition takes the FormType of the
		/// earliest one; built on the first call to GetFormTypeBrateRioHanger.
		/// </summary>
		private static List<FormTypeDefinition> _braterioHangerRevitPartTypeFormTypeDefinitions;
		private static Dictionary<RevitPartType, List<FormTypeDefinition>> _evolveRevitPartTypeFormTypeDefinitions;
		private static Dictionary<RevitPartType, List<FormTypeDefinition>> _sysqueRevitPartTypeFormTypeDefinitions;
		private static Dictionary<RevitPartType, List<FormTypeDefinition>> _quaretixRevitPartTypeFormTypeDefinitions;
		/// <summary>
		/// Each stage runs only while result is still None, so earlier stages take precedence and
		/// the order of the blocks below is the priority order. For example, a family named
		/// "FabPro_Box" in category "OST_PipeCurves" becomes Ignore, not Straight.
		/// </summary>
		public static FormType GetFormType(
			string categoryName,
			int connectorCount,
			int elementId,
			int itemCustomId,
			string familyName,
			string revitElementType,
			string revitPartType,
			string symbolName)
		{
			FormType result = FormType.None;
			if (result == FormType.None)
			{
				// The set is built on every call, and matching uses the default HashSet comparer,
				// so names must match exactly, including case.
				HashSet<string> ignoreFamilyNames = new HashSet<string>
				{
					"FabPro_ReferencePoint",
					"FabPro_SpoolId",
					"FabPro_DistanceToGrid",
					"FabPro_RollingOffsetBox",
					"FabPro_FieldPoint",
					"FabPro_Attachment",
					"FabPro_Box"
				};
				if (ignoreFamilyNames.Contains(familyName))
				{
					result = FormType.Ignore;
				}
			}
			if (result == FormType.None)
			{
				// These categories are decided by category alone, without looking at family, type
				// or connector count.
				HashSet<string> straightCategoryNames = new HashSet<string>
				{
					"OST_CableTray",
					"OST_Conduit",
					"OST_DuctCurves",
					"OST_PipeCurves"
				};
				if (straightCategoryNames.Contains(categoryName))
				{
					result = FormType.Straight;
				}
			}
			if (result == FormType.None)
			{
				RevitPartType parsedPartType;
				// Enum.TryParse is case-sensitive here and returns false for null or unknown
				// names, which become Undefined; a numeric string parses to that number even if no
				// member has it.
				if (!Enum.TryParse(revitPartType, out parsedPartType))
				{
					parsedPartType = RevitPartType.Undefined;
				}
				// Fabrication parts are looked up only by item custom id and never reach the
				// family tables or, below, the custom fallback, so they can come back as None.
				if (revitElementType == "FabricationPart")
				{
					result = GetFabPartFormType(itemCustomId, familyName, connectorCount);
				}
				else
				{
					// BrateRio and hanger hardware is checked before any manufacturer-specific
					// family. A hanger match therefore takes precedence over the SysQue, Evolve,
					// Quaretix and electrical tables.
					result = GetFormTypeBrateRioHanger(familyName, symbolName, connectorCount, parsedPartType);
					if (result == FormType.None)
					{
						if (revitElementType == "SysQueFamily")
						{
							result = GetFormTypeSysQue(familyName, symbolName, connectorCount, parsedPartType);
						}
						if (revitElementType == "EvolveFamily")
						{
							result = GetFormTypeEvolve(familyName, symbolName, connectorCount, parsedPartType);
						}
						else if (revitElementType == "QuaretixFamily")
						{
							result = GetFormTypeQuaretix(familyName, symbolName, connectorCount, parsedPartType);
						}
						else if (new HashSet<string>
						{
							"OST_CableTrayFitting",
							"OST_ConduitFitting"
						}.Contains(categoryName))
						{
							// Reached only when the element type is neither EvolveFamily nor
							// QuaretixFamily and the category is a cable tray or conduit fitting.
							result = GetFormTypeElectricalFamily(familyName, symbolName, connectorCount, parsedPartType);
						}
						else
						{
							// The family is not tagged with a known manufacturer, so each
							// catalogue is tried in turn: SysQue, then Evolve, then Quaretix.
							result = GetFormTypeSysQue(familyName, symbolName, connectorCount, parsedPartType);
							if (result == FormType.None)
							{
								result = GetFormTypeEvolve(familyName, symbolName, connectorCount, parsedPartType);
							}
							if (result == FormType.None)
							{
								result = GetFormTypeQuaretix(familyName, symbolName, connectorCount, parsedPartType);
							}
						}
					}
				}
			}
			// This is the last chance for a non-fabrication element; a fabrication part that found
			// no CID entry is returned as None.
			if (result == FormType.None && revitElementType != "FabricationPart")
			{
				result = GetFormTypeCustom(familyName, symbolName, categoryName, connectorCount);
			}
			return result;
		}
		/// <summary>
		/// The Names entries are lower-case "family: type" strings, and the match itself, including
		/// connector count and part type, is left to IsEquivalentTo.
		/// </summary>
		private static FormType GetFormTypeBrateRioHanger(string familyName, string typeName, int connectorCount, RevitPartType revitPartType)
		{
			if (_braterioHangerRevitPartTypeFormTypeDefinitions == null)
			{
				_braterioHangerRevitPartTypeFormTypeDefinitions = new List<FormTypeDefinition>
				{
					new FormTypeDefinition
					{
						FormType = FormType.Accessory,
						Names = new List<string>
						{
							"braterio bang it",
							"braterio atomic+ undercut",
							"braterio ddi+",
							"braterio hangermate+ concrete",
							"braterio hangermate+ steel",
							"braterio hangermate+ wood",
							"braterio mini undercut+",
							"braterio pin",
							"braterio power bolt+",
							"braterio power-stud sd1",
							"braterio power-stud sd2",
							"braterio power-stud sd4",
							"braterio power-stud sd6",
							"braterio power-stud+ hd5",
							"braterio screw bolt+",
							"braterio snake+",
							"braterio vertigo+ concrete",
							"braterio vertigo+ steel",
							"braterio vertigo+ wood",
							"braterio wedge bolt+",
							"braterio wood knocker 2"
						}
					},
					new FormTypeDefinition
					{
						FormType = FormType.Accessory,
						Names = new List<string>
						{
							"hw hardware 01",
							"gripple standard bracket",
							"gripple retrofit bracket",
							"gripple eyelet end fitting",
							"gripple cable",
							"gripple rod stiffener",
							"hw steel weld lug",
							"hw steel angle - l",
							"hw cable",
							"hw strap",
							"hw threaded rod",
							"hw threaded rod - stiffened",
							"hw hanger clamp - conduit",
							"hw hanger clamp - round hanger strap",
							"hw hanger clamp - round two piece strap double support",
							"hw hanger clamp - standard clevis",
							"hw hanger clamp - standard clevis with roller",
							"hw channel strut"
						}
					},
					new FormTypeDefinition
					{
						FormType = FormType.Accessory,
						Names = new List<string>
						{
							"braterio seismic support",
							"gripple seismic kit"
						}
					},
					new FormTypeDefinition
					{
						FormType = FormType.Point,
						Names = new List<string>
						{
							"gtp",
							"trmb_fieldpoints_markergraphic_hanger point"
						}
					},
					new FormTypeDefinition
					{
						FormType = FormType.Ignore,
						Names = new List<string>
						{
							"none"
						}
					},
					new FormTypeDefinition
					{
						FormType = FormType.Accessory,
						Names = new List<string>
						{
							"braterio sst",
							"braterio svs"
						}
					},
					new FormTypeDefinition
					{
						FormType = FormType.Accessory,
						Names = new List<string>
						{
							"braterio dst",
							"braterio dvs",
							"braterio rt-05",
							"braterio rt-04",
							"braterio rt-03",
							"braterio rt-02",
							"braterio rt-01"
						}
					}
				};
			}
			FormType result = FormType.None;
			// The key joins family and type with ": ", so family "gripple cable" with type "A" is
			// tested as "gripple cable: A"; how that string is compared with the Names entries is
			// decided by IsEquivalentTo.
			FormTypeDefinition formTypeDefinition =
			(
				from p in _braterioHangerRevitPartTypeFormTypeDefinitions
				where p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType)
				select p
			).FirstOrDefault();
			// If no definition accepts, None is returned, which lets GetFormType go on to the
			// manufacturer tables.
			if (formTypeDefinition != null)
			{
				result = formTypeDefinition.FormType;
			}
			return result;
		}
		/// <summary>
		/// Looks a fabrication part up by its item custom id (CID). The table starts empty: the code
		/// holds no CID entries, so a fabrication part stays None here and is classified later from
		/// its geometry by the callers.
		/// </summary>
		private static FormType GetFabPartFormType(int itemCustomId, string familyName, int connectorCount)
		{
			if (_itemCustomIdFormTypeDefinitions == null)
			{
				_itemCustomIdFormTypeDefinitions = new Dictionary<int, List<FormTypeDefinition>>();
			}
			FormType result = FormType.None;
			if (_itemCustomIdFormTypeDefinitions.TryGetValue(itemCustomId, out List<FormTypeDefinition> formTypeDefinitions))
			{
				// When an id does have entries, the first definition that IsEquivalentTo accepts
				// for the family name, connector count and id wins.
				FormTypeDefinition formTypeDefinition = formTypeDefinitions.FirstOrDefault(p => p.IsEquivalentTo(familyName, connectorCount, itemCustomId));
				if (formTypeDefinition != null)
				{
					result = formTypeDefinition.FormType;
				}
			}
			return result;
		}
		/// <summary>
		/// Cable tray and conduit fittings: the electrical part type names the fitting, whatever the
		/// family or type name. A part type with no entry gives None.
		/// </summary>
		private static FormType GetFormTypeElectricalFamily(string familyName, string typeName, int connectorCount, RevitPartType revitPartType)
		{
			if (_electricalRevitPartTypeFormTypeDefinitions == null)
			{
				// Grouping by FormType keeps the table readable; it is inverted below into a
				// lookup by part type.
				var partTypeFormTypes = new Dictionary<FormType, RevitPartType[]>
				{
					{ FormType.Elbow, new[] { RevitPartType.Elbow, RevitPartType.JunctionBoxElbow, RevitPartType.ChannelCableTrayElbow, RevitPartType.ChannelCableTrayVerticalElbow, RevitPartType.LadderCableTrayElbow, RevitPartType.LadderCableTrayVerticalElbow } },
					{ FormType.Tee, new[] { RevitPartType.Tee, RevitPartType.JunctionBoxTee, RevitPartType.ChannelCableTrayTee, RevitPartType.LadderCableTrayTee } },
					{ FormType.Cross, new[] { RevitPartType.Cross, RevitPartType.JunctionBoxCross, RevitPartType.ChannelCableTrayCross, RevitPartType.LadderCableTrayCross } },
					{ FormType.Transition, new[] { RevitPartType.Transition, RevitPartType.ChannelCableTrayTransition, RevitPartType.LadderCableTrayTransition } },
					{ FormType.Union, new[] { RevitPartType.Union, RevitPartType.ChannelCableTrayUnion, RevitPartType.LadderCableTrayUnion } },
					{ FormType.Offset, new[] { RevitPartType.Offset, RevitPartType.ChannelCableTrayOffset, RevitPartType.LadderCableTrayOffset } },
					{ FormType.Cap, new[] { RevitPartType.Cap, RevitPartType.EndCap } }
				};
				// SelectMany flattens each group into (partType, formType) pairs, so
				// JunctionBoxTee pairs with Tee. ToDictionary throws ArgumentException if one part
				// type were listed under two form types, which each part type here avoids by
				// appearing once. Undefined gets no entry.
				_electricalRevitPartTypeFormTypeDefinitions = partTypeFormTypes
					.SelectMany(p => p.Value.Select(partType => new { partType, formType = p.Key }))
					.ToDictionary(p => p.partType, p => new List<FormTypeDefinition> { new FormTypeDefinition { FormType = p.formType, RevitPartType = p.partType } });
			}
			FormType result = FormType.None;
			// A part type missing from the table, including Undefined from a failed parse, yields
			// None without calling IsEquivalentTo.
			if (_electricalRevitPartTypeFormTypeDefinitions.TryGetValue(revitPartType, out List<FormTypeDefinition> formTypeDefinitions))
			{
				// The stored definition carries only a FormType and a RevitPartType, with no
				// names, yet it is still passed through IsEquivalentTo with the combined name and
				// connector count; a rejection leaves None.
				FormTypeDefinition formTypeDefinition = formTypeDefinitions.FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));
				if (formTypeDefinition != null)
				{
					result = formTypeDefinition.FormType;
				}
			}
			return result;
		}
	}
}
