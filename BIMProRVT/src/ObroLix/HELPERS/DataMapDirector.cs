/*
 * Applies data-mapping rules to element data from a Revit document. Each rule narrows the given
 * data sets, optionally through a saved search, and reads source values per element set. It
 * combines them with the rule's Sum, Multiply or concatenation operator and writes the result into
 * the target properties inside a transaction. The constructor sorts the selected automation rules
 * tied to a command into a pre-command list and a post-command list. ProcessPreCommandAutomation
 * runs the pre-command rules and computes early values into PreCommandValues for post-command
 * rules that read pre-command data; ProcessPostCommandAutomation then writes those stored values
 * and runs the remaining post-command rules, so the pre-command call must come first on the same
 * instance. ProcessMap can also be called directly for a single rule.
 */
using DataMapper_Revit;
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Data;
using BradeLia.Extensions;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using SelectAllLike_Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static ObroLix.DrawingAndProductivity.DataMapperCommands;
using static ObroLix.DrawingAndProductivity.DataMapperOperator;

namespace ObroLix.HELPERS
{
    class DataMapDirector
    {
        //---------------------------------------------------------------------------------
        #region Private Constants
        //---------------------------------------------------------------------------------
        private const string NoValidPropertiesFlag = "##NoTextOrPropertyExistFlag##";
        #endregion Private Constants
        //---------------------------------------------------------------------------------
        #region Private Properties
        //---------------------------------------------------------------------------------
        private SettingsXML<SelectAllLikeSettings> SelectAllLikeSettings { get; }
        /// <summary>
        /// Reads the deserialized settings through the wrapper each time; the wrapper itself is
        /// kept because getElementsInSearch saves it back to XML.
        /// </summary>
        private SelectAllLikeSettings SearchSettings => SelectAllLikeSettings.XMLSettings;
        private DataMapperSettings DataMapperSettings { get; }
        /// <summary>
        /// The document that every transaction is opened on and every search runs against.
        /// </summary>
        private Autodesk.Revit.DB.Document Doc { get; }
        #endregion Private Properties
        //---------------------------------------------------------------------------------
        #region Internal Properties
        //---------------------------------------------------------------------------------
        internal DataMapperCommands AutomationCommand { get; }
        private List<DataMapperAutomationRule> PreCommand_AutomationRules { get; }
        private List<DataMapperAutomationRule> PostCommand_AutomationRules { get; }
        internal bool PreCommandRunRequired { get; }
        internal bool PostCommandRunRequired { get; }
        internal bool PreCommandValuesRequired { get; }
        /// <summary>
        /// Grows on every ProcessPreCommandValues call and is never cleared in this class, so
        /// repeated pre-command calls on one instance add more entries; at write time duplicates
        /// per element and key collapse to the first one.
        /// </summary>
        internal List<ItemProperty> PreCommandValues { get; } = new List<ItemProperty>();
        #endregion Internal Properties
        //---------------------------------------------------------------------------------
        #region Constructors
        //---------------------------------------------------------------------------------
        internal DataMapDirector(Autodesk.Revit.DB.Document doc, SettingsXML<SelectAllLikeSettings> selectAllLikeSettings, DataMapperSettings dataMapperSettings, DataMapperCommands automationCommand = DataMapperCommands.None)
        {
            Doc = doc;
            SelectAllLikeSettings = selectAllLikeSettings;
            DataMapperSettings = dataMapperSettings;
            AutomationCommand = automationCommand;
            // Both rule lists stay null when AutomationCommand is None, so every flag below is
            // false and the public hooks only pass their early checks. A rule enters a list only
            // if IsSelected and its RunsBeforeSelection or RunsAfterSelection contains the
            // command; a rule that lists the command in both runs at both points.
            PreCommand_AutomationRules = automationCommand != DataMapperCommands.None ? dataMapperSettings.AutomationRules.Where(x => x.IsSelected && x.RunsBeforeSelection.Any(y => y.Value == automationCommand)).ToList() : null;
            PostCommand_AutomationRules = automationCommand != DataMapperCommands.None ? dataMapperSettings.AutomationRules.Where(x => x.IsSelected && x.RunsAfterSelection.Any(y => y.Value == automationCommand)).ToList() : null;
            PreCommandRunRequired = PreCommand_AutomationRules != null && PreCommand_AutomationRules.Any();
            PostCommandRunRequired = PostCommand_AutomationRules != null && PostCommand_AutomationRules.Any();
            // True when at least one post-command rule takes its source data from the model as it
            // was before the command. Such values are computed in the pre-command hook and written
            // afterwards. This flag implies PostCommandRunRequired, because the post list must
            // then be non-empty.
            PreCommandValuesRequired = PostCommand_AutomationRules != null && PostCommand_AutomationRules.Any(x => !x.SourceDataUsesPostCommandValues);
        }
        #endregion Constructors
        //---------------------------------------------------------------------------------
        #region Internal Methods
        //---------------------------------------------------------------------------------
        internal void ProcessPreCommandValues(ElementDataPool pool, IEnumerable<Autodesk.Revit.DB.Element> elementsToProcess = null)
        {
            //Run Every time the action button is clicked. Will aggregate values for when the action is completed, IE Dynamo
            foreach (var rule in PostCommand_AutomationRules.Where(x => !x.SourceDataUsesPostCommandValues))
            {
                // Automation rules point to a DataMapperRule by ID; a dangling ID skips that rule
                // instead of failing.
                var dataMapperRule = getDataMapperRuleFromAutomationRule(rule);

                if (dataMapperRule == null)
                {
                    continue;
                }

                // With no element list the whole pool is evaluated, otherwise only the data sets
                // for the given elements.
                var rawElements = elementsToProcess == null ? pool.Objects : pool.GetElementDataSets(elementsToProcess.AsList());

                var applicableElements = applySelectAllSearch(dataMapperRule, rawElements);

                // Values are computed before the command changes the model, and clones of them are
                // stored for ProcessPostCommandAutomation to write.
                PreCommandValues.AddRange(getPropertiesToUpdateInModel(dataMapperRule, pool, applicableElements).Select(x => x.Clone() as ItemProperty));
            }
        }

