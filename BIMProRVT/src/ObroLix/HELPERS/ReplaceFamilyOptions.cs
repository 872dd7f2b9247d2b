using Autodesk.Revit.DB;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Load options for DocUtils.ReplaceWithNewFamilies, which loads the families folder's files
    /// over the families of the same name already in the model.
    /// </summary>
    internal class ReplaceFamilyOptions : IFamilyLoadOptions
    {
    }
}
