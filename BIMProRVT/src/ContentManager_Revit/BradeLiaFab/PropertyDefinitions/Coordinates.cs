/*
 * Collects an element's coordinates as a list. It wraps the Revit element in a wrapper built with
 * a fresh element pool for the element's document, then takes the wrapper's center and its
 * connector data.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Common.Enumerations;
using BradeLia.PropertyData.PropertyDefinitions;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class Coordinates : BradeLiaFab_PropertyDefinition<List<CoordinateModel>>
    {
        public const System.String Type = "BradeLiaFabProperty_Coordinates";
        public Coordinates() : base(new PropertyKey("BradeLiaFabProperty_Coordinates", "Coordinates", new List<string>()))
        {
        }

        public override List<CoordinateModel> ReadPropertyValue(Element source, Element prop)
        {
            var coordinates = new List<CoordinateModel>();
            var pool = new BIMProElementPool(source.Document);
            var element = BIMProElement_Revit.Create(source, pool);
            // The center goes first and is skipped when absent. An element with no center yields
            // only its connector entries, which may leave the list empty.
            if (element.Center != null)
            {
                coordinates.Add(element.Center);
            }
            element.ConnectorDatas.ForEach(x => coordinates.Add(x));
            return coordinates;
        }
    }
}
