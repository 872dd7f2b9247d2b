/*
 * Insulation insert settings: one overall choice, a list of InsulationInsert entries tagged for
 * Json.NET to ignore when null, and a lookup of the insert type for an MEP size.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeModel;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DirectShapeControl.Model.Hangers.Settings
{
    internal interface IInsulationInsertable
    {
        InsulationInsertsTypes InsulationInsert { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        List<InsulationInsert> InsulationInserts { get; set; }

        InsulationInsertsTypes GetInsulationInsert(double mepSize);
    }
}
