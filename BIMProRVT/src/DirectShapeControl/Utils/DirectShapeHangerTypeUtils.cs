/*
 * Keeps a fixed catalog of hanger direct-shape types and maps hangers to the Revit DirectShapeType
 * that matches them. The catalog holds one type per hanger kind and per MEP accessory or fitting
 * category, and it is built once when the class is first used. Lookups choose a catalog entry from
 * the hanger kind and the category of the MEP element it supports, then look in the document for a
 * type with that name. Missing types are created inside a transaction and registered in the
 * DirectShapeLibrary. ProcessRevitTypeChange uses the same lookup to warn when a hanger's assigned
 * type differs from the expected one.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.DirectShapeHangerTypes;
using DirectShapeControl.Model.Hangers;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BRADELIA.WPF.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DirectShapeControl.Model.Enums;
using static DirectShapeControl.Static.Constants;

namespace DirectShapeControl.Utils
{
    public static class DirectShapeHangerTypeUtils
    {
        #region Variables

        /// <summary>
        /// Each key is appended to a hanger kind's description to form a type name, and the value
        /// is the category the type is created in, so every hanger kind gets four catalog types.
        /// </summary>
        private static readonly Dictionary<string, BuiltInCategory> HangerTypeCategoryRelation = new Dictionary<string, BuiltInCategory>
        {
            {"Pipe Accessory",BuiltInCategory.OST_PipeAccessory},
            {"Duct Accessory",BuiltInCategory.OST_DuctAccessory},
            {"Conduit Fitting",BuiltInCategory.OST_ConduitFitting},
            {"Cable Tray Fitting",BuiltInCategory.OST_CableTrayFitting},
        };

        /// <summary>
        /// For each hanger category, lists the MEP categories whose elements a hanger of that
        /// category can support. Some entries are cast from raw integers. GetType matches an MEP
        /// element's category against these lists.
        /// </summary>
        private static readonly Dictionary<BuiltInCategory, IEnumerable<BuiltInCategory>> _dsCatSupports = new Dictionary<BuiltInCategory, IEnumerable<BuiltInCategory>>
        {
            //PipeAccessory
            {BuiltInCategory.OST_PipeAccessory, new List<BuiltInCategory>{(BuiltInCategory)(-2008208),BuiltInCategory.OST_PipeCurves,(BuiltInCategory)(-2008212)}},
            //DuctAccessory
            {BuiltInCategory.OST_DuctAccessory,new List<BuiltInCategory>{(BuiltInCategory)(-2008193),BuiltInCategory.OST_DuctCurves,BuiltInCategory.OST_FlexDuctCurves}},
            //ConduitFitting
            {BuiltInCategory.OST_ConduitFitting,new List<BuiltInCategory>{BuiltInCategory.OST_Conduit}},
            //CableTrayFitting
            {BuiltInCategory.OST_CableTrayFitting,new List<BuiltInCategory>{BuiltInCategory.OST_CableTray}}
        };

        /// <summary>
        /// This initializer reads HangerTypeCategoryRelation, so that field has to stay declared
        /// above it: static initializers run in text order, and otherwise the dictionary would
        /// still be null here.
        /// </summary>
        private static IEnumerable<DirectShapeHangerTypesGroup> _dsTypesGroups = GetDirectShapeTypeGroups();
        #endregion
        #region Internal Properties

        internal static IEnumerable<string> AllFamilies
        {
            get
            {
                // Every catalog type is created with the same group name, so this list has a
                // single entry.
                return _dsTypesGroups.SelectMany((DirectShapeHangerTypesGroup dsTypesGroup) => dsTypesGroup.Types).Select((DirectShapeHangerType type) => type.FamilyName).Distinct().ToList();
            }
        }

        internal static IEnumerable<BuiltInCategory> AllCategories
        {
            get
            {
                // Yields the four category values from HangerTypeCategoryRelation.
                return _dsTypesGroups.SelectMany((DirectShapeHangerTypesGroup dsTypesGroup)=> dsTypesGroup.Types).Select((DirectShapeHangerType type) => type.Category).Distinct().ToList();
            }
        }

        internal static ElementFilter DirectShapeHangerFilter
        {
            get
            {
                // Matches any element in the four hanger categories, whatever its class, so
                // callers that need only DirectShapes must filter further.
                return new LogicalOrFilter(new List<ElementFilter>
                {
                    new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory),
                    new ElementCategoryFilter(BuiltInCategory.OST_DuctAccessory),
                    new ElementCategoryFilter(BuiltInCategory.OST_ConduitFitting),
                    new ElementCategoryFilter(BuiltInCategory.OST_CableTrayFitting)
                });
            }
        }


        private static IEnumerable<DirectShapeHangerType> AllTypes
        {
            get
            {
                // Includes the types of every group, the INVALID kind among them, unlike
                // GetAllTypes.
                return _dsTypesGroups.SelectMany((DirectShapeHangerTypesGroup dsTypesGroup) => dsTypesGroup.Types).ToList();
            }
        }
        #endregion

        #region Public Methods

        public static void ProcessRevitTypeChange(DirectShape hanger)
        {
            HangerSettings currentHangerSetting = HangerParametersUtils.GetHangerProperties(hanger);
            HangerDocumentInfo documentInfo = HangerUtils.GetDocumentInfo(hanger, currentHangerSetting);
            // Resolves the stored MEP ids in the MEP document that GetDocumentInfo returns, which
            // is not necessarily the hanger's own document.
            List<Element> mepElements = currentHangerSetting.MepIds.Select((string pId) => documentInfo.MepDocument.GetElement(pId)).ToList();

            DirectShapeType currentType = hanger.Document.GetElement(hanger.GetTypeId()) as DirectShapeType;
            // When the first MEP element resolves, the expected type comes from the hanger shape
            // and that element's category. Otherwise it falls back to the hanger's current type,
            // so the comparison below matches and no warning appears.
            DirectShapeType correctType = (mepElements != null && mepElements.FirstOrDefault() != null) ? GetDirectShapeType(hanger.Document, currentHangerSetting.HangerShape, mepElements.FirstOrDefault().Category.BuiltInCategory) : GetDirectShapeType(hanger);

            // A mismatch only shows a warning dialog; nothing here changes or reverts the hanger's
            // type.
            if (currentType.Id.GetValue_Integer() != correctType.Id.GetValue_Integer())
            {
                BradeLiaMessageDlg.Show(Static.Constants.UI.DALRONO_POPUP_TITLE, Static.Constants.UI.TYPE_CAN_NOT_BE_CHANGED_HERE_PRIMARY_MESSAGE, Static.Constants.UI.WARNING_TITLE, Static.Constants.UI.TYPE_CAN_NOT_BE_CHANGED_HERE_SECONDARY_MESSAGE, null, Static.Constants.UI.OK_TEXT, TextAlignment.Center, null, null);
            }
        }


        public static void DefineTypesIfExists(Document document)
        {
            // Registers library definitions only for catalog types already present in the document
            // and never creates missing ones.
            AllTypes.ForEach((DirectShapeHangerType type) => 
            {
                DirectShapeType directShapeType = GetDirectShapeType(document, type.Name);
                if (directShapeType != null)
                {
                    createDefinition(directShapeType);
                }
            });
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Example: for hanger kind K and a pipe element, GetType picks "K-description - Pipe
        /// Accessory", because OST_PipeCurves is listed under OST_PipeAccessory. If the document
        /// lacks that type, GetAllTypes creates every missing catalog type, each in its own
        /// transaction, and the match is taken from its result.
        /// </summary>
        public static DirectShapeType GetDirectShapeType(Document document, HangerTypes hangerType, BuiltInCategory mepCategory)
        {
            DirectShapeHangerType dsType = GetType(hangerType, mepCategory);
            DirectShapeType directShapeType = GetDirectShapeType(document, dsType.Name);
            if (directShapeType == null)
            {
                directShapeType = GetAllTypes(document).FirstOrDefault((DirectShapeType t) => t.Name.Equals(dsType.Name));
            }
            return directShapeType;
        }
        public static DirectShapeType GetDirectShapeType(DirectShape directShape)
        {
            return directShape.Document.GetElement(directShape.TypeId) as DirectShapeType;
        }

        public static string GetUniqueId(this DirectShapeType directShapeType)
        {
            // Joins the name and the integer id with no separator, so a type "A - Pipe Accessory"
            // with id 1234 gives "A - Pipe Accessory1234".
            return directShapeType.Name + directShapeType.Id.GetValue_Integer();
        }

        public static HangerTypes GetHangerType(DirectShapeType directShapeType)
        {
            // Matches on exact type name and returns the kind of the first group that holds that
            // name.
            return _dsTypesGroups.FirstOrDefault(dsFam => dsFam.Types.Select(t => t.Name).Contains(directShapeType.Name)).HangerType;
        }

        private static void createDefinition(DirectShapeType directShapeType)
        {
            // Uses the unique id as the library key, which ties the definition to this element id.
            DirectShapeLibrary.GetDirectShapeLibrary(directShapeType.Document).AddDefinitionType(directShapeType.GetUniqueId(), directShapeType.Id);
        }

        private static DirectShapeHangerType GetType(HangerTypes hangerType, BuiltInCategory mepCategory)
        {
            // Types are searched in HangerTypeCategoryRelation order, so the first hanger category
            // whose support list contains mepCategory wins.
            return _dsTypesGroups.FirstOrDefault(dsFam => dsFam.HangerType == hangerType).Types.FirstOrDefault(dsType => _dsCatSupports[dsType.Category].Contains(mepCategory));
        }

        private static DirectShapeType GetDirectShapeType(Document doc, string hangerTypeName)
        {
            // Collects all DirectShapeTypes in the document on every call and compares names
            // exactly, with case sensitivity.
            IList<Element> allTypes = new FilteredElementCollector(doc).WhereElementIsElementType().OfClass(typeof(DirectShapeType)).ToElements();
            return allTypes.FirstOrDefault(e => e.Name.Equals(hangerTypeName)) as DirectShapeType;
        }

        private static List<DirectShapeHangerTypesGroup> GetDirectShapeTypeGroups()
        {
            string groupName = "BradeLia Hangers";
            List<DirectShapeHangerTypesGroup> groups = new List<DirectShapeHangerTypesGroup>();
            // Builds one group for every enum value, INVALID included.
            foreach (HangerTypes hangerFamily in Enum.GetValues(typeof(HangerTypes)))
            {
                string hangerTypeName = EnumExtensions.GetDescription(hangerFamily);
                List<DirectShapeHangerType> directShapeGroupTypes = new List<DirectShapeHangerType>();
                foreach (KeyValuePair<string, BuiltInCategory> item in HangerTypeCategoryRelation)
                {
                    // The type name is the kind's description, " - ", then the category label, and
                    // the family name is the shared group name.
                    directShapeGroupTypes.Add(new DirectShapeHangerType(hangerTypeName + " - " + item.Key, groupName, item.Value));
                }
                groups.Add(new DirectShapeHangerTypesGroup(hangerFamily, directShapeGroupTypes));
            }
            return groups;
        }

        private static List<DirectShapeType> GetAllTypes(Document document)
        {
            List<DirectShapeType> allTypes = new List<DirectShapeType>();
            foreach (DirectShapeHangerTypesGroup dsFam in _dsTypesGroups)
            {
                // INVALID groups are skipped, so no document types are ever created for them.
                if (dsFam.HangerType != HangerTypes.INVALID)
                {
                    foreach (DirectShapeHangerType type in dsFam.Types)
                    {
                        DirectShapeType directShapeType = GetDirectShapeType(document, type.Name);
                        if (directShapeType == null)
                        {
                            // A catalog type missing from the document is created here and then
                            // added to the list alongside the existing ones.
                            directShapeType = GetDirectShapeType(document, type);
                        }
                        allTypes.Add(directShapeType);
                    }
                }
            }
            return allTypes;
        }

        private static DirectShapeType GetDirectShapeType(Document document, DirectShapeHangerType directShapeHangerType)
        {
            DirectShapeType directShapeType = null;
            // Creation, family naming and library registration happen in one named transaction.
            // The lambda assigns the outer variable, which is read once WrapInTransaction returns.
            TransactionUtils.WrapInTransaction(document, () => 
            {
                directShapeType = DirectShapeType.Create(document, directShapeHangerType.Name, new ElementId(directShapeHangerType.Category));
                directShapeType.SetFamilyName(directShapeHangerType.FamilyName);
                createDefinition(directShapeType);
            }, Transactions.TYPE_CREATION_TRANSACTION);

            return directShapeType;
        }
        #endregion
    }
}
