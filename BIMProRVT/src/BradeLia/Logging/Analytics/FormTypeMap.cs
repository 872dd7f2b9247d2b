/*
 * Groups mapper definitions and element ids by form type, each kept in its own dictionary of sets.
 * One Add records both under the definition's FormType, and because the values are sets, a
 * repeated entry is stored only once per form type.
 */
using System.Collections.Generic;

namespace BradeLia.Logging.Analytics
{
    public class FormTypeMap
    {
        public Dictionary<string, HashSet<FormTypeMapperDefinition>> MappedFormTypes = new Dictionary<string, HashSet<FormTypeMapperDefinition>>();
        public Dictionary<string, HashSet<int>> MappedElements = new Dictionary<string, HashSet<int>>();

        private void AddEntry<T>(string formType, T entry, Dictionary<string, HashSet<T>> dict)
        {
            // The set is created the first time a form type is seen.
            if (!dict.ContainsKey(formType))
            {
                dict[formType] = new HashSet<T>();
            }
            dict[formType].Add(entry);
        }

        public void Add(FormTypeMapperDefinition definition, int id)
        {
            AddEntry(definition.FormType, definition, MappedFormTypes);
            AddEntry(definition.FormType, id, MappedElements);
        }
    }


}
