/*
 * Wraps one ClashCategoryGroup for a selectable list, exposing it with a display name and a
 * selection flag that starts checked.
 */
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using ClashDetection.UI.Utils;

namespace ClashDetection.UI.ViewModels
{
    public class ClashCategoryGroupViewModel : IViewModel
    {
        #region Properties

        public ClashCategoryGroup Group { get; private set; }

        public string GroupName { get; private set; }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        #endregion

        #region Constructor

        public ClashCategoryGroupViewModel(ClashCategoryGroup group)
        {
            this.Group = group;
            // Uses the group's description text and falls back to its ToString text when
            // GetDescription returns null.
            this.GroupName = group.GetDescription() ?? group.ToString();

            // Goes through SetNotify, so a bound list sees every new group as selected.
            this.IsSelected = true;
        }

        #endregion
    }
}