        internal void ProcessPreCommandAutomation(ElementDataPool elementDataPool)
        {
            // Values are captured before any pre-command rule runs, so they reflect the model
            // before this hook writes anything.
            if (PreCommandValuesRequired)
            {
                ProcessPreCommandValues(elementDataPool, null);
            }

            if (!PreCommandRunRequired)
            {
                return;
            }

            processAutomationRules(PreCommand_AutomationRules, elementDataPool, elementDataPool.Objects);
        }

        internal void ProcessPreCommandAutomation(ElementDataPool elementDataPool, IEnumerable<Autodesk.Revit.DB.Element> elementsToProcess)
        {
            // A null or empty element list does nothing at all, unlike the pool-wide overload: no
            // values are captured and no rules are run.
            if (elementsToProcess == null || !elementsToProcess.Any())
            {
                return;
            }

            if (PreCommandValuesRequired)
            {
                ProcessPreCommandValues(elementDataPool, elementsToProcess);
            }

            if (!PreCommandRunRequired)
            {
                return;
            }

            processAutomationRules(PreCommand_AutomationRules, elementDataPool, elementDataPool.GetElementDataSets(elementsToProcess.AsList()));
        }

        internal void ProcessPostCommandAutomation(ElementDataPool elementDataPool)
        {
            process();

            void process()
            {
                // When pre-command values were captured, those stored values are written and only
                // the post-command rules that read post-command values are run here.
                if (PreCommandValuesRequired)
                {
                    // If the pre-command hook captured nothing, this write does nothing, because
                    // UpdatePropertiesInModel returns on an empty list.
                    wrapInTransaction(() => UpdatePropertiesInModel(PreCommandValues));
                    // Rules that read pre-command values are left out here, since their results
                    // were just written from the stored values.
                    processAutomationRules(PostCommand_AutomationRules.Where(x => x.SourceDataUsesPostCommandValues), elementDataPool, elementDataPool.Objects);
                    return;
                }

                // Reached only when no post rule relied on pre-command values, so the full
                // post-command list runs.
                if (!PostCommandRunRequired)
                {
                    return;
                }

                processAutomationRules(PostCommand_AutomationRules, elementDataPool, elementDataPool.Objects);
            }
        }

