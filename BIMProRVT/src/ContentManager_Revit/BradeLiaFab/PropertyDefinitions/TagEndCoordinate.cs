/*
 * Produces one coordinate entry for the element's center. The element's form type, identified from
 * the element and its Revit element type, is passed to GetCenter to locate the center. The entry
 * is labelled "Center" with the Center end type. Its description names the shape and domain of the
 * first connector in id order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Common.Constants;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class TagEndCoordinate : BradeLiaFab_PropertyDefinition<CoordinateModel>
    {
        public const System.String Type = "BradeLiaFabProperty_TagEndCoordinate";
        public TagEndCoordinate() : base(new PropertyKey("BradeLiaFabProperty_TagEndCoordinate", "TagEndCoordinate", new List<string>()))
        {
        }

        public override CoordinateModel ReadPropertyValue(Element source, Element prop)
        {
            var formType=ElementIdentification.GetFormType(source, ElementIdentification.GetRevitElementType(source), false);
            var center = source.GetCenter(formType);
            var connector = source.GetConnectorsSortedById().FirstOrDefault();
            // An element without connectors gets an empty description, but its center entry is
            // still returned.
            var description = connector == null ? string.Empty : $"{connector.Shape.GetDescription()} - {connector.Domain.ToString()}";
            return new CoordinateModel_Revit(center, "Center", description,
                "Center", EndTypeIds.Center);
        }
    }
}
