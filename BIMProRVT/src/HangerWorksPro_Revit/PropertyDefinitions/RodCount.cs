/*
 * Reports how many rods a fabrication hanger has, as given by its rod info.
 */
using HangerWorksPro.HangerSizing;
using BradeLia;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.PropertyData.PropertyDefinitions;
namespace HangerWorksPro_Revit.PropertyDefinitions
{
    public class RodCount
      : FabHanger_PropDefinition<int>
    {
        public new const string Type = "FabHanger_Function_RodCount";

        #region Readable KeyDefinition

        public override int ReadPropertyValue(Element hanger, FabricationConfiguration prop)
        {
            var fabPart = hanger as FabricationPart;
            // -1 marks an element that is not a fabrication hanger, keeping it distinct from a
            // real count of zero.
            if (fabPart == null || !fabPart.IsAHanger()) { return -1; }
            return fabPart.GetRodInfo().RodCount;           
        }

        #endregion Readable KeyDefinition

        #region Constructors

        public RodCount()
            : base(
                new PropertyKey(Type, nameof(RodCount),
                    new List<string>()))
        {
        }

        #endregion Constructors
    }
}
