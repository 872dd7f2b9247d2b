using ObroLix.HELPERS.Views;
using System.Collections.Generic;

namespace Tags.Model
{
    /// <summary>
    /// What the model offers the quick tag rules: the tag type names ("Family: Type") and the
    /// parameters of the elements in scope.
    /// </summary>
    public interface IQuickTagFormData
    {
        List<string> ModelTags { get; }
        List<PropertyView> ModelParameters { get; }
        bool TagExists(string tagName);
        bool ParameterExists(PropertyView view);
    }
}
