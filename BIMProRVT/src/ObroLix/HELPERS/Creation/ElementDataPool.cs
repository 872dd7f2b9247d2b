/*
 * Builds and holds one ItemDataSet per Revit element, reachable by Element, ElementId or integer
 * id value. The Include flags given at construction become an Options object. Its booleans decide
 * whether initialize fetches the document's fabrication configuration and part custom data before
 * creating the one PropertyDirector_Revit that every dataset of this pool shares. initialize also
 * fills a table giving each of the three input kinds a dataset factory and an id-string function.
 * Because those factories close over doc and the director, initialize must run after doc and
 * options are set and before any Populate call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Creation;
using BradeLia.Data;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementSets;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;

namespace ObroLix.HELPERS.Creation
{
    #region ElementDataPool

    /// <summary>
    /// A pool that creates and manages <see cref="BradeLia.Data.ItemDataSet"/> objects for Revit elements,
    /// element ids and integer element id values.
    /// </summary>
    internal class ElementDataPool : IObjectPool<BradeLia.Data.ItemDataSet>
    {
        #region ElementDataPoolOptions

        /// <summary>
        /// Reduces an Include flag combination to five read-only booleans, computed once in the
        /// constructor so later checks need no flag arithmetic.
        /// </summary>
        internal class Options
        {
            #region Properties
            internal bool IncludeCalculatedValueProperties { get; }
            internal bool IncludeClassProperties { get; }
            internal bool IncludeCustomData { get; }
            internal bool IncludeHangerCalculatedProperties { get; }
            internal bool IncludeParameters { get; }
            private List<Include> propertyTypesToInclude { get; }

            #endregion

            #region Constructors
            internal Options(Include includes)
            {
                // GetFlags splits the combined value into its individual set flags; the list is
                // kept only so includePropertyType can test membership.
                propertyTypesToInclude = includes.GetFlags().OfType<Include>().ToList();
                #region EvaluateProps

                // All is its own bit rather than the union of the others, so it is tested
                // separately and, when present, forces every boolean on. Example: All | Parameters
                // sets all five, while Parameters | ClassProperties sets only IncludeParameters
                // and IncludeClassProperties.
                var includeAll = includePropertyType(Include.All);

                IncludeCalculatedValueProperties = includeAll || includePropertyType(Include.CalculatedValueProperties);
                IncludeClassProperties = includeAll || includePropertyType(Include.ClassProperties);
                IncludeCustomData = includeAll || includePropertyType(Include.FabCustomData);
                IncludeHangerCalculatedProperties = includeAll || includePropertyType(Include.HangerCalculatedProperties);
                IncludeParameters = includeAll || includePropertyType(Include.Parameters);

                #endregion
            }
            #endregion

            #region Methods
            private bool includePropertyType(Include propType) => propertyTypesToInclude.Contains(propType);
            #endregion

        }

        #region option enums
        /// <summary>
        /// One bit per member, so several can be combined with | and passed as a single value to
        /// the pool constructor, where Options decodes them.
        /// </summary>
        [Flags]
        internal enum Include
        {
            None = 0,
            [Description("All")]
            All = 1 << 0,
            [Description("CalculatedValueProperties")]
            CalculatedValueProperties = 1 << 1,
            [Description("ClassProperties")]
            ClassProperties = 1 << 2,
            [Description("FabCustomData")]
            FabCustomData = 1 << 3,
            [Description("HangerCalculatedProperties")]
            HangerCalculatedProperties = 1 << 4,
            [Description("Parameters")]
            Parameters = 1 << 5
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Created in initialize and captured by the factories, so every dataset built by this pool
        /// receives the same director.
        /// </summary>
        private PropertyDirector_Revit propertyDirector { get; set; }

        internal Document doc { get; }
        private Options elementPoolOptions { get; }
        internal int Count => this.Objects.Count;


        #endregion

        #region Constructors
        /// <summary>
        /// Defaults to Include.All. doc and the options are assigned before initialize reads them,
        /// and Populate comes last because the factories it reaches use the director that
        /// initialize creates.
        /// </summary>
        internal ElementDataPool(Document doc, IEnumerable<Element> elements = null)
        {
            this.doc = doc;
            this.elementPoolOptions = new Options(Include.All);
            this.initialize();
            if (elements is not null) Populate(elements.ToList());
        }

        /// <summary>
        /// Same sequence as the default constructor, with the caller's flags carried through
        /// Options into initialize and the director.
        /// </summary>
        internal ElementDataPool(Document doc, Include includes, IEnumerable<Element> elements = null)
        {
            this.doc = doc;
            this.elementPoolOptions = new Options(includes);
            this.initialize();
            if (elements is not null) Populate(elements.ToList());
        }


        #endregion

        #region Methods

        /// <summary>
        /// Adds the assembly itself first, then, unless populateAssemblyMembers is false, each
        /// member by ElementId, so members go through the ElementId factory rather than the Element
        /// one.
        /// </summary>
        internal void Populate(AssemblyInstance assembly, bool populateAssemblyMembers = true)
        {
            this.GetElementDataSet(assembly);
            if (populateAssemblyMembers) Populate(assembly.GetMemberIds().ToList());
        }

        /// <summary>
        /// Called for its effect on the pool; the datasets returned by GetElementDataSet are
        /// discarded.
        /// </summary>
        internal void Populate(List<Element> elements)
        {
            elements.ForEach(x => this.GetElementDataSet(x));
        }

        internal void Populate(List<ElementId> elementIds)
        {
            elementIds.ForEach(elementId => this.GetElementDataSet(elementId));
        }

        /// <summary>
        /// Returns one dataset per input element, in input order.
        /// </summary>
        internal List<ItemDataSet> GetElementDataSets(List<Element> elements) => elements.Select(x => this.GetElementDataSet(x)).ToList();

        internal BradeLia.Data.ItemDataSet GetElementDataSet(Element element)
        {
            return Get(element);
        }

        internal BradeLia.Data.ItemDataSet GetElementDataSet(ElementId elementId)
        {
            return Get(elementId);
        }

        /// <summary>
        /// The int is boxed to object here and unboxed again by the int entry of the factory table.
        /// </summary>
        internal BradeLia.Data.ItemDataSet GetElementDataSet(int elementIdIntegerValue)
        {
            return Get(elementIdIntegerValue);
        }

        private void initialize()
        {
            // Fabrication lookups happen only when custom data was requested; otherwise both
            // values stay null and the director receives nulls. The ?. also yields null custom
            // data when GetFabricationConfiguration returns null.
            var fabConfig = elementPoolOptions.IncludeCustomData
                ? FabricationConfiguration.GetFabricationConfiguration(doc) : null;

            var allPartCustomData = elementPoolOptions.IncludeCustomData
                ? fabConfig?.GetAllPartCustomData_Safe() : null;

            propertyDirector = new PropertyDirector_Revit(doc, elementPoolOptions, fabConfig, allPartCustomData);
            #region IObjectGenerator idGetters
            // The Element factory builds its id string from the integer id value, while the
            // matching id function uses Id.ToString(). The ElementId and int factories resolve the
            // element through doc.GetElement before building the dataset.
            Func<object, ItemDataSet> getItemDataSet_Element = createElementItemDataSet;
            Func<object, string> getElementId_Element = (elem => (elem as Element).Id.ToString() );

            Func<object, ItemDataSet> getItemDataSet_ElementId = (elemId) => new ItemDataSet(propertyDirector, doc.GetElement(elemId as ElementId), elemId.ToString());
            Func<object, string> getElementId_ElementId = (elemId => (elemId as ElementId).ToString());

            // ElementIdUtils.New rebuilds an ElementId from the integer so doc can fetch the
            // element; the (int) cast requires the boxed argument to be exactly an int.
            Func<object, ItemDataSet> getItemDataSet_ElementId_IntValue = (elemIdInt) => new ItemDataSet(propertyDirector, doc.GetElement(ElementIdUtils.New((int)elemIdInt)), elemIdInt.ToString());
            Func<object, string> getElementId_ElementId_IntValue = (elemIdInt => ((int)elemIdInt).ToString());
            #endregion

            // Keyed by input type; each value pairs the dataset factory with the function that
            // gives that input's string id.
            _objectGeneratorIdGetters = new Dictionary<Type, (Func<object, ItemDataSet>, Func<object, string>)>
            {
                { typeof(Element), (getItemDataSet_Element, getElementId_Element) },
                { typeof(ElementId), (getItemDataSet_ElementId, getElementId_ElementId) },
                { typeof(int), (getItemDataSet_ElementId_IntValue, getElementId_ElementId_IntValue) }
            };
        }


        /// <summary>
        /// The distinct <see cref="ItemProperty"/> objects of all items in the pool.
        /// </summary>
        internal IEnumerable<ItemProperty> UniqueProperties => this.Objects.SelectMany(x => x.ItemProperties).Distinct();

        /// <summary>
        /// The copy reuses this pool's doc and Options instance and gets its own director and
        /// factory table from initialize. A Clone of every held dataset is then added straight to
        /// Objects rather than rebuilt through Get.
        /// </summary>
        internal ElementDataPool ClonePool()
        {
            var newPool = new ElementDataPool(this.doc, this.elementPoolOptions);
            this.Objects.ForEach(x => newPool.Objects.Add(x.Clone()));
            return newPool;
        }

        /// <summary>
        /// Used by ClonePool: takes an existing Options object instead of Include flags and
        /// populates nothing.
        /// </summary>
        private ElementDataPool(Document doc, Options options)
        {
            this.doc = doc;
            this.elementPoolOptions = options;
            initialize();
        }

        /// <summary>
        /// Factory for Element inputs. If the object is not an Element, the cast gives null and the
        /// ?. leaves the id string null as well.
        /// </summary>
        private ItemDataSet createElementItemDataSet(object elem) => new ItemDataSet(this.propertyDirector, elem as Element, (elem as Element)?.Id.GetValue_Integer().ToString());
        #endregion

    }
    #endregion
}
