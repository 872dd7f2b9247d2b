/*
 * Gives a service name read from the item's properties, falling back to an empty string, never
 * null.
 */
using BradeLia.Data;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using BradeLia.Revit.Extensions;

namespace BradeLia.Revit.ElementData
{
    internal class Service_Revit : IService
    {
        public string Name { get; }

        public Weight FillWeight { get; }

        internal Service_Revit(ItemDataSet item)
        {
            // Fabrication parts use the text of the service-name property's raw value; every other
            // item uses the display value of the pipe schedule type.
            string name = item.Item is Autodesk.Revit.DB.FabricationPart ? item.GetProperty(KeyDefs.Class.FabPart.ServiceName)?.Value?.ToString() ?? "" :                 
                item.GetProperty(KeyDefs.BuiltInRevit.ScheduleType_Pipe)?.DisplayValue ?? string.Empty;

            Name = name;
        }
    }
}
