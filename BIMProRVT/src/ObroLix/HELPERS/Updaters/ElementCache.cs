/*
 * Keeps, per document, a two-way map between element instance ids and their type ids. Instance
 * returns one cache per key, Add records or refreshes an instance's type link, and Remove drops an
 * id whether it was an instance or a type. Both return false instead of throwing on invalid ids or
 * any exception.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Updaters
{
 internal class ElementCache
 {
  static Dictionary<string, ElementCache> _instances = new Dictionary<string, ElementCache>();

  internal static ElementCache Instance(Document doc)
  {
   // The key is the path joined to the project information UniqueId; an existing cache is returned
   // as is, keeping the Document it was created with.
   string key = doc.PathName + doc.ProjectInformation.UniqueId;
   if (_instances.ContainsKey(key))
   {
    return _instances[key];
   }

   var newInstance = new ElementCache(doc);
   _instances.Add(key, newInstance);
   return newInstance;
  }

  public Document Document { get; set; }
  /// <summary>
  /// Both maps are updated together by Add and Remove, so each forward entry should have a matching
  /// entry in the reverse set.
  /// </summary>
  internal Dictionary<ElementId, HashSet<ElementId>> TypeIdToInstanceIdMappings = new Dictionary<ElementId, HashSet<ElementId>>();
  internal Dictionary<ElementId, ElementId> InstanceIdToTypeIdMappings = new Dictionary<ElementId, ElementId>();

  private ElementCache(Document doc)
  {
   Document = doc;
  }

  internal bool Add(ElementId elementInstanceId)
  {
   try
   {
    if (elementInstanceId == null ||
        elementInstanceId == ElementId.InvalidElementId)
    {
     return false;
    }
    var instance = Document.GetElement(elementInstanceId);
    if (instance == null || !instance.IsValidObject)
    {
     return false;
    }
    // Elements whose GetTypeId is invalid are not recorded at all.
    var typeId = instance.GetTypeId();
    if (typeId == null ||
        typeId == ElementId.InvalidElementId)
    {
     return false;
    }
    // Re-adding an instance overwrites its recorded type with the current one.
    if (InstanceIdToTypeIdMappings.ContainsKey(elementInstanceId))
    {
     if (InstanceIdToTypeIdMappings[elementInstanceId] != typeId)
     {
      InstanceIdToTypeIdMappings[elementInstanceId] = typeId;
     }
    }
    else
    {
     InstanceIdToTypeIdMappings.Add(elementInstanceId, typeId);
    }

    // Example: adding instance 12 of type 5 yields 12→5 and 5→{12}; a second Add of 12 leaves both
    // unchanged.
    if (TypeIdToInstanceIdMappings.ContainsKey(typeId))
    {
     if (!TypeIdToInstanceIdMappings[typeId].Contains(elementInstanceId))
     {
      TypeIdToInstanceIdMappings[typeId].Add(elementInstanceId);
     }
    }
    else
    {
     TypeIdToInstanceIdMappings.Add(typeId, new HashSet<ElementId>() { elementInstanceId });
    }
    return true;
   }
   catch (Exception) { }
   return false;
  }

  internal bool Remove(ElementId elementId)
  {
   try
   {
    if (elementId == null ||
        elementId == ElementId.InvalidElementId)
    {
     return false;
    }

    List<ElementId> instanceIdsOfType = new List<ElementId>();
    List<ElementId> elementTypeIds = new List<ElementId>();

    // The id is tried as an instance here and as a type below, since a deletion does not say which
    // it was.
    if (InstanceIdToTypeIdMappings.ContainsKey(elementId))
    {
     elementTypeIds.Add(InstanceIdToTypeIdMappings[elementId]);
     InstanceIdToTypeIdMappings.Remove(elementId);
    }

    if (TypeIdToInstanceIdMappings.ContainsKey(elementId))
    {
     instanceIdsOfType.AddRange(TypeIdToInstanceIdMappings[elementId]);
     TypeIdToInstanceIdMappings.Remove(elementId);
    }

    // For a removed type, drop the forward entry of every instance that still points to it.
    foreach (ElementId instanceId in instanceIdsOfType.Where(p => InstanceIdToTypeIdMappings.ContainsKey(p)))
    {
     if (InstanceIdToTypeIdMappings[instanceId] == elementId)
     {
      InstanceIdToTypeIdMappings.Remove(instanceId);
     }
    }

    // Example: removing 12 from 12→5 and 5→{12} clears the forward entry and leaves type 5 with an
    // empty set.
    foreach (ElementId typeId in elementTypeIds.Where(p => TypeIdToInstanceIdMappings.ContainsKey(p)))
    {
     if (TypeIdToInstanceIdMappings[typeId].Contains(elementId))
     {
      TypeIdToInstanceIdMappings[typeId].Remove(elementId);
     }
    }
    return true;
   }
   catch (Exception) { }
   return false;
  }
 }
}
