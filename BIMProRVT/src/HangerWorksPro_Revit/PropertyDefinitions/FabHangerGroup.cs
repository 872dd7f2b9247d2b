/*
 * Reports the name of the fabrication service group that a fabrication hanger belongs to. It first
 * finds the hanger's service in its document, then looks up that service's group name.
 */
using HangerWorksPro.HangerSizing;
using BradeLia.Revit.Data;
using BradeLia;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.PropertyData.PropertyDefinitions;
namespace HangerWorksPro_Revit.PropertyDefinitions
{
    public class FabHangerGroup
    : FabHanger_PropDefinition<string>
    {
        public new const string Type = "FabHanger_Function_FabHangerGroup";

        #region Readable KeyDefinition

        public override string ReadPropertyValue(Element hanger, FabricationConfiguration prop)
        {
            var fabPart = hanger as FabricationPart;
            // Non-hangers yield an empty string.
            if (fabPart == null || !fabPart.IsAHanger()) { return string.Empty; }
            var service = FabricationParts.GetFabricationService(fabPart, hanger.Document);
            return FabricationParts.GetFabricationServiceGroupName(service, hanger.Document);
        }

        #endregion Readable KeyDefinition

        #region Constructors

        public FabHangerGroup()
            : base(
                new PropertyKey(Type, nameof(FabHangerGroup),
                    new List<string>()))
        {
        }

        #endregion Constructors
    }
}
