/*
 * Supplies fixed Revit category tables and small lookups that classify elements by trade, MEP
 * type, tagging, coloring, calculation, spool naming and clash group. GetCategoryName turns an
 * element's category id into a BuiltInCategory member name such as "OST_PipeCurves", which is the
 * same string form used as values in MepTypeToCategoriesMap. GetCategoryTradeMappings and
 * GetTradeCategoryMappings hold the same category-and-trade pairs in opposite directions, so an
 * edit to one must be mirrored in the other. GetGeneralCategories and QuickTagsCategories both
 * extend the shared, mutable AssemblyCategories set at call time. GetCategoryNameCategories is the
 * only member that reads a live document.
 */
using Autodesk.Revit.DB;
using ClashDetection.UI.Utils;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.ElementDistillation
{
    /// <summary>
    /// Revit categories helpers.
    /// </summary>
    internal static class CategoryHelpers
    {
        /// <summary>
        /// Gets the built-in category name of an element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        internal static string GetCategoryName(this Element element)
        {
            // The checks are ordered so that short-circuit evaluation stops at the first null: a
            // null element or an element without a category returns an empty string rather than
            // throwing. Ids equal to InvalidElementId, or whose integer value is -1, are also
            // rejected before any cast.
            if (element != null && element.Category != null && element.Category.Id != ElementId.InvalidElementId && element.Category.Id.GetValue_Integer() != -1)
            {
                // Casting the integer id to BuiltInCategory never throws. For a built-in category
                // such as walls, the result is the member name "OST_Walls". If the value is not a
                // defined enum member, Enum.ToString returns the number as decimal digits instead
                // of a name.
                return ((BuiltInCategory)element.Category.Id.GetValue_Integer()).ToString();
            }

            // The empty string is the only "no category" result. It matches no entry in
            // MepTypeToCategoriesMap, so callers that look names up there simply find nothing.
            return string.Empty;
        }

        /// <summary>
        /// Category mapping to trades.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<BuiltInCategory, List<Trade>> GetCategoryTradeMappings()
        {
            // Each call builds a new dictionary and new lists, so a caller may change the result
            // without affecting later calls. The 63 keys cover 77 category-trade pairs, and every
            // pair also appears in GetTradeCategoryMappings. For example, OST_MechanicalEquipment
            // maps to Duct, Pipe and Architecture, and each of those three trade lists in the
            // reverse map contains OST_MechanicalEquipment. A category that is not listed, such as
            // OST_GenericModel, makes the indexer throw KeyNotFoundException, while TryGetValue
            // returns false.
            return new Dictionary<BuiltInCategory, List<Trade>>
            {
                { BuiltInCategory.OST_FabricationHangers, new List<Trade>{ Trade.Duct, Trade.Pipe, Trade.Electrical } },
                { BuiltInCategory.OST_MechanicalEquipment, new List<Trade>{ Trade.Duct, Trade.Pipe, Trade.Architecture }},
                { BuiltInCategory.OST_DuctTerminal, new List<Trade>{ Trade.Duct }},
                { BuiltInCategory.OST_DuctAccessory, new List<Trade>{ Trade.Duct }},
                { BuiltInCategory.OST_DuctFitting, new List<Trade>{ Trade.Duct }},
                { BuiltInCategory.OST_DuctCurves, new List<Trade>{ Trade.Duct }},
                { BuiltInCategory.OST_FlexDuctCurves, new List<Trade>{ Trade.Duct }},
                { BuiltInCategory.OST_FabricationDuctwork, new List<Trade>{ Trade.Duct }},
                { BuiltInCategory.OST_PlumbingFixtures, new List<Trade>{ Trade.Pipe, Trade.Architecture }},
                { BuiltInCategory.OST_FlexPipeCurves, new List<Trade>{ Trade.Pipe }},
                { BuiltInCategory.OST_FabricationPipework, new List<Trade>{ Trade.Pipe }},
                { BuiltInCategory.OST_PipeAccessory, new List<Trade>{ Trade.Pipe }},
                { BuiltInCategory.OST_PipeFitting, new List<Trade>{ Trade.Pipe }},
                { BuiltInCategory.OST_PipeCurves, new List<Trade>{ Trade.Pipe }},
                { BuiltInCategory.OST_Sprinklers, new List<Trade>{ Trade.Pipe }},
                { BuiltInCategory.OST_ElectricalFixtures, new List<Trade>{ Trade.Electrical, Trade.Architecture }},
                { BuiltInCategory.OST_ElectricalEquipment, new List<Trade>{ Trade.Electrical, Trade.Architecture }},
                { BuiltInCategory.OST_LightingFixtures, new List<Trade>{ Trade.Electrical, Trade.Architecture }},
                { BuiltInCategory.OST_CableTrayFitting, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_CableTray, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_CommunicationDevices, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_ConduitFitting, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_Conduit, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_DataDevices, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_FireAlarmDevices, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_LightingDevices, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_FabricationContainment, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_NurseCallDevices, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_SecurityDevices, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_TelephoneDevices, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_Wire, new List<Trade>{ Trade.Electrical } },
                { BuiltInCategory.OST_Columns, new List<Trade>{ Trade.Structure, Trade.Architecture } },
                { BuiltInCategory.OST_Floors, new List<Trade>{ Trade.Structure, Trade.Architecture } },
                { BuiltInCategory.OST_Ramps, new List<Trade>{ Trade.Structure, Trade.Architecture } },
                { BuiltInCategory.OST_Roofs, new List<Trade>{ Trade.Structure, Trade.Architecture } },
                { BuiltInCategory.OST_Stairs, new List<Trade>{ Trade.Structure, Trade.Architecture } },
                { BuiltInCategory.OST_Walls, new List<Trade>{ Trade.Structure, Trade.Architecture } },
                { BuiltInCategory.OST_AreaRein, new List<Trade>{ Trade.Structure } },
                { BuiltInCategory.OST_StructuralColumns, new List<Trade>{ Trade.Structure } },
                { BuiltInCategory.OST_StructConnections, new List<Trade>{ Trade.Structure } },
                { BuiltInCategory.OST_FabricAreas, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_FabricReinforcement, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_StructuralFoundation, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_StructuralFraming, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_PathRein, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_Rebar, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_Coupler, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_StructuralStiffener, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_StructuralTruss, new List<Trade>{ Trade.Structure }},
                { BuiltInCategory.OST_Casework, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_Ceilings, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_CurtainWallPanels, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_CurtainWallMullions, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_Doors, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_Entourage, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_Furniture, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_FurnitureSystems, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_Parts, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_Planting, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_StairsRailingBaluster, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_Roads, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_SpecialityEquipment, new List<Trade>{ Trade.Architecture } },
                { BuiltInCategory.OST_Windows, new List<Trade>{ Trade.Architecture } },
            };
        }

        /// <summary>
        /// Create a dictionary of general categories.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, BuiltInCategory> GetGeneralCategories()
        {
            // These two extra categories are not in AssemblyCategories, so the union below always
            // adds them as new entries.
            BuiltInCategory[] builtInCategories = new BuiltInCategory[]
            { BuiltInCategory.OST_Assemblies, BuiltInCategory.OST_DuctSystem };

            // Union keeps the first occurrence of each value and drops repeats, so the result has
            // exactly two more entries than AssemblyCategories currently holds. Each key is the
            // enum member name returned by Enum.GetName, for example "OST_DuctSystem" mapping to
            // BuiltInCategory.OST_DuctSystem. Because the values are already distinct after the
            // union, the names are distinct as well and ToDictionary cannot meet a duplicate key.
            // The set is read at call time, so any change made to AssemblyCategories shows up on
            // the next call.
            return AssemblyCategories.Union(builtInCategories)
                .ToDictionary(x => Enum.GetName(typeof(BuiltInCategory), x), y => y);
        }

        /// <summary>
        /// Trade to category mapping.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<Trade, List<BuiltInCategory>> GetTradeCategoryMappings()
        {
            // This is the inverse of GetCategoryTradeMappings. The lists hold 25 categories for
            // Architecture, 8 for Duct, 17 for Electrical, 9 for Pipe and 18 for Structure, which
            // adds up to the same 77 pairs. A category can sit under several trades, for example
            // OST_FabricationHangers under Duct, Electrical and Pipe. A fresh dictionary is built
            // on every call. Looking up a Trade value that has no key here throws
            // KeyNotFoundException from the indexer.
            return new Dictionary<Trade, List<BuiltInCategory>>
            {
                { Trade.Architecture,
                    new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_MechanicalEquipment,
                        BuiltInCategory.OST_PlumbingFixtures,
                        BuiltInCategory.OST_ElectricalFixtures,
                        BuiltInCategory.OST_ElectricalEquipment,
                        BuiltInCategory.OST_LightingFixtures,
                        BuiltInCategory.OST_Columns,
                        BuiltInCategory.OST_Floors,
                        BuiltInCategory.OST_Ramps,
                        BuiltInCategory.OST_Roofs,
                        BuiltInCategory.OST_Stairs,
                        BuiltInCategory.OST_Walls,
                        BuiltInCategory.OST_Casework,
                        BuiltInCategory.OST_Ceilings,
                        BuiltInCategory.OST_CurtainWallPanels,
                        BuiltInCategory.OST_CurtainWallMullions,
                        BuiltInCategory.OST_Doors,
                        BuiltInCategory.OST_Entourage,
                        BuiltInCategory.OST_Furniture,
                        BuiltInCategory.OST_FurnitureSystems,
                        BuiltInCategory.OST_Parts,
                        BuiltInCategory.OST_Planting,
                        BuiltInCategory.OST_StairsRailingBaluster,
                        BuiltInCategory.OST_Roads,
                        BuiltInCategory.OST_SpecialityEquipment,
                        BuiltInCategory.OST_Windows
                    }
                },
                { Trade.Duct,
                    new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_FabricationHangers,
                        BuiltInCategory.OST_MechanicalEquipment,
                        BuiltInCategory.OST_DuctTerminal,
                        BuiltInCategory.OST_DuctAccessory,
                        BuiltInCategory.OST_DuctFitting,
                        BuiltInCategory.OST_DuctCurves,
                        BuiltInCategory.OST_FlexDuctCurves,
                        BuiltInCategory.OST_FabricationDuctwork
                    }
                },
                { Trade.Electrical,
                    new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_FabricationHangers,
                        BuiltInCategory.OST_ElectricalFixtures,
                        BuiltInCategory.OST_ElectricalEquipment,
                        BuiltInCategory.OST_LightingFixtures,
                        BuiltInCategory.OST_CableTrayFitting,
                        BuiltInCategory.OST_CableTray,
                        BuiltInCategory.OST_CommunicationDevices,
                        BuiltInCategory.OST_ConduitFitting,
                        BuiltInCategory.OST_Conduit,
                        BuiltInCategory.OST_DataDevices,
                        BuiltInCategory.OST_FireAlarmDevices,
                        BuiltInCategory.OST_LightingDevices,
                        BuiltInCategory.OST_FabricationContainment,
                        BuiltInCategory.OST_NurseCallDevices,
                        BuiltInCategory.OST_SecurityDevices,
                        BuiltInCategory.OST_TelephoneDevices,
                        BuiltInCategory.OST_Wire
                    }
                },
                { Trade.Pipe,
                    new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_FabricationHangers,
                        BuiltInCategory.OST_MechanicalEquipment,
                        BuiltInCategory.OST_PlumbingFixtures,
                        BuiltInCategory.OST_FlexPipeCurves,
                        BuiltInCategory.OST_FabricationPipework,
                        BuiltInCategory.OST_PipeAccessory,
                        BuiltInCategory.OST_PipeFitting,
                        BuiltInCategory.OST_PipeCurves,
                        BuiltInCategory.OST_Sprinklers
                    }
                },
                { Trade.Structure,
                    new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_Columns,
                        BuiltInCategory.OST_Floors,
                        BuiltInCategory.OST_Ramps,
                        BuiltInCategory.OST_Roofs,
                        BuiltInCategory.OST_Stairs,
                        BuiltInCategory.OST_Walls,
                        BuiltInCategory.OST_AreaRein,
                        BuiltInCategory.OST_StructuralColumns,
                        BuiltInCategory.OST_StructConnections,
                        BuiltInCategory.OST_FabricAreas,
                        BuiltInCategory.OST_FabricReinforcement,
                        BuiltInCategory.OST_StructuralFoundation,
                        BuiltInCategory.OST_StructuralFraming,
                        BuiltInCategory.OST_PathRein,
                        BuiltInCategory.OST_Rebar,
                        BuiltInCategory.OST_Coupler,
                        BuiltInCategory.OST_StructuralStiffener,
                        BuiltInCategory.OST_StructuralTruss
                    }
                }
            };
        }

        /// <summary>
        /// Builds an ordered name-to-category map of the document's categories whose CategoryType
        /// is in categoryTypes, with a synthetic "Multi-Category" entry placed first. An empty
        /// categoryTypes array matches nothing, so the result then holds only the "Multi-Category"
        /// entry. A null array makes the LINQ Contains call throw ArgumentNullException.
        /// </summary>
        public static Dictionary<string, BuiltInCategory> GetCategoryNameCategories(Document doc, CategoryType[] categoryTypes)
        {
            // A list of tuples is used instead of a dictionary so the entries can be sorted and a
            // first entry inserted before the final conversion.
            List<Tuple<string, BuiltInCategory>> categories = new List<Tuple<string, BuiltInCategory>>();
            // Tracks names already taken, because the final dictionary is keyed by name and cannot
            // hold the same name twice.
            var categoryNames = new HashSet<string>();

            // doc.Settings.Categories yields the document's top-level categories; subcategories
            // are not visited by this iterator.
            CategoryNameMapIterator iterator = doc.Settings.Categories.ForwardIterator();
            // MoveNext returns false once the map is exhausted, so the loop runs once per entry.
            while (iterator.MoveNext())
            {
                // The "as" cast gives null for any entry that is not a Category, and the null
                // check on the next line skips it.
                Category category = iterator.Current as Category;
                // When two categories share a name, only the first one seen is kept. The type
                // filter is a linear scan of the array, which stays cheap for the few CategoryType
                // values involved.
                if (category != null && !categoryNames.Contains(category.Name) && categoryTypes.Contains(category.CategoryType))
                {
                    // The category id's integer value is cast straight to BuiltInCategory,
                    // matching the conversion used in GetCategoryName.
                    categories.Add(new Tuple<string, BuiltInCategory>(category.Name, (BuiltInCategory)category.Id.GetValue_Integer()));
                    // The name is recorded only after the entry is added, so any later category
                    // with the same name fails the check above.
                    categoryNames.Add(category.Name);
                }
            }

            // OrderBy is a stable sort that uses the default string comparer, which compares by
            // the current culture, so the order of names can differ between cultures. For example,
            // "Walls", "Doors" and "Ceilings" sort to "Ceilings", "Doors", "Walls".
            categories = categories.OrderBy(p => p.Item1).ToList();

            // The entry is inserted after sorting so that it stays at index 0 whatever its
            // alphabetical position. BuiltInCategory.INVALID is its value, standing for no single
            // category.
            categories.Insert(0, new Tuple<string, BuiltInCategory>("Multi-Category", BuiltInCategory.INVALID));

            // ToDictionary throws ArgumentException on a duplicate key. The name check above keeps
            // document names unique, so this call requires only that no collected name equals
            // "Multi-Category".
            return categories.ToDictionary(p => p.Item1, p => p.Item2);
        }

        /// <summary>
        /// Answers whether a category belongs to InsulationCategories, which holds 11 duct and pipe
        /// insulation categories. For example, OST_PipeInsulations returns true and OST_PipeCurves
        /// returns false.
        /// </summary>
        public static bool IsInsulation(BuiltInCategory category)
        {
            // HashSet.Contains is a constant-time hash lookup. The set is a mutable static field,
            // so anything added to or removed from it changes the result for every caller.
            return InsulationCategories.Contains(category);
        }

        /// <summary>
        /// The values to limit the Revit collection to.
        /// </summary>
        internal static HashSet<BuiltInCategory> QuickTagsCategories =>
            AssemblyCategories.Union(
                 new BuiltInCategory[]
                 { BuiltInCategory.OST_Site })
            .ToHashSet();

        /// <summary>
        /// The values are BuiltInCategory member names stored as strings, in the same form
        /// GetCategoryName returns, so a test such as
        /// MepTypeToCategoriesMap[MepType.Pipe].Contains(element.GetCategoryName()) works without
        /// converting to the enum. The default string comparer is ordinal and case-sensitive, so
        /// "ost_pipecurves" would not match. The Pipe entry also includes OST_PlumbingFixtures. A
        /// duplicate key in this initializer would throw during static initialization and make the
        /// whole class unusable.
        /// </summary>
        public static Dictionary<MepType, HashSet<string>> MepTypeToCategoriesMap = new Dictionary<MepType, HashSet<string>>()
        {
            { MepType.CableTray, new HashSet<string>
                { "OST_CableTray", "OST_CableTrayFitting" }
            },
            { MepType.Conduit, new HashSet<string>
                { "OST_Conduit", "OST_ConduitFitting" }
            },
            { MepType.Duct, new HashSet<string>
                { "OST_DuctCurves", "OST_DuctAccessory", "OST_DuctFitting", "OST_FabricationDuctwork" }
            },
            { MepType.Pipe, new HashSet<string>
                { "OST_PipeCurves", "OST_PipeAccessory", "OST_PipeFitting", "OST_FabricationPipework", "OST_PlumbingFixtures" }
            },
        };

        /// <summary>
        /// Base set that GetGeneralCategories and QuickTagsCategories extend. Unlike the trade
        /// maps, it also includes insulation, lining, placeholder, generic-model, fascia and gutter
        /// categories. Static field initializers run in textual order, but QuickTagsCategories is a
        /// property read at call time, so declaring this field after it is fine. Because the set is
        /// mutable and shared, any change to it alters both derived results.
        /// </summary>
        internal static HashSet<BuiltInCategory> AssemblyCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_DuctTerminal,
            BuiltInCategory.OST_CableTrayFitting,
            BuiltInCategory.OST_CableTray,
            BuiltInCategory.OST_Casework,
            BuiltInCategory.OST_Ceilings,
            BuiltInCategory.OST_Columns,
            BuiltInCategory.OST_CommunicationDevices,
            BuiltInCategory.OST_ConduitFitting,
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_CurtainWallPanels,
            BuiltInCategory.OST_CurtainWallMullions,
            BuiltInCategory.OST_DataDevices,
            BuiltInCategory.OST_Doors,
            BuiltInCategory.OST_DuctAccessory,
            BuiltInCategory.OST_DuctFitting,
            BuiltInCategory.OST_DuctInsulations,
            BuiltInCategory.OST_DuctLinings,
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_ElectricalEquipment,
            BuiltInCategory.OST_ElectricalFixtures,
            BuiltInCategory.OST_Entourage,
            BuiltInCategory.OST_FireAlarmDevices,
            BuiltInCategory.OST_FlexDuctCurves,
            BuiltInCategory.OST_FlexPipeCurves,
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_Furniture,
            BuiltInCategory.OST_FurnitureSystems,
            BuiltInCategory.OST_GenericModel,
            BuiltInCategory.OST_LightingDevices,
            BuiltInCategory.OST_LightingFixtures,
            BuiltInCategory.OST_FabricationContainment,
            BuiltInCategory.OST_FabricationDuctwork,
            BuiltInCategory.OST_FabricationDuctworkInsulation,
            BuiltInCategory.OST_FabricationDuctworkLining,
            BuiltInCategory.OST_FabricationHangers,
            BuiltInCategory.OST_FabricationPipework,
            BuiltInCategory.OST_FabricationPipeworkInsulation,
            BuiltInCategory.OST_MechanicalEquipment,
            BuiltInCategory.OST_NurseCallDevices,
            BuiltInCategory.OST_Parts,
            BuiltInCategory.OST_PipeAccessory,
            BuiltInCategory.OST_PipeFitting,
            BuiltInCategory.OST_PipeInsulations,
            BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_PlaceHolderDucts,
            BuiltInCategory.OST_PlaceHolderPipes,
            BuiltInCategory.OST_Planting,
            BuiltInCategory.OST_PlumbingFixtures,
            BuiltInCategory.OST_PlumbingEquipment,
            BuiltInCategory.OST_StairsRailing,
            BuiltInCategory.OST_Ramps,
            BuiltInCategory.OST_Roofs,
            BuiltInCategory.OST_Fascia,
            BuiltInCategory.OST_Gutter,
            BuiltInCategory.OST_SecurityDevices,
            BuiltInCategory.OST_SpecialityEquipment,
            BuiltInCategory.OST_Sprinklers,
            BuiltInCategory.OST_Stairs,
            BuiltInCategory.OST_StructuralColumns,
            BuiltInCategory.OST_StructConnections,
            BuiltInCategory.OST_FabricReinforcement,
            BuiltInCategory.OST_StructuralFoundation,
            BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_PathRein,
            BuiltInCategory.OST_Rebar,
            BuiltInCategory.OST_Coupler,
            BuiltInCategory.OST_StructuralStiffener,
            BuiltInCategory.OST_TelephoneDevices,
            BuiltInCategory.OST_Walls,
            BuiltInCategory.OST_Windows
        };

        /// <summary>
        /// Values to limit the Revit filtered collector to.
        /// </summary>
        internal static HashSet<BuiltInCategory> MEPTraversableCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_FabricationContainment,
            BuiltInCategory.OST_FabricationPipework,
            BuiltInCategory.OST_FabricationDuctwork,

            BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_FlexPipeCurves,
            BuiltInCategory.OST_PipeFitting,
            BuiltInCategory.OST_PipeAccessory,

            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_FlexDuctCurves,
            BuiltInCategory.OST_DuctFitting,
            BuiltInCategory.OST_DuctAccessory,

            BuiltInCategory.OST_CableTray,
            BuiltInCategory.OST_CableTrayFitting,
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_ConduitFitting,

            BuiltInCategory.OST_DuctTerminal,
            BuiltInCategory.OST_ElectricalEquipment,
            BuiltInCategory.OST_MechanicalEquipment,
            BuiltInCategory.OST_SpecialityEquipment,
            BuiltInCategory.OST_PlumbingFixtures,

            BuiltInCategory.OST_CommunicationDevices,
            BuiltInCategory.OST_DataDevices,
            BuiltInCategory.OST_ElectricalEquipment,
            BuiltInCategory.OST_FireAlarmDevices,
            BuiltInCategory.OST_LightingDevices,
            BuiltInCategory.OST_LightingFixtures,
            BuiltInCategory.OST_NurseCallDevices,
            BuiltInCategory.OST_SecurityDevices,
            BuiltInCategory.OST_Sprinklers,
            BuiltInCategory.OST_TelephoneDevices
        };

        /// <summary>
        /// Lists the lining, insulation and centerline categories, plus OST_Assemblies. Apart from
        /// OST_Assemblies it matches InvalidCatsForSpoolName entry for entry, and its 11 insulation
        /// entries are the same as InsulationCategories. A change to one of these lists must
        /// therefore be repeated in the others if they are to stay in step.
        /// </summary>
        internal static HashSet<BuiltInCategory> InvalidCatsForCalcs = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_DuctCurvesLining,
            BuiltInCategory.OST_DuctLinings,
            BuiltInCategory.OST_FabricationDuctworkLining,
            BuiltInCategory.OST_DuctFittingLining,
            BuiltInCategory.OST_DuctCurvesInsulation,
            BuiltInCategory.OST_DuctFittingInsulation,
            BuiltInCategory.OST_DuctInsulations,
            BuiltInCategory.OST_FlexDuctCurvesInsulation,
            BuiltInCategory.OST_FabricationDuctworkInsulation,
            BuiltInCategory.OST_PipeCurvesInsulation,
            BuiltInCategory.OST_PipeFittingInsulation,
            BuiltInCategory.OST_PipeInsulations,
            BuiltInCategory.OST_FlexPipeCurvesInsulation,
            BuiltInCategory.OST_FabricationPipeworkInsulation,
            BuiltInCategory.OST_PipeAccessoryInsulation,
            BuiltInCategory.OST_CenterLines,
            BuiltInCategory.OST_CableTrayCenterLine,
            BuiltInCategory.OST_CableTrayFittingCenterLine,
            BuiltInCategory.OST_ConduitCenterLine,
            BuiltInCategory.OST_ConduitFittingCenterLine,
            BuiltInCategory.OST_DuctCurvesCenterLine,
            BuiltInCategory.OST_DuctFittingCenterLine,
            BuiltInCategory.OST_FabricationDuctworkCenterLine,
            BuiltInCategory.OST_FlexDuctCurvesCenterLine,
            BuiltInCategory.OST_FabricationContainmentCenterLine,
            BuiltInCategory.OST_PipeCurvesCenterLine,
            BuiltInCategory.OST_PipeFittingCenterLine,
            BuiltInCategory.OST_FlexPipeCurvesCenterLine,
            BuiltInCategory.OST_FabricationPipeworkCenterLine,
            BuiltInCategory.OST_Assemblies
        };

        /// <summary>
        /// Holds the same 29 lining, insulation and centerline categories as InvalidCatsForCalcs,
        /// without OST_Assemblies.
        /// </summary>
        internal static HashSet<BuiltInCategory> InvalidCatsForSpoolName = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_DuctCurvesLining,
            BuiltInCategory.OST_DuctLinings,
            BuiltInCategory.OST_FabricationDuctworkLining,
            BuiltInCategory.OST_DuctFittingLining,
            BuiltInCategory.OST_DuctCurvesInsulation,
            BuiltInCategory.OST_DuctFittingInsulation,
            BuiltInCategory.OST_DuctInsulations,
            BuiltInCategory.OST_FlexDuctCurvesInsulation,
            BuiltInCategory.OST_FabricationDuctworkInsulation,
            BuiltInCategory.OST_PipeCurvesInsulation,
            BuiltInCategory.OST_PipeFittingInsulation,
            BuiltInCategory.OST_PipeInsulations,
            BuiltInCategory.OST_FlexPipeCurvesInsulation,
            BuiltInCategory.OST_FabricationPipeworkInsulation,
            BuiltInCategory.OST_PipeAccessoryInsulation,
            BuiltInCategory.OST_CenterLines,
            BuiltInCategory.OST_CableTrayCenterLine,
            BuiltInCategory.OST_CableTrayFittingCenterLine,
            BuiltInCategory.OST_ConduitCenterLine,
            BuiltInCategory.OST_ConduitFittingCenterLine,
            BuiltInCategory.OST_DuctCurvesCenterLine,
            BuiltInCategory.OST_DuctFittingCenterLine,
            BuiltInCategory.OST_FabricationDuctworkCenterLine,
            BuiltInCategory.OST_FlexDuctCurvesCenterLine,
            BuiltInCategory.OST_FabricationContainmentCenterLine,
            BuiltInCategory.OST_PipeCurvesCenterLine,
            BuiltInCategory.OST_PipeFittingCenterLine,
            BuiltInCategory.OST_FlexPipeCurvesCenterLine,
            BuiltInCategory.OST_FabricationPipeworkCenterLine
        };

        /// <summary>
        /// Holds raw integer category ids, not BuiltInCategory values, so membership must be tested
        /// with an integer such as the value GetValue_Integer returns for a category id. The four
        /// inline labels are the only explanation the code gives for any of these 22 values.
        /// </summary>
        internal static HashSet<int> ColorCategories = new HashSet<int>
        {
            -2008212,
            -2008208,
            -2008221,
            -2008193,
            -2008198,
            -2008220,
            -2008203,
            -2008044, //CT_PIPE
            -2008050, //CT_FLEXPIPE
            -2008049, //CT_PIPEFITTING
            -2008055, //CT_PIPEACCESSORY
            -2008122,
            -2008000,
            -2008020,
            -2008010,
            -2008016,
            -2008123,
            -2008124,
            -2008130,
            -2008126,
            -2008132,
            -2008128
        };

        /// <summary>
        /// Each of these five categories is also a member of AssemblyCategories.
        /// </summary>
        internal static HashSet<BuiltInCategory> InvalidCatsForColors = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_FabricationDuctworkInsulation,
            BuiltInCategory.OST_FabricationDuctworkLining,
            BuiltInCategory.OST_FabricationPipeworkInsulation,
            BuiltInCategory.OST_Fascia,
            BuiltInCategory.OST_Gutter
        };

        /// <summary>
        /// Both placeholder categories here are also members of AssemblyCategories and appear in
        /// the Mep clash group.
        /// </summary>
        internal static HashSet<BuiltInCategory> InvalidCatsForAssemblyNameViewFilter = new HashSet<BuiltInCategory>()
        {
            BuiltInCategory.OST_PlaceHolderDucts,
            BuiltInCategory.OST_PlaceHolderPipes,
        };

        /// <summary>
        /// Holds the tag categories of SpoolAnnotationTagsCategories plus eight non-tag annotation
        /// categories: dimensions, text notes, detail components, three spot annotation kinds,
        /// revision cloud tags and revision clouds. Because a HashSet initializer adds entries one
        /// by one, a duplicate entry here would be ignored rather than raise an error.
        /// </summary>
        internal static HashSet<BuiltInCategory> SpoolAnnotationCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_DuctTerminalTags,
            BuiltInCategory.OST_AssemblyTags,
            BuiltInCategory.OST_CableTrayFittingTags,
            BuiltInCategory.OST_CableTrayTags,
            BuiltInCategory.OST_CaseworkTags,
            BuiltInCategory.OST_CeilingTags,
            BuiltInCategory.OST_CommunicationDeviceTags,
            BuiltInCategory.OST_ConduitFittingTags,
            BuiltInCategory.OST_ConduitTags,
            BuiltInCategory.OST_CurtainWallPanelTags,
            BuiltInCategory.OST_DataDeviceTags,
            BuiltInCategory.OST_DoorTags,
            BuiltInCategory.OST_DuctAccessoryTags,
            BuiltInCategory.OST_DuctFittingTags,
            BuiltInCategory.OST_DuctInsulationsTags,
            BuiltInCategory.OST_DuctLiningsTags,
            BuiltInCategory.OST_DuctTags,
            BuiltInCategory.OST_ElectricalEquipmentTags,
            BuiltInCategory.OST_ElectricalFixtureTags,
            BuiltInCategory.OST_FireAlarmDeviceTags,
            BuiltInCategory.OST_FlexDuctTags,
            BuiltInCategory.OST_FlexPipeTags,
            BuiltInCategory.OST_FloorTags,
            BuiltInCategory.OST_FurnitureSystemTags,
            BuiltInCategory.OST_FurnitureTags,
            BuiltInCategory.OST_GenericModelTags,
            BuiltInCategory.OST_LightingDeviceTags,
            BuiltInCategory.OST_LightingFixtureTags,
            BuiltInCategory.OST_FabricationContainmentTags,
            BuiltInCategory.OST_FabricationDuctworkTags,
            BuiltInCategory.OST_FabricationHangerTags,
            BuiltInCategory.OST_FabricationPipeworkTags,
            BuiltInCategory.OST_MaterialTags,
            BuiltInCategory.OST_MechanicalEquipmentTags,
            BuiltInCategory.OST_NurseCallDeviceTags,
            BuiltInCategory.OST_PartTags,
            BuiltInCategory.OST_PipeAccessoryTags,
            BuiltInCategory.OST_PipeFittingTags,
            BuiltInCategory.OST_PipeInsulationsTags,
            BuiltInCategory.OST_PipeTags,
            BuiltInCategory.OST_PlantingTags,
            BuiltInCategory.OST_PlumbingFixtureTags,
            BuiltInCategory.OST_StairsRailingTags,
            BuiltInCategory.OST_RoofTags,
            BuiltInCategory.OST_SecurityDeviceTags,
            BuiltInCategory.OST_SpecialityEquipmentTags,
            BuiltInCategory.OST_SprinklerTags,
            BuiltInCategory.OST_StairsTags,
            BuiltInCategory.OST_StructuralColumnTags,
            BuiltInCategory.OST_StructConnectionTags,
            BuiltInCategory.OST_FabricReinforcementTags,
            BuiltInCategory.OST_StructuralFoundationTags,
            BuiltInCategory.OST_StructuralFramingTags,
            BuiltInCategory.OST_TrussTags,
            BuiltInCategory.OST_PathReinTags,
            BuiltInCategory.OST_RebarTags,
            BuiltInCategory.OST_CouplerTags,
            BuiltInCategory.OST_StructuralStiffenerTags,
            BuiltInCategory.OST_TelephoneDeviceTags,
            BuiltInCategory.OST_WallTags,
            BuiltInCategory.OST_WireTags,
            BuiltInCategory.OST_WindowTags,
            BuiltInCategory.OST_ZoneTags,
            BuiltInCategory.OST_Dimensions,
            BuiltInCategory.OST_TextNotes,
            BuiltInCategory.OST_DetailComponents,
            BuiltInCategory.OST_SpotCoordinates,
            BuiltInCategory.OST_SpotElevations,
            BuiltInCategory.OST_SpotSlopes,
            BuiltInCategory.OST_RevisionCloudTags,
            BuiltInCategory.OST_RevisionClouds,
        };
        /// <summary>
        /// Repeats the tag entries of SpoolAnnotationCategories and leaves out its eight non-tag
        /// annotation categories, so the two sets must be edited together.
        /// </summary>
        internal static HashSet<BuiltInCategory> SpoolAnnotationTagsCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_DuctTerminalTags,
            BuiltInCategory.OST_AssemblyTags,
            BuiltInCategory.OST_CableTrayFittingTags,
            BuiltInCategory.OST_CableTrayTags,
            BuiltInCategory.OST_CaseworkTags,
            BuiltInCategory.OST_CeilingTags,
            BuiltInCategory.OST_CommunicationDeviceTags,
            BuiltInCategory.OST_ConduitFittingTags,
            BuiltInCategory.OST_ConduitTags,
            BuiltInCategory.OST_CurtainWallPanelTags,
            BuiltInCategory.OST_DataDeviceTags,
            BuiltInCategory.OST_DoorTags,
            BuiltInCategory.OST_DuctAccessoryTags,
            BuiltInCategory.OST_DuctFittingTags,
            BuiltInCategory.OST_DuctInsulationsTags,
            BuiltInCategory.OST_DuctLiningsTags,
            BuiltInCategory.OST_DuctTags,
            BuiltInCategory.OST_ElectricalEquipmentTags,
            BuiltInCategory.OST_ElectricalFixtureTags,
            BuiltInCategory.OST_FireAlarmDeviceTags,
            BuiltInCategory.OST_FlexDuctTags,
            BuiltInCategory.OST_FlexPipeTags,
            BuiltInCategory.OST_FloorTags,
            BuiltInCategory.OST_FurnitureSystemTags,
            BuiltInCategory.OST_FurnitureTags,
            BuiltInCategory.OST_GenericModelTags,
            BuiltInCategory.OST_LightingDeviceTags,
            BuiltInCategory.OST_LightingFixtureTags,
            BuiltInCategory.OST_FabricationContainmentTags,
            BuiltInCategory.OST_FabricationDuctworkTags,
            BuiltInCategory.OST_FabricationHangerTags,
            BuiltInCategory.OST_FabricationPipeworkTags,
            BuiltInCategory.OST_MaterialTags,
            BuiltInCategory.OST_MechanicalEquipmentTags,
            BuiltInCategory.OST_NurseCallDeviceTags,
            BuiltInCategory.OST_PartTags,
            BuiltInCategory.OST_PipeAccessoryTags,
            BuiltInCategory.OST_PipeFittingTags,
            BuiltInCategory.OST_PipeInsulationsTags,
            BuiltInCategory.OST_PipeTags,
            BuiltInCategory.OST_PlantingTags,
            BuiltInCategory.OST_PlumbingFixtureTags,
            BuiltInCategory.OST_StairsRailingTags,
            BuiltInCategory.OST_RoofTags,
            BuiltInCategory.OST_SecurityDeviceTags,
            BuiltInCategory.OST_SpecialityEquipmentTags,
            BuiltInCategory.OST_SprinklerTags,
            BuiltInCategory.OST_StairsTags,
            BuiltInCategory.OST_StructuralColumnTags,
            BuiltInCategory.OST_StructConnectionTags,
            BuiltInCategory.OST_FabricReinforcementTags,
            BuiltInCategory.OST_StructuralFoundationTags,
            BuiltInCategory.OST_StructuralFramingTags,
            BuiltInCategory.OST_TrussTags,
            BuiltInCategory.OST_PathReinTags,
            BuiltInCategory.OST_RebarTags,
            BuiltInCategory.OST_CouplerTags,
            BuiltInCategory.OST_StructuralStiffenerTags,
            BuiltInCategory.OST_TelephoneDeviceTags,
            BuiltInCategory.OST_WallTags,
            BuiltInCategory.OST_WireTags,
            BuiltInCategory.OST_WindowTags,
            BuiltInCategory.OST_ZoneTags
        };

        /// <summary>
        /// IsInsulation reads this set. It lists the same 11 insulation categories that appear in
        /// InvalidCatsForCalcs and InvalidCatsForSpoolName.
        /// </summary>
        internal static HashSet<BuiltInCategory> InsulationCategories = new HashSet<BuiltInCategory>()
        {
            BuiltInCategory.OST_DuctCurvesInsulation,
            BuiltInCategory.OST_DuctFittingInsulation,
            BuiltInCategory.OST_DuctInsulations,
            BuiltInCategory.OST_FlexDuctCurvesInsulation,
            BuiltInCategory.OST_FabricationDuctworkInsulation,
            BuiltInCategory.OST_PipeCurvesInsulation,
            BuiltInCategory.OST_PipeFittingInsulation,
            BuiltInCategory.OST_PipeInsulations,
            BuiltInCategory.OST_FlexPipeCurvesInsulation,
            BuiltInCategory.OST_FabricationPipeworkInsulation,
            BuiltInCategory.OST_PipeAccessoryInsulation
        };

        /// <summary>
        /// Clash detection categories and groups.
        /// </summary>
        internal static readonly Dictionary<ClashCategoryGroup, Dictionary<string, BuiltInCategory>> ClashDetectionCategoryGroups =
            new Dictionary<ClashCategoryGroup, Dictionary<string, BuiltInCategory>>()
            {
                {
                    ClashCategoryGroup.BrateRioMep,
                    new Dictionary<string, BuiltInCategory>()
                    {
                        {"BRATERIO Hangers - Ducts", BuiltInCategory.OST_DuctAccessory},
                        {"BRATERIO Hangers - Pipes", BuiltInCategory.OST_PipeAccessory},
                        {"BRATERIO Hangers - Conduit", BuiltInCategory.OST_ConduitFitting},
                        {"BRATERIO Hangers - Cable Tray", BuiltInCategory.OST_CableTrayFitting},
                    }
                },
                {
                    ClashCategoryGroup.Fabrication,
                    new Dictionary<string, BuiltInCategory>()
                    {
                        {"Fabrication Containment", BuiltInCategory.OST_FabricationContainment},
                        {"Fabrication Ductwork", BuiltInCategory.OST_FabricationDuctwork},
                        {"Fabrication Duct Insulation", BuiltInCategory.OST_FabricationDuctworkInsulation},
                        {"Fabrication Duct Lining", BuiltInCategory.OST_FabricationDuctworkLining},
                        {"Fabrication Hangers", BuiltInCategory.OST_FabricationHangers},
                        {"Fabrication Piping", BuiltInCategory.OST_FabricationPipework},
                        {"Fabrication Pipe Insulation", BuiltInCategory.OST_FabricationPipeworkInsulation},
                    }
                },
                {
                    ClashCategoryGroup.Mep,
                    new Dictionary<string, BuiltInCategory>()
                    {
                        {"Air Terminals", BuiltInCategory.OST_DuctTerminal},

                        {"Duct Accessories", BuiltInCategory.OST_DuctAccessory},
                        {"Duct Fittings", BuiltInCategory.OST_DuctFitting},
                        {"Duct Insulation", BuiltInCategory.OST_DuctInsulations},
                        {"Duct Linings", BuiltInCategory.OST_DuctLinings},
                        {"Ducts", BuiltInCategory.OST_DuctCurves},
                        {"Placeholder Ducts", BuiltInCategory.OST_PlaceHolderDucts},
                        {"Flex Ducts", BuiltInCategory.OST_FlexDuctCurves},

                        {"Pipe Accessories", BuiltInCategory.OST_PipeAccessory},
                        {"Pipe Fittings", BuiltInCategory.OST_PipeFitting},
                        {"Pipe Insulation", BuiltInCategory.OST_PipeInsulations},
                        {"Pipes", BuiltInCategory.OST_PipeCurves},
                        {"Placeholder Pipes", BuiltInCategory.OST_PlaceHolderPipes},
                        {"Flex Pipes", BuiltInCategory.OST_FlexPipeCurves},

                        {"Mechanical Equipment", BuiltInCategory.OST_MechanicalEquipment},
                        {"Plumbing Fixtures", BuiltInCategory.OST_PlumbingFixtures},
                        {"Plumbing Equipment", BuiltInCategory.OST_PlumbingEquipment},

                        {"Sprinklers", BuiltInCategory.OST_Sprinklers},
                    }
                },
                {
                    ClashCategoryGroup.Electrical,
                    new Dictionary<string, BuiltInCategory>()
                    {
                        {"Cable Trays", BuiltInCategory.OST_CableTray},
                        {"Cable Tray Fittings", BuiltInCategory.OST_CableTrayFitting},
                        {"Conduits", BuiltInCategory.OST_Conduit},
                        {"Conduit Fittings", BuiltInCategory.OST_ConduitFitting},

                        {"Electrical Equipment", BuiltInCategory.OST_ElectricalEquipment},
                        {"Electrical Fixtures", BuiltInCategory.OST_ElectricalFixtures},
                        {"Lighting Fixtures", BuiltInCategory.OST_LightingFixtures},
                        {"Lighting Devices", BuiltInCategory.OST_LightingDevices},
                        {"Communication Devices", BuiltInCategory.OST_CommunicationDevices},
                        {"Data Devices", BuiltInCategory.OST_DataDevices},
                        {"Fire Alarm Devices", BuiltInCategory.OST_FireAlarmDevices},
                        {"Security Devices", BuiltInCategory.OST_SecurityDevices},
                        {"Nurse Call Devices", BuiltInCategory.OST_NurseCallDevices},
                        {"Telephone Devices", BuiltInCategory.OST_TelephoneDevices},
                    }
                },
                {
                    ClashCategoryGroup.Structural,
                    new Dictionary<string, BuiltInCategory>()
                    {
                        {"Structural Framing", BuiltInCategory.OST_StructuralFraming},
                        {"Structural Columns", BuiltInCategory.OST_StructuralColumns},
                        {"Structural Foundations", BuiltInCategory.OST_StructuralFoundation},
                        {"Structural Connections", BuiltInCategory.OST_StructConnections},

                        {"Structural Stiffener", BuiltInCategory.OST_StructuralStiffener},
                        {"Rebar", BuiltInCategory.OST_Rebar},
                        {"Fabric Reinforcement", BuiltInCategory.OST_FabricReinforcement},
                        {"Path Reinforcement", BuiltInCategory.OST_PathRein},
                        {"Coupler", BuiltInCategory.OST_Coupler},
                    }
                },
                {
                    ClashCategoryGroup.Architectural,
                    new Dictionary<string, BuiltInCategory>()
                    {
                        {"Walls", BuiltInCategory.OST_Walls},
                        {"Floors", BuiltInCategory.OST_Floors},
                        {"Roofs", BuiltInCategory.OST_Roofs},
                        {"Roof Fascia", BuiltInCategory.OST_Fascia},
                        {"Roof Gutter", BuiltInCategory.OST_Gutter},
                        {"Ceilings", BuiltInCategory.OST_Ceilings},
                        {"Doors", BuiltInCategory.OST_Doors},
                        {"Windows", BuiltInCategory.OST_Windows},
                        {"Curtain Panels", BuiltInCategory.OST_CurtainWallPanels},
                        {"Curtain Mullions", BuiltInCategory.OST_CurtainWallMullions},
                        {"Stairs", BuiltInCategory.OST_Stairs},
                        {"Railings", BuiltInCategory.OST_StairsRailing},
                        {"Ramps", BuiltInCategory.OST_Ramps},
                        {"Columns", BuiltInCategory.OST_Columns},
                        {"Furniture", BuiltInCategory.OST_Furniture},
                        {"Furniture Systems", BuiltInCategory.OST_FurnitureSystems},
                        {"Casework", BuiltInCategory.OST_Casework},
                    }
                },
                {
                    ClashCategoryGroup.Other,
                    new Dictionary<string, BuiltInCategory>()
                    {
                        {"Generic Models", BuiltInCategory.OST_GenericModel},
                        {"Speciality Equipment", BuiltInCategory.OST_SpecialityEquipment},

                        {"Parts", BuiltInCategory.OST_Parts},
                        {"Planting", BuiltInCategory.OST_Planting},
                        {"Entourage", BuiltInCategory.OST_Entourage},
                    }
                },
            };
    }
}
