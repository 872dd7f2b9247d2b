/*
 * Wraps one saved search as a bindable item that carries its ID, name, criteria description and an
 * existence flag. Each setter raises change notifications, and the name and existence setters also
 * refresh the computed tooltip. Instances can be built from raw values or from a model Search,
 * whose description comes from Search_ViewModel.GetSearchCriteriaDisplay. The two UpdateFrom
 * overloads copy fields in from another view or a model Search and report whether anything they
 * compare changed. Equality rests on SearchID alone.
 */
using SelectAllLike.Model;
using SelectAllLike.ViewModel;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SelectAllLike.ExternalCommandIntegration
{
    public class SelectAllLikeSearchView : INotifyPropertyChanged
    {
        private Guid searchID;
        private string searchName;
        private string searchDescription;
        private bool searchExists;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// ID of EXISTING search
        /// </summary>
        public Guid SearchID
        {
            get
            {
                return searchID;
            }
            set
            {
                searchID = value;
                this.OnPropertyChanged(nameof(SearchID));
            }
        }

        public string SearchName
        {
            get
            {
                return searchName;
            }
            set
            {
                // SearchTooltip is derived from SearchName, so a name change must also notify
                // SearchTooltip or bound tooltips go stale.
                searchName = value;
                OnPropertyChanged(nameof(SearchName));
                OnPropertyChanged(nameof(SearchTooltip));
            }
        }

        public string SearchDescription
        {
            get
            {
                return searchDescription;
            }
            set
            {
                searchDescription = value;
                OnPropertyChanged(nameof(SearchDescription));
            }
        }

        public bool SearchExists
        {
            get
            {
                return searchExists;
            }
            set
            {
                // SearchTooltip also reads SearchExists, hence the second notification here.
                searchExists = value;
                OnPropertyChanged(nameof(SearchExists));
                OnPropertyChanged(nameof(SearchTooltip));
            }
        }

        /// <summary>
        /// Example: SearchName "Pipes" with SearchExists false gives "Pipes (Cannot be found)", and
        /// with SearchExists true gives "Pipes". A null name gives " (Cannot be found)" or "".
        /// </summary>
        public virtual string SearchTooltip
        {
            get
            {
                if (!SearchExists)
                    return SearchName + " (Cannot be found)";

                return SearchName ?? "";
            }
        }

        internal SelectAllLikeSearchView() { }

        /// <summary>
        /// SearchExists is not set here or in the other constructors, so new instances start as not
        /// existing until a caller sets it.
        /// </summary>
        internal SelectAllLikeSearchView(Guid searchId, string searchName, string searchDescription)
        {
            SearchID = searchId;
            SearchName = searchName;
            SearchDescription = searchDescription;
        }

        internal SelectAllLikeSearchView(Model.Search search)
        {
            SearchID = search.ID;
            SearchName = search.SearchName;
            SearchDescription = Search_ViewModel.GetSearchCriteriaDisplay(search);
        }

        /// <summary>
        /// Returns true when ID, name or description differ, then overwrites all three.
        /// SearchExists is neither compared nor copied.
        /// </summary>
        public bool UpdateFrom(SelectAllLikeSearchView otherSearch)
        {
            bool createUpdateEditProfileAction =
                (this.SearchID != otherSearch.SearchID ||
                this.SearchName != otherSearch.SearchName ||
                this.SearchDescription != otherSearch.SearchDescription);

            SearchID = otherSearch.SearchID;
            SearchName = otherSearch.SearchName;
            SearchDescription = otherSearch.SearchDescription;

            return createUpdateEditProfileAction;
        }

        /// <summary>
        /// Only ID and name decide the result. The description is rebuilt from the criteria every
        /// time, so a criteria-only change updates the display but returns false.
        /// </summary>
        public bool UpdateFrom(Search otherSearch)
        {
            bool createUpdateEditProfileAction = (SearchID != otherSearch.ID || SearchName != otherSearch.SearchName);

            SearchID = otherSearch.ID;
            SearchName = otherSearch.SearchName;
            SearchDescription = Search_ViewModel.GetSearchCriteriaDisplay(otherSearch);

            return createUpdateEditProfileAction;
        }

        /// <summary>
        /// Two views are equal when their SearchIDs match, whatever their names or descriptions.
        /// </summary>
        public override bool Equals(object obj)
        {
            SelectAllLikeSearchView otherView = obj as SelectAllLikeSearchView;
            return otherView != null && otherView.SearchID == this.SearchID;
        }

        /// <summary>
        /// The copy takes description, existence flag and name through the property setters, so
        /// each assignment raises its notifications on the new object.
        /// </summary>
        public SelectAllLikeSearchView CloneSelectAllLikeSearchView()
        {
            return new SelectAllLikeSearchView()
            {
                SearchDescription = SearchDescription,
                SearchExists = SearchExists,
                SearchName = SearchName,
            };
        }
    }
}
