/*
 * Wraps a Package for an edit form, exposing its fields as bindable properties and keeping
 * validation, workflow and location lists in step with them. Most setters write straight into the
 * Package, while a few raise PropertyChanged through NotifyPropertyChanged, which runs the field
 * update before notifying. Name edits are validated into WarningText and IsPackageValid. The
 * Workflow property converts between the package's workflow id and a workflow name from
 * WorkflowViews. The job-site country is inferred from the stored state and decides whether States
 * holds US states or Canadian territories. The Package constructor must run so that WorkflowViews
 * and States are filled before the form reads them.
 */
using ObroLix.HELPERS;
using Geolocation = ObroLix.HELPERS.Geolocation;
using BradeLia.Net.Extensions.Primitives;
using static BradeLia.Net.Utilities.StringValidators;
using PriraFen.Controllers_2_5;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace ObroLix.ProjectManagement.Views
{
    internal class RunPackagesEditPackageView : INotifyPropertyChanged
    {
        #region INOTIFYPROPERTYCHANGED

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The optional action runs before the event is raised, so handlers that read the property
        /// already see the new value.
        /// </summary>
        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "", Action action = null)
        {
            if (action != null)
            {
                action();
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This overload lets a setter pass its update first and the property name second, with the
        /// caller's member name as the default.
        /// </summary>
        internal void NotifyPropertyChanged(Action action, [CallerMemberName] string propertyName = "")
        {
            NotifyPropertyChanged(propertyName, action);
        }

        #endregion INOTIFYPROPERTYCHANGED

        #region PACKAGE VARIABLES AND PROPERTIES

        public Package Package { get; private set; }

        public int Id
        {
            // Reads as 0 when there is no package or the package has no id yet; the setter writes
            // straight into Package.
            get { return Package != null && Package.Id != null ? Package.Id.Value : 0; }
            set { Package.Id = value; }
        }

        public string Name
        {
            get { return Package?.PackageName ?? string.Empty; }
            set
            {
                if (Package != null) { Package.PackageName = value; }
                // Validation reads the name back from the package, so WarningText and
                // IsPackageValid describe the value that was actually stored.
                var resVal = ValidateText(Package.PackageName);
                WarningText = resVal.warning;
                IsPackageValid = resVal.isValid;
            }
        }

        private bool _isPackageValid;

        public bool IsPackageValid
        {
            get { return _isPackageValid; }
            set { NotifyPropertyChanged((Action)(() => { _isPackageValid = value; }), "IsPackageValid"); }
        }

        private string _warningText = string.Empty;

        public string WarningText
        {
            get { return _warningText; }
            set { NotifyPropertyChanged((Action)(() => { _warningText = value; }), "WarningText"); }
        }

        public string Description
        {
            get { return Package != null ? Package.Description : string.Empty; }
            set { Package.Description = value; }
        }

        public DateTime? DueDate
        {
            get
            {
                if (Package != null)
                {
                    DateTime newDate;
                    // The package keeps its due date as text, read with en-US rules (month before
                    // day); missing or unparsable text gives null.
                    if (DateTime.TryParse(Package.DueDate, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.None, out newDate))
                    {
                        return newDate;
                    }
                }

                return null;
            }
            set
            {
                // Clearing the date stores the current time instead, so after this setter runs the
                // package always holds a due date string.
                var newDate = value == null || !value.HasValue ? DateTime.Now : value.Value;
                Package.DueDate = newDate.FormatUS();
            }
        }

        public string BudgetHours
        {
            get { return Package != null ? Package.BudgetHours?.ToString() ?? string.Empty : string.Empty; }
            set
            {
                int newBudget;
                // Text that is not a whole number is ignored and the previous budget stays; for
                // example "12.5" or "" leaves BudgetHours unchanged.
                if (Package != null && int.TryParse(value, out newBudget))
                {
                    Package.BudgetHours = newBudget;
                }
            }
        }

        private ObservableCollection<Workflow> _workflowViews;

        public ObservableCollection<Workflow> WorkflowViews
        {
            get { return _workflowViews; }
            set { _workflowViews = value; NotifyPropertyChanged(); }
        }

        public string Workflow
        {
            get
            {
                if (Package == null || Package.WorkFlowId == null) { return string.Empty; }
                // Ids are compared as strings, and a workflow id with no match in WorkflowViews
                // shows as an empty name.
                var result = WorkflowViews.FirstOrDefault(p => p.Id.ToString() == Package.WorkFlowId.ToString());
                return result != null
                    ? result.Name
                    : string.Empty;
            }
            set
            {
                if (Package == null) { return; }
                // The lookup is by display name; an unknown name or a workflow without an id
                // leaves WorkFlowId unchanged, but the notification still fires so the binding
                // reads back the stored workflow's name.
                var result = WorkflowViews.FirstOrDefault(p => p.Name == value);
                if (result != null)
                {
                    if (result.Id != null)
                    {
                        Package.WorkFlowId = result.Id.Value;
                    }
                }
                NotifyPropertyChanged();
            }
        }

        public string JobSiteAddress
        {
            get { return Package != null ? Package.JobSiteAddress : string.Empty; }
            set { Package.JobSiteAddress = value; }
        }

        public string JobSiteCity
        {
            get { return Package != null ? Package.JobSiteCity : string.Empty; }
            set { Package.JobSiteCity = value; }
        }

        private ObservableCollection<string> _states;

        public ObservableCollection<string> States
        {
            get { return _states; }
            set { _states = value; NotifyPropertyChanged(); }
        }


        public string JobSiteState
        {
            get { return Package != null ? Package.JobSiteState : string.Empty; }
            set { Package.JobSiteState = value; NotifyPropertyChanged(); }
        }
 

        public string JobSiteZip
        {
            get { return Package != null ? Package.JobSiteZip : string.Empty; }
            set { Package.JobSiteZip = value; }
        }

        public List<string> Countries { get; private set; }

        private string _jobSiteCountry;

        /// <summary>
        /// The country is cached in _jobSiteCountry; the first read infers it from the stored state
        /// through GetCountry and, when that gives Canada, swaps States to the Canadian list,
        /// raising its change notification.
        /// </summary>
        public string JobSiteCountry
        {
            get
            {
                if (Package == null) { return string.Empty; }
                if (string.IsNullOrWhiteSpace(_jobSiteCountry))
                {
                    _jobSiteCountry = GetCountry(JobSiteState);
                    if (_jobSiteCountry.Equals(Geolocation.Country.Canada.GetDescription()))
                    {
                        States = new ObservableCollection<string>(GetStates(Geolocation.Country.Canada));
                    }
                }
                return _jobSiteCountry;
            }
            set
            {
                // Canada loads the territory list and any other country loads US states;
                // JobSiteCountry and States both raise notifications so the state picker refreshes
                // with the new list.
                _jobSiteCountry = value;
                if (_jobSiteCountry.Equals(Geolocation.Country.Canada.GetDescription()))
                {
                    States = new ObservableCollection<string>(GetStates(Geolocation.Country.Canada));
                }
                else
                {
                    States = new ObservableCollection<string>(GetStates(Geolocation.Country.UnitedStates));
                }
                NotifyPropertyChanged();
                NotifyPropertyChanged("States");
            }
        }

        #endregion PACKAGE VARIABLES AND PROPERTIES

        #region CONSTRUCTORS

        public RunPackagesEditPackageView()
        {
            // Countries is filled from every Country value except None, using descriptions, which
            // are the same strings JobSiteCountry compares against.
            Countries = new List<string>();
            foreach (Geolocation.Country p in Enum.GetValues(typeof(Geolocation.Country)))
            {
                if (p == Geolocation.Country.None) { continue; }
                Countries.Add(p.GetDescription());
            }
        }

        public RunPackagesEditPackageView(Package package) : this()
        {
            Package = package;
            // Workflows load before the form reads Workflow, which needs WorkflowViews to turn the
            // package's workflow id into a name.
            RefreshWorkflows(Package?.JobId);
            // The state list starts with US states; JobSiteCountry loads Canada's when it infers
            // Canada from the stored state.
            States = new ObservableCollection<string>(GetStates(Geolocation.Country.UnitedStates));
            NotifyPropertyChanged("States");

        }

        /// <summary>
        /// Returns the enum member names for the country, sorted by string order; None or any other
        /// value returns an empty list.
        /// </summary>
        internal List<string> GetStates(Geolocation.Country country)
        {
            var result = new List<string>();
            switch (country)
            {
                case Geolocation.Country.UnitedStates:
                    foreach (Geolocation.UsState p in Enum.GetValues(typeof(Geolocation.UsState)))
                    {
                        result.Add(p.ToString());
                    }
                    break;
                case Geolocation.Country.Canada:
                    foreach (Geolocation.CanTerritory p in Enum.GetValues(typeof(Geolocation.CanTerritory)))
                    {
                        result.Add(p.ToString());
                    }
                    break;
                case Geolocation.Country.None:
                default:
                    result = result.OrderBy(p => p).ToList();
                    return result;
            }
            result = result.OrderBy(p => p).ToList();
            return result;
        }

        #endregion CONSTRUCTORS

        #region METHODS


        /// <summary>
        /// A blank name fails first; otherwise the validator's invalid characters are joined with
        /// spaces after the message, so two offending characters such as * and ? read "Contains
        /// invalid characters * ?". A valid name returns an empty warning.
        /// </summary>
        private (string warning, bool isValid) ValidateText(string textValue)
        {
            if (string.IsNullOrWhiteSpace(textValue))
            {
                return ("Package name cannot be empty.", false);
            }

            if (BradeLiaFabClient_NameValidator.IsInvalid(textValue))
            {
                var sb = new StringBuilder();
                sb.Append("Contains invalid characters ");
                sb.Append(string.Join(" ", BradeLiaFabClient_NameValidator.GetInvalidChars(textValue)));
                return (sb.ToString(), false);
            }
            return (string.Empty, true);
        }

        /// <summary>
        /// A blank state counts as the United States; other text is matched against the UsState
        /// names ignoring case, and anything that does not match is treated as Canadian.
        /// </summary>
        internal string GetCountry(string state)
        {
            if (string.IsNullOrWhiteSpace(state))
            {
                return Geolocation.Country.UnitedStates.GetDescription();
            }

            var unitedStates = new HashSet<string>(Enum.GetValues(typeof(Geolocation.UsState))
                .OfType<Geolocation.UsState>()
                .Select(p => p.ToString()));

            if (unitedStates.Contains(state, StringComparison.InvariantCultureIgnoreCase))
            {
                return Geolocation.Country.UnitedStates.GetDescription();
            }
            return Geolocation.Country.Canada.GetDescription();
        }


        /// <summary>
        /// Loads every workflow (the query gets a null argument) sorted by name, replacing the
        /// collection so bindings refresh.
        /// </summary>
        public void RefreshWorkflows(int? jobId)
        {
            var workFlows = PriraFen.Controllers_2_5.Workflow.GetMany(null);
            WorkflowViews = new ObservableCollection<Workflow>(workFlows.OrderBy(x => x.Name));
        }

        #endregion METHODS
    }
}
