using BradeLia.ViewModels;
using System.Collections.Generic;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// The rules of a settings dialog: a typed list kept in step with its
    /// <see cref="ObservableCollectionWithBase{T, TBase}.BaseCollection"/>, which the shared
    /// settings list box edits through <see cref="IBIMProSettingsRuleBase"/>.
    /// </summary>
    public class BIMProSettingsCollection<T> : ObservableCollectionWithBase<T, IBIMProSettingsRuleBase> where T : class, IBIMProSettingsRuleBase
    {
        public BIMProSettingsCollection() { }

        public BIMProSettingsCollection(IEnumerable<T> rules) : base(rules ?? new List<T>()) { }
    }
}
