/*
 * Decides which Revit elements may be picked as MEP runs during interactive selection, and holds
 * the category lists and shape tests used for that. One shared instance serves all picks. Each
 * GetInstance overload first resets it through GetInstance(MepSystemShape) and then applies its
 * own shape, fitting, ID-range and rule-assignment settings, so callers fetch it just before each
 * pick. AllowReference resolves the clicked reference, following into linked documents when
 * allowed, and hands the element to AllowElement. AllowElement checks document, ID range,
 * category, rule assignment and shape in turn, and the static helpers classify elements as system
 * curves or fabrication parts, round or rectangular.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;
using Rules;
using Galrinix.Static;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;

namespace Galrinix.Revit.Filters
{
    class MepFilter : ISelectionFilter
    {
        /// <summary>
        /// Shared instance; the protected constructor limits creation to GetInstance and
        /// subclasses.
        /// </summary>
        private static MepFilter _instance = null;
        /// <summary>
        /// Element IDs as integers; an empty list means no ID restriction.
        /// </summary>
        private List<int> _selectRange;
        private MepSystemShape _systemType;
        private HangerRuleAssignment _hangerRuleAssignment;
        private bool _withFittings;

        public bool AllowLinkedModels { get; set; }     

        /// <summary>
        /// When set, only elements whose document matches it by path and project UniqueId pass (see
        /// IsAllowedBy).
        /// </summary>
        internal Document LimitedBy { get; set; }

        protected MepFilter() { }

        public static MepFilter GetInstance(MepSystemShape type)
        {
            if (_instance == null)
            {
                _instance = new MepFilter();
            }
            // These resets run on every request so settings from an earlier pick do not leak into
            // the next one; LimitedBy is not reset here.
            _instance.AllowLinkedModels = false;
            _instance._withFittings = false;
            _instance._selectRange = new List<int>();
            _instance._systemType = type;
            _instance._hangerRuleAssignment = HangerRuleAssignment.ANY;
            return _instance;
        }

        public static MepFilter GetInstance(HangerRuleAssignment hangerRuleAssignment, bool withFittings = false) 
        {
            // Same as the overload below, with no ID restriction.
            return GetInstance(hangerRuleAssignment, new List<int>(), withFittings);
        }

        public static MepFilter GetInstance(HangerRuleAssignment hangerRuleAssignment, IEnumerable<int> selectRange, bool withFittings = false) 
        {
            // The shape is set to ANY and the assignment is applied afterwards, because the
            // chained GetInstance(type) resets the assignment to ANY.
            _instance = GetInstance(MepSystemShape.ANY, selectRange, withFittings);
            _instance._hangerRuleAssignment = hangerRuleAssignment;
            return _instance;
        }

        public static MepFilter GetInstance(MepSystemShape type, IEnumerable<int> selectRange, bool withFittings = false)
        {
            // Resetting first clears earlier settings, then fittings and range are applied; ToList
            // copies the range, and a null range throws ArgumentNullException.
            MepFilter instance = GetInstance(type);
            instance._withFittings = withFittings;
            instance._selectRange = selectRange.ToList();
            return instance;
        }

        public static MepFilter GetInstance(MepSystemShape type, bool withFittings = false)
        {
            // Keeps the empty ID range left by the reset.
            MepFilter instance = GetInstance(type);
            instance._withFittings = withFittings;
            return instance;
        }

        public virtual bool AllowElement(Element element)
        {
            if (element == null)
            {
                return false;
            }
            // A link instance is accepted before the document check so that, with links allowed,
            // the pick can enter the link; AllowReference then tests the linked element itself.
            if (element is RevitLinkInstance && AllowLinkedModels)
            {
                return true;
            }
            if(!IsAllowedBy(element.Document))
            {
                return false;
            }
            // The null-category check comes before AllowAssignmentType because that method reads
            // element.Category.Name, and && short-circuits. Example: ID 42 with range {7, 42} and
            // ANY assignment passes through to the shape test.
            return (!_selectRange.Any() || _selectRange.Contains((element.Id).GetValue_Integer()))
                && element.Category != null && AllowAssignmentType(element) && IsMepSystem(element);
        }

        public virtual bool AllowReference(Reference refer, XYZ point)
        {
            // A missing application, UI document or document yields null, which AllowElement
            // rejects.
            Element element = BradeLia.Revit.Application.RevitRunTime.UiApp?.
                ActiveUIDocument?.Document?.GetElement(refer);
            if (element is RevitLinkInstance instance)
            {
                // If linked models are not allowed, or the reference has no linked element ID,
                // clicking a link is refused.
                if (AllowLinkedModels && refer.LinkedElementId != null)
                {
                    Document linkedDocument = instance.GetLinkDocument();
                    if(!IsAllowedBy(linkedDocument))
                    {
                        return false;
                    }
                    Element linkedElement = linkedDocument.GetElement(refer.LinkedElementId);
                    // The linked element goes through AllowElement, which checks its own document
                    // against LimitedBy again and returns false if the lookup gave null.
                    return AllowElement(linkedElement);
                }
                return false;
            }
            return AllowElement(element);
        }

        internal bool IsMepSystem(Element element)
        {
            // ANY and any other unlisted value fall to the default and accept either shape; None
            // rejects everything.
            switch(_systemType)
            {
                case MepSystemShape.ROUND:
                    return IsRoundMepSystem(element, _withFittings);
                case MepSystemShape.RECTANGLE:
                    return IsRectMepSystem(element, _withFittings);
                case MepSystemShape.None:
                    return false;
                default:
                    return IsRoundMepSystem(element, _withFittings) || IsRectMepSystem(element, _withFittings);
            }
        }

        internal bool AllowAssignmentType(Element element)
        {
            // Categories are matched by name in the element's own document. Any value other than
            // ANY that is not one of the dictionary's three keys makes the lookup throw
            // KeyNotFoundException.
            return _hangerRuleAssignment == HangerRuleAssignment.ANY ||
                SUPPORTED_GALRINIX_BY_ASSIGNMENT_TYPE[_hangerRuleAssignment].Any(cat => 
                element.Document.Settings.Categories.get_Item(cat).Name.Equals(element.Category.Name));
        }

        /// <summary>
        /// Angled means the element has an Angle parameter and exactly two end connectors; a null
        /// connector list counts as not angled.
        /// </summary>
        internal static bool IsAngled(Element element)
        {
            if (element.LookupParameter(Constants.Properties.ANGLE) != null)
            {
                IEnumerable<Connector> connectors = element.GetConnectorsByType(ConnectorType.End);
                if (connectors == null)
                {
                    return false;
                }
                return connectors.Count() == 2;
            }
            return false;
        }

        /// <summary>
        /// Fabrication parts go through the fabrication test, while system curves need a round
        /// connector.
        /// </summary>
        internal static bool IsRoundMepSystem(Element element, bool withFittings = false)
        {
            return IsFabricationRoundMep(element, withFittings) ||
                      (IsSystemMep(element) && Connectors.HasRoundConnectors(element));
        }

        internal static bool IsRectMepSystem(Element element, bool withFittings = false)
        {
            return IsFabricationRectMep(element, withFittings) || 
                    (IsSystemMep(element) && Connectors.HasRectConnector(element));
        }

        internal static bool IsMepWorkSystem(Element element, bool withFittings = false)
        {
            // With fittings, any fabrication part passes; without them, it must pass the work-part
            // test. System curves always pass.
            return (element is FabricationPart && (withFittings || isFabricationPartWork(element as FabricationPart, withFittings))) || IsSystemMep(element);
        }

        internal static bool IsFabricationRoundMep(Element element, bool withFittings = false)
        {
            if (element is FabricationPart fabricationPart)
            {
                // Without fittings, the part must be a straight run: a supported fabrication
                // category, not angled, two ends and, below, a location line. With fittings, only
                // the round connector test remains.
                if (withFittings || isFabricationPartWork(element as FabricationPart, withFittings))
                {
                    if (Connectors.HasRoundConnectors(element))
                    {
                        return withFittings || element.GetLocationCurveLine() != null;
                    }
                }
            }
            return false;
        }

        internal static bool IsFabricationRectMep(Element element, bool withFittings = false)
        {
            if (element is FabricationPart fabricationPart)
            {
                // Mirrors IsFabricationRoundMep, with a rectangular connector test instead.
                if (withFittings || isFabricationPartWork(element as FabricationPart, withFittings))
                {
                    if (Connectors.HasRectConnector(element))
                    {
                        return withFittings || element.GetLocationCurveLine() != null;
                    }
                }
            }
            return false;
        }

        internal static bool IsSystemMep(Element element)
        {
            // FlexDuct counts here although its category is not in SUPPORTED_SYSTEM_GALRINIX.
            return (element is Duct ||
                element is Pipe ||
                element is Conduit ||
                element is CableTray ||
                element is FlexDuct);
        }

        internal static bool IsNotSplitter(Element element)
        {
            // Requires exactly two end connectors; a tee with three ends, or a null connector
            // list, gives false.
            IEnumerable<Connector> connectors = element.GetConnectorsByType(ConnectorType.End);
            if(connectors == null)
            {
                return false;
            }
            return connectors.Count() == 2;
        }

        internal static bool IsPipeRefElement(Element element)
		{
            // Matches insulation and lining elements, which derive from InsulationLiningBase.
            return element is InsulationLiningBase;
		}
        
        public static readonly IEnumerable<BuiltInCategory> SUPPORTED_SYSTEM_GALRINIX = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_CableTray,
            BuiltInCategory.OST_PipeCurves,
        };

        public static readonly IEnumerable<BuiltInCategory> SUPPORTED_FAB_GALRINIX = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_FabricationDuctwork,
            BuiltInCategory.OST_FabricationPipework,
            BuiltInCategory.OST_FabricationContainment,
        };

        /// <summary>
        /// Static initializers run in textual order, so this must stay below the two lists it
        /// joins. It holds all seven categories, and ToList evaluates the union once.
        /// </summary>
        public static readonly IEnumerable<BuiltInCategory> SUPPORTED_GALRINIX = SUPPORTED_SYSTEM_GALRINIX.Union(SUPPORTED_FAB_GALRINIX).ToList();

        /// <summary>
        /// One category filter per supported MEP category, joined with OR.
        /// </summary>
        public static LogicalOrFilter CreateCategoryFilter()
        {
            return new LogicalOrFilter(SUPPORTED_GALRINIX.Select(cat => new ElementCategoryFilter(cat)).ToList<ElementFilter>());
        }

        public static readonly IEnumerable<BuiltInCategory> SIZE_TYPE_CHANGEABLE_GALRINIX = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_FabricationDuctwork,
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_FlexDuctCurves
        };

        /// <summary>
        /// Declared after its sources for the same reason. Removing fabrication ductwork and duct
        /// curves from the seven leaves conduit, cable tray, pipe curves, fabrication pipework and
        /// fabrication containment; flex duct is not in the supported list, so removing it changes
        /// nothing.
        /// </summary>
        public static readonly IEnumerable<BuiltInCategory> NOT_SIZE_TYPE_CHANGEABLE_GALRINIX = SUPPORTED_GALRINIX.Except(SIZE_TYPE_CHANGEABLE_GALRINIX).ToList();

        /// <summary>
        /// SINGLE and MUlTIPLE share the non-duct list, while DUCTS uses the duct list, which also
        /// holds flex duct.
        /// </summary>
        public static readonly Dictionary<HangerRuleAssignment, IEnumerable<BuiltInCategory>> SUPPORTED_GALRINIX_BY_ASSIGNMENT_TYPE = new Dictionary<HangerRuleAssignment, IEnumerable<BuiltInCategory>>
        {
            { HangerRuleAssignment.SINGLE, NOT_SIZE_TYPE_CHANGEABLE_GALRINIX },
            { HangerRuleAssignment.MUlTIPLE, NOT_SIZE_TYPE_CHANGEABLE_GALRINIX },
            { HangerRuleAssignment.DUCTS, SIZE_TYPE_CHANGEABLE_GALRINIX }
        };

        /// <summary>
        /// Wrapped read-only so the shared static list cannot be changed through this field.
        /// </summary>
        public static readonly ReadOnlyCollection<BuiltInCategory> CLAMPABLE_GALRINIX = 
            new ReadOnlyCollection<BuiltInCategory>(new List<BuiltInCategory>
        {
            BuiltInCategory.OST_FabricationPipework,
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_PipeCurves
        });


        public static readonly ReadOnlyCollection<BuiltInCategory> INSULATION_INSERTABLE_GALRINIX =
            new ReadOnlyCollection<BuiltInCategory>(new List<BuiltInCategory>
        {
            BuiltInCategory.OST_FabricationPipework,
            BuiltInCategory.OST_PipeCurves
        });

        /// <summary>
        /// Matches by category name in the part's document, then rejects angled parts and, unless
        /// fittings are allowed, parts without exactly two ends.
        /// </summary>
        private static bool isFabricationPartWork(FabricationPart fabricationPart, bool withFittings)
        {
            return SUPPORTED_FAB_GALRINIX.Any(cat =>
                fabricationPart.Document.Settings.Categories.get_Item(cat).Name.Equals(fabricationPart.Category.Name)) &&
                !IsAngled(fabricationPart) &&
                (withFittings || IsNotSplitter(fabricationPart));
        }

        private bool IsAllowedBy(Document document)
        {
            // Rejects a closed or otherwise invalid document before any property is read from it.
            if (!document.IsValidObject)
            {
                return false;
            }
            if (LimitedBy != null)
            {
                // Identity is the path and project UniqueId joined together, so a document passes
                // only when both parts match.
                string limitedByUniqueId = LimitedBy.PathName + LimitedBy.ProjectInformation.UniqueId;
                if (!(document.PathName + document.ProjectInformation.UniqueId).Equals(limitedByUniqueId))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
