/*
 * Pairs a default property definition with a parameter definition and marks whether the property
 * is user facing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace ContentManager_Revit.BradeLiaFab;

public interface IMSuiteFabProperty
{
    IElementPropertyDefinition DefaultProperty { get; }
    IElementPropertyDefinition Parameter { get; }
    bool IsUserFacing { get; }
}
