/*
 * Wraps a project Package for binding. Most properties read and write straight through to the
 * wrapped model and raise change notifications through NotifyPropertyChanged or SetNotify. The
 * selected workflow and complete address are recomputed from the model and workflow list on every
 * read, so their setters only notify. Equality and hashing follow the wrapped Package, except the
 * IEqualityComparer Equals, which compares references. A helper maps a state name to a country
 * description.
 */
using PriraFen.Controllers_2_5;
using BradeLia.ViewModels;
using System;
using System.Linq;
using System.Collections.Generic;
using ObroLix.HELPERS.Geolocation;
using BradeLia.Net.Extensions.Primitives;

namespace EvteRex.DataModels.Project
{
    public class Package_ViewModel : IViewModel, ViewModel<Package>, IEqualityComparer<Package_ViewModel>, IEquatable<Package_ViewModel>
    {
        internal Package Package { get; set; }

        public Package Model => Package;
      


        public string PackageNameDisplay
        {
            // Derived from Id and PackageName on each read, so a set value is only handed to
            // SetNotify.
            get { return $"{Model.Id} {Model.PackageName}"; }
            set
            {
                SetNotify(value);
            }
        }


        public int? Id
        {
            get => Model.Id;
            // Each setter writes the model inside NotifyPropertyChanged, keeping the wrapper free
            // of its own copies.
            set { NotifyPropertyChanged(() => Model.Id = value); }
        }
        public int? JobId
        {
            get => Model.JobId;
            set { NotifyPropertyChanged(() => Model.JobId = value); }
        }
      
        public string Number
        {
            get => Model.Number;
            set { NotifyPropertyChanged(() => Model.Number = value); }
        }
        public string PackageName
        {
            get => Model.PackageName;
            set { NotifyPropertyChanged(() => Model.PackageName = value); }
        }

        public string DueDate
        {
            get => Model.DueDate;
            set { NotifyPropertyChanged(() => Model.DueDate = value); }
        }
        public double? BudgetHours
        {
            get => Model.BudgetHours;
            set { NotifyPropertyChanged(() => Model.BudgetHours = value); }
        }

        public string Instructions
        {
            // Exposes the model's Description under a different name.
            get => Model.Description;
            set { NotifyPropertyChanged(()=>Model.Description=value);}
        }
        public int? WorkflowId
        {
            get => Model.WorkFlowId;
            set { NotifyPropertyChanged(()=> Model.WorkFlowId = value);

                // SelectedWorkflow is derived from WorkflowId, so its notification is raised here
                // too.
                NotifyPropertyChanged(nameof(SelectedWorkflow));
            }
        }

        internal List<Workflow> Workflows { get; set; }

        public Workflow SelectedWorkflow { get => getSelectedWorkflow();
            set
            {
                SetNotify(value);
            }
        }


        #region Methods

        /// <summary>
        /// Returns null when the list is null or empty. Otherwise it returns the workflow whose Id
        /// equals WorkflowId, or a new blank Workflow when none matches. This keeps no list apart
        /// from no match.
        /// </summary>
        private Workflow getSelectedWorkflow()
        {
            if ( Workflows?.Any() ?? false)
            {
                if (Workflows.Any(x => x.Id.Equals(this.WorkflowId)))
                {
                    return Workflows?.FirstOrDefault(x => x.Id.Equals(this.WorkflowId));
                }
                else
                {
                    return new Workflow();
                }
            }
            else
            {
                return null;
            }
            
               
            
        }

        internal string getCountry(string state)
        {
            if (string.IsNullOrWhiteSpace(state))
            {
                return string.Empty;
            }

            // Builds the set of UsState names on every call.
            var states = new HashSet<string>(Enum.GetValues(typeof(UsState)).OfType<UsState>().Select(p => p.ToString()));

            // The name is checked with the invariant-culture ignore-case option. Any non-blank
            // value not found there, even an unknown one, is reported as Canada.
            if (states.Contains(state, StringComparison.InvariantCultureIgnoreCase))
            {
                return Country.UnitedStates.GetDescription();
            }
            else
            {
                return Country.Canada.GetDescription();
            }

        }

        #endregion Methods



        /// <summary>
        /// Package must be assigned before the derived properties below, because their getters read
        /// it.
        /// </summary>
        public Package_ViewModel(Package package, List<Workflow> workflows) 
        {
            this.Package = package;
            Workflows = workflows;

            SelectedWorkflow = getSelectedWorkflow();
            CompleteAddress = getCompleteAddress();

        }

        public string CompleteAddress
        {
            get => getCompleteAddress();
            set { SetNotify(value); }
        }

        private string getCompleteAddress()
        {
            // With no street address the whole address is empty, even if city, state or zip are
            // set.
            if (string.IsNullOrEmpty(this.Package.JobSiteAddress))
                return string.Empty;

            // Produces two lines, street then "city, state zip" with a trailing space.
            return $"{this.Package.JobSiteAddress}\n{this.Package.JobSiteCity}, {this.Package.JobSiteState} {this.Package.JobSiteZip} ";


        }

        public override bool Equals(object obj)
        {
            return obj is Package_ViewModel viewModel &&
                   EqualityComparer<Package>.Default.Equals(Package, viewModel.Package);
        }

        public override int GetHashCode()
        {
            // Offsets the Package hash by a constant, so view models equal by Package hash alike.
            return 1518637779 + EqualityComparer<Package>.Default.GetHashCode(Package);
        }

        public bool Equals(Package_ViewModel x, Package_ViewModel y)
        {
            // The operator is not overloaded here, so this is reference equality, unlike
            // Equals(object).
            return x == y;
        }

        public int GetHashCode(Package_ViewModel obj)
        {
            // Delegates to the override, so obj must not be null.
            return obj.GetHashCode();
        }

        public bool Equals(Package_ViewModel other)
        {
            return other != null &&
                   EqualityComparer<Package>.Default.Equals(Package, other.Package);
        }
    }
}
