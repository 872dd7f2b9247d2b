/*
 * Holds one list of filter strings for each report column: name, X, Y, Z, type, status,
 * description, host and nested. The constructor creates every list empty, so consumers can
 * enumerate or add to a fresh instance without null checks. The public setters still let a caller
 * replace any list as a whole.
 */
using System.Collections.Generic;

using BradeLia.ViewModels;

namespace FieldPoints.UI
{
    public class PointReportingFiltersViewModel : IViewModel
    {
        public List<string> NameFilters { get; set; }

        public List<string> XFilters { get; set; }
        public List<string> YFilters { get; set; }
        public List<string> ZFilters { get; set; }

        public List<string> TypeFilters { get; set; }
        public List<string> StatusFilters { get; set; }
        public List<string> DescriptionFilters { get; set; }

        public List<string> HostFilters { get; set; }
        public List<string> NestedFilters { get; set; }


        public PointReportingFiltersViewModel()
        {
            NameFilters = new List<string>();

            XFilters = new List<string>();
            YFilters = new List<string>();
            ZFilters = new List<string>();

            TypeFilters = new List<string>();
            StatusFilters = new List<string>();
            DescriptionFilters = new List<string>();

            HostFilters = new List<string>();
            NestedFilters = new List<string>();
        }
    }
}
