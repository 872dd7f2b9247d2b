/*
 * Builds a DataView row filter for a WPF ItemsControl from two per-column sets of criteria: filter
 * items and search items. The Add, Clear and Remove methods only edit these lists, and nothing
 * reaches the view until Filter() is called. Filter() joins filter terms with AND and search terms
 * with OR, then assigns the result to the DataView bound as ItemsSource. It then raises change
 * notifications for HasFilters and HasSearches so bound UI can refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;


namespace ObroLix.BRADELIA.WPF
{
    public class DataTableFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



        public ItemsControl ItemsControl { get; }
        private List<FilterItem> FilterItems { get; set; } = new List<FilterItem>();
        private List<SearchItem> SearchItems { get; set; } = new List<SearchItem>();

        /// <summary>
        /// This list affects only HasFilters; Filter() still applies filter items whose column is
        /// listed here.
        /// </summary>
        public List<string> FilterIgnoreList { get; set; } = new List<string>();
       
        
        public DataTableFilter(ItemsControl itemsControl)
        {
            this.ItemsControl = itemsControl;
        }

        /// <summary>
        /// Ignored columns are skipped, so a filter only on a listed column gives false while the
        /// row filter still applies it.
        /// </summary>
        public bool HasFilters => this.FilterItems.Where(x => !FilterIgnoreList.Contains(x.Column)).Any();
        public bool HasSearches => this.SearchItems.Any();

        /// <summary>
        /// Returns the newest string of the most recently created SearchItem, which differs from
        /// the last string added when that string was appended to an older item.
        /// </summary>
        public string LastAddedSearch => SearchItems.Any() ? SearchItems.Last().Searches.Last() : null;

        public void AddFilter(string column, object value, bool contains = false)
        {
            FilterItem filter = this.FilterItems.Where(x => x.Equals(column)).FirstOrDefault();
            if(filter == null)
            {
                this.FilterItems.Add(new FilterItem(column, value, contains));
                return;
            }

            filter.Add(value);            
        }

        public void ClearFilters()
        {
            this.FilterItems.Clear();
        }

        public void ClearFilters(string column)
        {
            // ToList materializes the matches first, because removing from FilterItems while
            // enumerating the lazy Where over it would throw.
            List<FilterItem> filters = this.FilterItems.Where(x => x.Column == column).ToList();
            if(filters.Any())
            {
                foreach(FilterItem filter in filters)
                {
                    this.FilterItems.Remove(filter);
                }
            }
        }

        public void ClearFilters(List<string> columns)
        {
            List<FilterItem> filters = this.FilterItems.Where(x => columns.Contains(x.Column)).ToList();
            if (filters.Any())
            {
                foreach (FilterItem filter in filters)
                {
                    this.FilterItems.Remove(filter);
                }
            }
        }

        public void RemoveFilter(string column, object value)
        {
            FilterItem filter = this.FilterItems.Where(x => x.Equals(column)).FirstOrDefault();
            if (filter != null)
            {
                filter.Remove(value);
                if(filter.Values.Count == 0)
                {
                    this.FilterItems.Remove(filter);
                }
            }
        }


        public void AddSearch(string searchString)
        {
            // ItemsSource is expected to be a DataView here; a null source makes the call do
            // nothing.
            DataView dv = (DataView)this.ItemsControl.ItemsSource;
            if(dv != null)
            {
                // Every column of the underlying table gets the same search string, so after
                // Filter() a row matches when any column matches.
                IEnumerable<string> columns = dv.Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName);
                this.AddSearch(searchString, columns);
            }
        }

        public void AddSearch(string searchString, IEnumerable<string> columns)
        { 
            // A null or empty string clears searches on every column, not only the ones passed in.
            if(string.IsNullOrEmpty(searchString))
            {
                this.ClearSearch();
                return;
            }

            foreach(string column in columns)
            {
                this.AddSearch(searchString, column);
            }
        }

        public void AddSearch(string searchString, string column)
        {
            if (string.IsNullOrEmpty(searchString))
            {
                this.ClearSearch();
                return;
            }

            // There is at most one SearchItem per column, and further strings for that column are
            // appended to it.
            SearchItem search = this.SearchItems.Where(x => x.Column == column).FirstOrDefault();
            if(search == null)
            {
                this.SearchItems.Add(new SearchItem(column, searchString));
                return;
            }
            search.Add(searchString);
        }

        public void ClearSearch()
        {
            this.SearchItems.Clear();
        }

        public void ClearSearch(string column)
        {
            List<SearchItem> searches = this.SearchItems.Where(x => x.Column == column).ToList();
            if (searches.Any())
            {
                foreach (SearchItem search in searches)
                {
                    this.SearchItems.Remove(search);
                }
            }
        }

        public void ClearSearch(List<string> columns)
        {
            List<SearchItem> searches = this.SearchItems.Where(x => columns.Contains(x.Column)).ToList();
            if (searches.Any())
            {
                foreach (SearchItem search in searches)
                {
                    this.SearchItems.Remove(search);
                }
            }
        }

        public void RemoveSearch(string column, string searchString)
        {
            SearchItem search = this.SearchItems.Where(x => x.Column == column).FirstOrDefault();
            if(search != null)
            {
                search.Remove(searchString);
                // Dropping the emptied item makes HasSearches false once its last string is
                // removed and keeps it out of the OR group.
                if(search.Searches.Count == 0)
                {
                    this.SearchItems.Remove(search);
                }
            }
        }


        public void Filter()
        {
            // A source that is not a DataView makes this return early, without raising the
            // property notifications.
            DataView dv = this.ItemsControl.ItemsSource as DataView;
            if (dv == null) return;

            string filter = "";
            if (this.FilterItems.Any())
            {
                filter += string.Join(" AND ", this.FilterItems.Select(x => x.FilterString));
            }
            if (this.SearchItems.Any())
            {
                // Search terms are parenthesized only when filter terms come before them, so AND
                // does not bind to one search term. Filters A and B with searches S1 and S2 give
                // "A AND B AND (S1 OR S2)", while searches alone give "S1 OR S2".
                filter += filter == "" ? string.Join(" OR ", this.SearchItems.Select(x => x.SearchString)) : string.Format(" AND ({0})", string.Join(" OR ", SearchItems.Select(x => x.SearchString)));
            }
            // With no filters and no searches the empty string clears the view's row filter, so
            // all rows show.
            dv.RowFilter = filter;

            // Notifications are raised only here, so bindings on HasFilters and HasSearches lag
            // behind list edits until the next Filter() call.
            this.OnPropertyChanged("HasFilters");
            this.OnPropertyChanged("HasSearches");
        }
    }
}
