/*
 * Groups definitions and element ids by form type in two dictionaries of sets. Add records both
 * under the definition's FormType, creating a set on first use. A duplicate entry within a form
 * type is stored only once.
 */
using System.Collections.Generic;

namespace BradeLia.Logging.Analytics
{
    public class FormTypeMap
    {
        private void AddEntry<T>(string formType, T entry, Dictionary<string, HashSet<T>> dict)
        {
            // The assignment expression stores a new empty set and also yields it, so value is the
            // stored set in both branches.
            var value = dict.ContainsKey(formType)
                ? dict[formType]
                : dict[formType] = new HashSet<T>();
            value.Add(entry);
        }

        /// <summary>
        /// A null FormType makes the dictionary lookup throw. Adding the same definition with
        /// several ids keeps one definition but each distinct id.
        /// </summary>
        public void Add(FormTypeMapperDefinition definition, int id)
        {
            AddEntry(definition.FormType, definition, MappedFormTypes);
            AddEntry(definition.FormType, id, MappedElements);
        }

        public Dictionary<string, HashSet<FormTypeMapperDefinition>> MappedFormTypes = new Dictionary<string, HashSet<FormTypeMapperDefinition>>();
        public Dictionary<string, HashSet<int>> MappedElements = new Dictionary<string, HashSet<int>>();

    }
}
