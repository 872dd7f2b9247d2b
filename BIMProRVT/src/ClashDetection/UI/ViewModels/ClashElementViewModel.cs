/*
 * View model for one clashing element, built from a ClashElementModel and turned back into a fresh
 * model on demand. It adds a case-insensitive search over the element's name and type.
 */
using ClashDetection.UI.Models;
using ClashDetection.UI.Utils;
using BradeLia.ViewModels;
using System;

namespace ClashDetection.UI.ViewModels
{
    public class ClashElementViewModel : IViewModel, ViewModel<ClashElementModel>
    {
        #region Properties

        /// <summary>
        /// Each read builds a new model from the current values, so changes to the returned object
        /// never flow back into this view model.
        /// </summary>
        public ClashElementModel Model => new ClashElementModel() { UniqueId = UniqueId, LinkUniqueId = LinkUniqueId, Name = Name, Type = Type, Status = Status };

        public string UniqueId { get; set; }

        public string LinkUniqueId { get; set; }

        public string Name
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        public string Type
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        public ClashElementStatus Status
        {
            get { return Get("Status", null, ClashElementStatus.Normal); }
            set { SetNotify(value); }
        }

        #endregion Properties

        /// <summary>
        /// The chained constructor sets Status to Normal. The model's own status then overwrites
        /// it. A null model throws before either constructor body runs.
        /// </summary>
        public ClashElementViewModel(ClashElementModel model) : this(model.Name, model.Type)
        {
            UniqueId = model.UniqueId;
            LinkUniqueId = model.LinkUniqueId;
            Status = model.Status;
        }

        public ClashElementViewModel(string name, string type)
        {
            Name = name;
            Type = type;
            Status = ClashElementStatus.Normal;
        }

        public virtual bool MatchSearch(string searchText)
        {
            // Matches a case-insensitive substring of Name or of Type, skipping either one when it
            // is null. For example, "duct" matches Type "Round Duct". An empty search text matches
            // any element with a non-null name or type. A null search text throws.
            return (Name != null && Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                   (Type != null && Type.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
