/*
 * Supplies the fixed choices for the general settings form: a hard-coded list of material names
 * and a description map keyed by OffsetFormType. ServiceDefinitions has a public setter, and the
 * constructor leaves it null. A private helper builds three sample service definitions with fixed
 * IDs.
 */
using HangerWorksPro.Spacing;
using HangerWorksPro.ViewModels;
using BradeLia.ViewModels;
using System.Collections.Generic;
using HangerWorksPro.Settings;
using System;
using BradeLia.Net.Extensions.Primitives;

namespace HangerWorksPro.FormData
{
    /// <summary>
    /// Options shown on the general settings form.
    /// </summary>
    public class SettingsFormData : IViewModel
    {
        public List<string> MaterialOptions { get; }
        public Dictionary<OffsetFormType, string> OffsetOptions { get; }
        /// <summary>
        /// Nothing in this class assigns or reads it; it stays null until it is set from outside.
        /// </summary>
        public ViewModelCollection<ServiceDefinition_ViewModel, ServiceDefinition_Settings> ServiceDefinitions { get; set; }
        /// <summary>
        /// Only the material and offset options are filled here.
        /// </summary>
        internal SettingsFormData(ISettingsFormData formData)
        {
            MaterialOptions = getMaterialOptions();
            // Keyed by the enum value, so a chosen entry gives the OffsetFormType directly.
            OffsetOptions = EnumExtensions.GetDescriptionMap<OffsetFormType>();
        }
        private List<string> getMaterialOptions()
        {
            return new List<string>()
            {
                "Copper Type L",
                "Copper Type M",
                "CPV Schedule 40",
                "CPV Schedule 80",
                "Malleable Iron Class 150",
                "PVC Schedule 40",
                "PVC Schedule 80",
                "Stainless Steel Schedule 55",
                "Steel Schedule 5",
                "Steel Schedule STD",
                "Steel Schedule XS",
            };
        }

        /// <summary>
        /// Each sample service has a fixed ID, so repeated builds give identical definitions.
        /// </summary>
        private List<ServiceDefinition_Settings> buildSampleServiceDefinitions()
        {
            // Fill weights are kept as the strings "0.5", "3" and "2", exactly as written here.
            ServiceDefinition_Settings airDef = new ServiceDefinition_Settings() { ID = new Guid("5aacd6ca-ea22-4915-a1a8-f44bbebae187"), Name = "Air", FillWeight = "0.5" };
            ServiceDefinition_Settings coldWaterDef = new ServiceDefinition_Settings() { ID = new Guid("9f62b37b-56c2-4632-b0c4-296d8ea4f399"), Name = "Cold Water", FillWeight = "3" };
            ServiceDefinition_Settings hotWaterDef = new ServiceDefinition_Settings() { ID = new Guid("2064d334-ce7f-427e-bbb7-aa0552b6b117"), Name = "Hot Water", FillWeight = "2" };
            return new List<ServiceDefinition_Settings>()
            {
                airDef, coldWaterDef, hotWaterDef
            };
        }
    }
}