        internal void ProcessPostCommandAutomation(ElementDataPool elementDataPool, IEnumerable<Autodesk.Revit.DB.Element> elementsToProcess)
        {
            if (elementsToProcess == null || !elementsToProcess.Any())
            {
                return;
            }

            // Same rule as the overload without an element list: stored pre-command values are
            // written, then only rules that read post-command values are run.
            if (PreCommandValuesRequired)
            {
                wrapInTransaction(() => UpdatePropertiesInModel(PreCommandValues));
                processAutomationRules(PostCommand_AutomationRules.Where(x => x.SourceDataUsesPostCommandValues), elementDataPool, elementDataPool.GetElementDataSets(elementsToProcess.AsList()));
                return;
            }

            if (!PostCommandRunRequired)
            {
                return;
            }

            processAutomationRules(PostCommand_AutomationRules, elementDataPool, elementDataPool.GetElementDataSets(elementsToProcess.AsList()));
        }
        #endregion Internal Methods
        //---------------------------------------------------------------------------------
        #region Private Methods
        //---------------------------------------------------------------------------------
        private void processAutomationRules(IEnumerable<DataMapperAutomationRule> automationRules, ElementDataPool elementDataPool, IEnumerable<ItemDataSet> elementDatasToProcess, [CallerMemberName] string callingMethod = null)
        {
            var automationRulesToProcess = automationRules.AsList();
            var itemsToProcess = elementDatasToProcess.AsList();

            // No tracker or transaction is created when there are no rules or no items.
            if (automationRulesToProcess?.Count < 1 || itemsToProcess?.Count < 1)
            {
                return;
            }

            // CallerMemberName supplies the name of the public hook that called this method, so
            // results are reported under that hook; the description records the item count.
            var tracker = new ResultTracker(
                eventName: callingMethod.CamelCaseToTitleCase(),
                resultList: automationRulesToProcess,
                description: $"Number of elements processed: {itemsToProcess.Count()}");

            // One outer transaction covers all rules. Each ProcessMap call wraps its write again,
            // but the document is then already modifiable, so wrapInTransaction starts no nested
            // transaction and all rules share one commit.
            wrapInTransaction(() =>
            {
                using (tracker)
                {
                    processRules();
                }
            });

            void processRules()
            {
                foreach (var rule in automationRulesToProcess)
                {
                    var dataMapperRule = getDataMapperRuleFromAutomationRule(rule);

                    if (dataMapperRule == null)
                    {
                        continue;
                    }

                    // Rules run in list order over the same item list.
                    ProcessMap(dataMapperRule, elementDataPool, itemsToProcess);
                }
            }
        }

        private DataMapperRule getDataMapperRuleFromAutomationRule(DataMapperAutomationRule automationRule)
        {
            // Returns null when no DataMapperRule has the referenced ID; both callers skip such
            // rules.
            return DataMapperSettings.DataMapperRules.FirstOrDefault(x => x.ID == automationRule.DataMapperRuleID);
        }
        #endregion Private Methods
        //---------------------------------------------------------------------------------
        #region Internal Methods
        //---------------------------------------------------------------------------------
        internal void ProcessMap(DataMapperRule rule, ElementDataPool elementDataPool)
        {
            ProcessMap(rule, elementDataPool, elementDataPool.Objects);
        }

        internal void ProcessMap(DataMapperRule rule, ElementDataPool elementDataPool, IEnumerable<ItemDataSet> itemDatasToProcess)
        {
            var applicableElements = applySelectAllSearch(rule, itemDatasToProcess);

            var propertiesToUpdate = getPropertiesToUpdateInModel(rule, elementDataPool, applicableElements);

            // The search and the value computation run outside the transaction; only the write is
            // wrapped.
            wrapInTransaction(() => UpdatePropertiesInModel(propertiesToUpdate));
        }
        #endregion Internal Methods
        //---------------------------------------------------------------------------------
        #region Private Methods
        //---------------------------------------------------------------------------------
        private List<ItemDataSet> applySelectAllSearch(DataMapperRule rule, IEnumerable<ItemDataSet> elementData)
        {
            // Without a search the rule applies to every given data set; a new list is returned
            // either way.
            if (!rule.SearchSelected)
            {
                return elementData.ToList();
            }

            return getElementsInSearch(rule, elementData);
        }

        private List<ItemDataSet> getElementsInSearch(DataMapperRule rule, IEnumerable<ItemDataSet> elementData)
        {
            // A rule whose saved search is not found matches no elements, so that rule writes
            // nothing.
            var search = SearchSettings.Searches.FirstOrDefault(x => x != null && x.ID == rule.Search.SearchID);

            if (search == null)
            {
                return new List<ItemDataSet>();
            }

            var searcher = new SAL_Searcher(new ModelSearchData(Doc, elementData.Select(x => (x.Item as Autodesk.Revit.DB.Element).Id)));

            // Invalid IDs returned by the search are dropped, and the remaining IDs are compared
            // as integers.
            var searchElemIds = searcher
                .GetSearchCriteriaElementIds(search)
                .Where(x => x != Autodesk.Revit.DB.ElementId.InvalidElementId)
                .Select(x => x.GetValue_Integer());

            if (search.NoPropertyKeyUpdated)
            {
                SelectAllLikeSettings.SerializeToXML();
            }

            // Filtering the original data sets, rather than building new ones from the IDs, keeps
            // the result a subset of the input and in input order.
            return elementData.Where(x => searchElemIds.Contains((x.Item as Autodesk.Revit.DB.Element).Id.GetValue_Integer())).ToList();
        }

