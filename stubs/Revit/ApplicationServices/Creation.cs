// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    /// <summary>Makes the application-level objects the plug-in asks for (Application.Create).</summary>
    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();

        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);

        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);

        public Options NewGeometryOptions() => new Options();
    }
}
