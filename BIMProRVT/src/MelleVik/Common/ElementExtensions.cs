/*
 * Adds two Element helpers: one reads an element's Location and, if that read throws, logs the
 * error and returns null; the other follows nested family instances up their SuperComponent chain
 * to the outermost host.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using System;

namespace MelleVik.Common
{
    public static class ElementExtensions
    {
        public static Location GetLocation(this Element e)
        {
            Location location = null;
            try
            {
                location = e.Location;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                location = null;
            }
            return location;
        }

        public static ElementId SuperComponentRootId(this Element e)
        {
            if (e is FamilyInstance familyInstance && familyInstance.SuperComponent is Element element)
            {
                ElementId rootId = ElementId.InvalidElementId;
                // Climbs until a host is not a family instance or has no host; for A nested in B
                // nested in C, A gives C's id.
                while (element != null)
                {
                    rootId = element.Id;
                    if (element is not FamilyInstance nestedFamilyInstance)
                    {
                        break;
                    }
                    element = nestedFamilyInstance.SuperComponent;
                }
                return rootId;
            }
            return ElementId.InvalidElementId;
        }
    }
}