        private List<ItemProperty> getPropertiesToUpdateInModel(DataMapperRule rule, ElementDataPool elementDataPool, IEnumerable<ItemDataSet> elementData)
        {
            var propertiesToUpdate = new List<ItemProperty>();

            var elementDataList = elementData.ToList();

            // The rule's MapType groups the data into an update set, which is split into element
            // sets. Each element set gets one computed value, and that value is written to all of
            // its target properties.
            var updateSet = rule.MapType.GetUpdateSets(elementDataList, elementDataPool);

            foreach (var elementSet in updateSet.SplitIntoElementSets())
            {
                var targetProperties = getTargetProperties(rule, elementDataPool, updateSet, elementSet);

                // Element sets with no target property are skipped before any source value is
                // computed.
                if (targetProperties.Count < 1)
                {
                    continue;
                }

                //hack until single targets are convereted into list
                var useDisplayValues = rule.Operator == Concat && targetProperties.All(x => x.IsString);

                // Display values are read only for Concat into all-string targets; in every other
                // case raw model values feed the operator.
                var updateValue = getUpdateValue(rule, elementDataPool, updateSet, elementSet, useDisplayValues);

                // Null means the operator gave no result, for example Sum over a non-numeric
                // source, so the targets are left alone. Concat never returns null: with no usable
                // source values it writes an empty string.
                if (updateValue == null)
                {
                    continue;
                }

                targetProperties.ForEach(prop => prop.Value = updateValue);

                propertiesToUpdate.AddRange(targetProperties);
            }

            return propertiesToUpdate;
        }

        private static List<ItemProperty> getTargetProperties(DataMapperRule rule, ElementDataPool elementDataPool, UpdateSet updateSet, BradeLia.Revit.ElementSets.IElementSet elementSet)
        {
            // Targets are the properties with rule.Target.Key found on the TargetComponent
            // elements of this element set.
            return updateSet.GetElementsByComponent(elementSet, rule.TargetComponent)
                .ToItemDataSets(elementDataPool)
                .AsList()
                .GetProperties(rule.Target.Key)
                .ToList();
        }

        private object getUpdateValue(DataMapperRule rule, ElementDataPool elementDataPool, UpdateSet updateSet, BradeLia.Revit.ElementSets.IElementSet elementSet, bool useDisplayValues)
        {
            // The operator is applied twice: first per source element over its ordered source
            // items, then across elements. With Sum, elements giving 2+3 and 4 yield 5 and 4, then
            // 9. Flagged elements are removed. An invalid element yields null, which is kept; it
            // makes Sum or Multiply return null, while concatenation drops it.
            var propertyAndTextValues = updateSet
                .GetElementsByComponent(elementSet, rule.SourceComponent)
                .ToItemDataSets(elementDataPool)
                .AsList()
                .Select(x => getItemDataSetValue_ByRule(x, rule, useDisplayValues))
                .Where(x => x?.ToString() != NoValidPropertiesFlag)
                .ToList();

            return computeOperatorValue(propertyAndTextValues, rule);
        }

        private object getItemDataSetValue_ByRule(ItemDataSet itemDataSet, DataMapperRule rule, bool useDisplayValues)
        {
            if ((itemDataSet.Item as Autodesk.Revit.DB.Element).Id == Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                return null;
            }

            var values = getPropertyValues(itemDataSet, rule, useDisplayValues);

            // The flag is returned instead of null so getUpdateValue can drop elements with
            // nothing to contribute; null stays reserved for invalid elements.
            if (values.Count == 0)
            {
                return NoValidPropertiesFlag;
            }

            return computeOperatorValue(values, rule);
        }

        private List<object> getPropertyValues(ItemDataSet itemDataSet, DataMapperRule rule, bool useDisplayValues)
        {
            var values = new List<object>();

            // Source items are read by Order. Text entries are always added as they are, so a rule
            // with any text entry never yields an empty list.
            foreach (var item in rule.SourceItems.OrderBy(x => x.Order))
            {
                if (item.IsTextEntry)
                {
                    values.Add(item.TextEntryValue);
                    continue;
                }

                var itemProperty = itemDataSet.GetProperty(item.Property.Key);

                // A source property the element lacks is skipped, and the value is built from the
                // remaining items.
                if (itemProperty != null)
                {
                    var propertyValue = useDisplayValues ? itemProperty.GetModelDisplayValue() : itemProperty.GetModelValue();
                    values.Add(propertyValue);
                }
            }

            return values;
        }

