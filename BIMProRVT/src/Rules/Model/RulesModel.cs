/*
 * Abstract base for a named rules set tied to a fabrication category and a service list, holding
 * rules and parameter rules that derived types must clone.
 */
using BradeLia.Revit.FabricationServices;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Rules.Model
{
    public abstract class RulesModel<T>
    {
        public string Name { get; set; } = string.Empty;
        public FabCategory Category { get; set; }
        public List<FabService> Services { get; set; } = new List<FabService>();

        /// <summary>
        /// Both rule lists are excluded from JSON, so only the name, category, services and
        /// selection-mode flag are serialized.
        /// </summary>
        [JsonIgnore]
        public virtual List<Rule<T>> Rules { get; set; } = new List<Rule<T>>();

        [JsonIgnore]
        public virtual List<ParametersRules<T>> ParametersRules { get; set; } = new List<ParametersRules<T>>();
        public bool IsSelectionModeEnabled { get; set; }

        public RulesModel(string name, FabCategory category, List<FabService> services, List<Rule<T>> rules, List<ParametersRules<T>> parametersRules)
        {
            Name = name;
            Category = category;
            // The constructor replaces the default empty lists with the arguments as given, so
            // null arguments leave null lists.
            Services = services;
            Rules = rules;
            this.ParametersRules = parametersRules;
        }

        public RulesModel()
        {

        }

        public abstract RulesModel<T> Clone();
    }
}
