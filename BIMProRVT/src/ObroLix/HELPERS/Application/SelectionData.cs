/*
 * Holds element unique-id strings for a selection and serializes one instance or a list of them to
 * JSON with Json.NET. The internal constructor keeps the list it is given instead of copying it,
 * replacing the empty list the default constructor made.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObroLix.HELPERS.Application
{
    public class SelectionData
    {
        public List<string> SelectedUniqueIdElementInfos { get; private set; }

        public SelectionData()
        {
            SelectedUniqueIdElementInfos = new List<string>();
        }

        internal SelectionData(List<string> selectedUniqueIdElementInfos)
            : this()
        {
            SelectedUniqueIdElementInfos = selectedUniqueIdElementInfos;
        }

        internal string SerializeOneToJSON()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static string SerializeManyToJSON(List<SelectionData> selectionDatas)
        {
            return JsonConvert.SerializeObject(selectionDatas);
        }
    }
}
