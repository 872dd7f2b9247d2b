using ObroLix.HELPERS.Views;
using SelectAllLike.Model;
using System.Collections.Generic;

namespace Tags.Model
{
    /// <summary>
    /// What the quick tag views ask of the host: the model's data, the search form data, placing
    /// the tags of rules, importing a saved search and the parameters of the elements a search
    /// finds.
    /// </summary>
    public interface IQuickTagInteractionController
    {
        IQuickTagFormData QuickTagFormData { get; }
        ISelectAllLike_FormData SALFormData { get; }
        void PlaceTags(List<QuickTagRule> rules);
        Search ImportSearch();
        List<PropertyView> GetParametersBySearch(Search search);
    }
}