        private object computeOperatorValue(List<object> values, DataMapperRule rule)
        {
            // Any operator other than Sum and Multiply, including Concat and None, concatenates.
            switch (rule.Operator)
            {
                case Sum:
                    return sumValues(values);

                case Multiply:
                    return multiplyValues(values);

                case DataMapperOperator.None:
                default:
                    return concatValues(values, rule);
            }
        }

        private double? sumValues(List<object> values)
        {
            var numericValues = getNumericValues(values);

            // Null when the list is empty or any value fails to parse, so a single non-numeric
            // value voids the whole sum: 2 and 3.5 give 5.5, while 2 and x give null.
            if (numericValues == null || numericValues.Count == 0)
            {
                return null;
            }

            return numericValues.Sum();
        }

        private double? multiplyValues(List<object> values)
        {
            var numericValues = getNumericValues(values);

            if (numericValues == null || numericValues.Count == 0)
            {
                return null;
            }

            // The product of all values, with a single value returning itself; for example 2, 3
            // and 4 give 24.
            return numericValues.Aggregate((current, product) => current * product);
        }

        private List<double> getNumericValues(List<object> objects)
        {
            var numericValues = new List<double>();

            foreach (var v in objects)
            {
                // Values are parsed from their ToString text, and double.TryParse uses the current
                // culture by default, so decimal separators follow the user's locale.
                if (double.TryParse(v?.ToString(), out double value))
                {
                    numericValues.Add(value);
                }
                else
                {
                    // The first value that does not parse, null included, aborts the whole list
                    // instead of being skipped.
                    return null;
                }
            }

            return numericValues;
        }

        private string concatValues(List<object> values, DataMapperRule rule)
        {
            // Nulls and values whose text is empty are dropped before joining.
            var filteredValues = values.Where(x => !string.IsNullOrEmpty(x?.ToString()));

            // Distinct uses the objects' default equality, not their text. For example, A, empty,
            // A, B with distinct and delimiter ; give A;B.
            var filteredAndUniqueValues = rule.UseDistinctValues ? filteredValues.Distinct() : filteredValues;

            // With nothing left this returns an empty string, not null, so the targets are set to
            // empty text.
            return string.Join(rule.Delimiter, filteredAndUniqueValues);
        }
        #endregion Private Methods
        //---------------------------------------------------------------------------------
        #region Update Model Methods
        //---------------------------------------------------------------------------------
        private void UpdatePropertiesInModel(List<ItemProperty> propertiesToUpdate)
        {
            if (propertiesToUpdate == null || propertiesToUpdate.Count < 1)
            {
                return;
            }

            try
            {
                // Only the first property for each key and element integer ID is written, so when
                // a target shows up in several element sets or in repeated captures, the earliest
                // value wins. Properties whose SourceObject is not an Element share a null ID and
                // collapse per key.
                foreach(var item in propertiesToUpdate.GroupBy(x => new {x.Key, ElementId = (x.SourceObject as Autodesk.Revit.DB.Element)?.Id.GetValue_Integer()}).Select(x => x.First()))
                {
                    item.SetModelValue();
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining writes and is logged, not rethrown, so the
                // enclosing transaction still commits the writes made before it.
                Log.Instance.Error(ex);
            }
        }
        #endregion Update Model Methods
        //---------------------------------------------------------------------------------
        #region Private Methods
        //---------------------------------------------------------------------------------
        private void wrapInTransaction(Action action)
        {
            // The using block disposes the transaction on every path out.
            using (var t = new Autodesk.Revit.DB.Transaction(Doc, "Map Data"))
            {
                try
                {
                    // A transaction is started only if the document is not already modifiable, so
                    // a call made inside another transaction joins that transaction instead of
                    // nesting; commit and rollback are then left to its owner.
                    if (!Doc.IsModifiable)
                    {
                        t.Start();
                    }

                    action.Invoke();

                    if (t.HasStarted())
                    {
                        t.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // Rollback happens only for a transaction this call started. The exception is
                    // logged and not rethrown, so callers carry on as if the action had finished.
                    if (t.HasStarted())
                    {
                        t.RollBack();
                    }

                    Log.Instance.Error(ex);
                }
            }
        }
        #endregion Private Methods
        //---------------------------------------------------------------------------------
    }
}
