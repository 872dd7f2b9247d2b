/*
 * Content kinds: conduit bend, cut, joint and material, with None as the zero default.
 */
namespace ContentManager_Revit.BradeLiaFab.BIMItemBuilders;

public enum ContentType
{
    None,
    ConduitBend,
    Cut,
    Joint,
    Material
}
