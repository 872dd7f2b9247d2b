/*
 * Records one Revit transaction's operation, name and the unique-id strings of elements added,
 * modified and removed, and converts it to and from JSON. The private constructor is the JSON
 * constructor, so deserializing starts with a fresh Guid and empty lists, and Json.NET then
 * overwrites them, Id included, through the private setters marked JsonProperty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Application
{
    public class TransactionData
    {
        // use a Guid due to some newly opened Revit document have overlapping transaction IDs
        [JsonProperty] public Guid Id { get; private set; }
        [JsonProperty] public string Operation { get; private set; }
        [JsonProperty] public string Name { get; private set; }
        [JsonProperty] public List<string> AddedUniqueIdElementInfos { get; private set; }
        [JsonProperty] public List<string> ModifiedUniqueIdElementInfos { get; private set; }
        [JsonProperty] public List<string> RemovedUniqueIdElementInfos { get; private set; }

        [JsonConstructor]
        private TransactionData()
        {
            Id = Guid.NewGuid();
            AddedUniqueIdElementInfos = new List<string>();
            ModifiedUniqueIdElementInfos = new List<string>();
            RemovedUniqueIdElementInfos = new List<string>();
        }

        internal TransactionData(
            string operation,
            string name,
            IEnumerable<string> addedUniqueIds,
            IEnumerable<string> modifiedUniqueIds,
            IEnumerable<string> removedUniqueIds)
            : this()
        {
            Operation = operation;
            Name = name;
            // Each sequence is copied into its own list here, so later changes to the caller's
            // collections don't show in the record; a null sequence throws.
            AddedUniqueIdElementInfos = addedUniqueIds.ToList();
            ModifiedUniqueIdElementInfos = modifiedUniqueIds.ToList();
            RemovedUniqueIdElementInfos = removedUniqueIds.ToList();
        }

        internal string SerializeOneToJSON()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static TransactionData DeserializeOneFromJSON(string json)
        {
            return JsonConvert.DeserializeObject<TransactionData>(json);
        }
    }
}
