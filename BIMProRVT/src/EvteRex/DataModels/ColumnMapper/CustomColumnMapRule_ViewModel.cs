/*
 * Lets the user edit one column mapping rule by choosing a BIM parameter and a fabrication column
 * from lists loaded for the rule's context. The constructor copies the item or drawing lists out
 * of the form data and sets any empty choice to the "<None>" entries. The selection setters write
 * straight into the wrapped CustomColumnMapRule. BIM parameters are narrowed in two steps, first
 * by property source and then by search text. FilterParams always starts both steps from
 * AllBIMParameters, so one round of filtering never narrows the next.
 */
using BradeLia.ViewModels;
using EvteRex.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace EvteRex.DataModels.ColumnMapper
{
    public class CustomColumnMapRule_ViewModel : IViewModel
    {
        #region Properties
        public string BIMParamSearchText
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        public string FABColumnSearchText
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }


        #endregion

        #region Dependencies
        private CustomColumnMapRule Model { get; set; }
        private ICustomColumnMapper_FormData Formdata { get; set; }
        /// <summary>
        /// Index 3 gives "3 of 8".
        /// </summary>
        public string DisplayIndex => $"{Model.Index} of 8";
        public ObservableCollection<BIMColumnParameter> AllBIMParameters { get; set; }
        public ObservableCollection<BIMColumnParameter> FilteredBIMParameters
        {
            get { return Get<ObservableCollection<BIMColumnParameter>>(); }
            set { SetNotify(value); }
        }
        public List<string> AllPropertySourceDescriptions
        {
            // The getter recomputes the distinct sources from AllBIMParameters on every read.
            get { return AllBIMParameters.Select(x => x.PropertySourceDescription).Distinct().ToList(); }
            set { SetNotify(value); }
        }

        public bool IsPopUpOpen
        {
            get { return Get<bool>(); }
            set { SetNotify(value); }
        }

        public string SelectedPropertySource
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        public ObservableCollection<FabColumnParameter> AllFABColumns { get; set; }
        public ObservableCollection<FabColumnParameter> FilteredFABColumns
        {
            get { return Get<ObservableCollection<FabColumnParameter>>(); }
            set { SetNotify(value); }
        }
        public FabColumnParameter SelectedFabColumn
        {
            get
            {
                return Model.FabColumn;
            }
            set
            {
                NotifyPropertyChanged(() =>
                {
                    Model.FabColumn = value;
                });
                // The delete button's visibility depends on both selections, so it is raised after
                // the model changes.
                NotifyPropertyChanged(nameof(IsDeleteButtonVisible));
            }
        }

        public BIMColumnParameter SelectedBIMParameter
        {
            get
            {
                return Model.BIMParameter;
            }
            set
            {
                NotifyPropertyChanged(() =>
                {
                    Model.BIMParameter = value;
                });
                NotifyPropertyChanged(nameof(IsDeleteButtonVisible));
                // Picking a parameter also closes the parameter pop-up.
                IsPopUpOpen = false;

            }
        }
        /// <summary>
        /// Visible when either the BIM parameter or the fabrication column is a real assignment
        /// rather than a placeholder.
        /// </summary>
        public Visibility IsDeleteButtonVisible
        {
            get
            {
                if ((SelectedBIMParameter != null && SelectedBIMParameter.isAssigned()) ||
                    (SelectedFabColumn != null && SelectedFabColumn.isAssigned()))
                {
                    return Visibility.Visible;

                }
                else
                {
                    return Visibility.Collapsed;
                }

            }
        }
        #endregion

        #region Constructor
        internal CustomColumnMapRule_ViewModel(CustomColumnMapRule model, ICustomColumnMapper_FormData formData)
        {
            Model = model;
            Formdata = formData;

            // For a Context other than Item or Drawing, no lists or default choices are set.
            switch (model.Context)
            {
                case CustomColumnContext.Item:
                    // All and Filtered start as the same collection instance. Filtering later
                    // gives Filtered a new collection and leaves All intact.
                    AllBIMParameters = FilteredBIMParameters = new ObservableCollection<BIMColumnParameter>(formData.BIMParameters_Items.Values);
                    AllFABColumns = FilteredFABColumns = new ObservableCollection<FabColumnParameter>(formData.FabColumns_Items.Values);
                    // A choice already on the model is kept, and only a null one falls back to a
                    // placeholder, so the form data must hold the keys "<None>.<None>" and
                    // "<None>". Setting the parameter here also closes the pop-up and refreshes
                    // the delete button's visibility.
                    SelectedBIMParameter = SelectedBIMParameter ?? formData.BIMParameters_Items["<None>.<None>"];
                    SelectedFabColumn = SelectedFabColumn ?? formData.FabColumns_Items["<None>"];
                    break;
                case CustomColumnContext.Drawing:
                    AllBIMParameters = FilteredBIMParameters = new ObservableCollection<BIMColumnParameter>(formData.BIMParameters_Drawings.Values);
                    AllFABColumns = FilteredFABColumns = new ObservableCollection<FabColumnParameter>(formData.FabColumns_Drawings.Values);
                    SelectedBIMParameter = SelectedBIMParameter ?? formData.BIMParameters_Drawings["<None>.<None>"];
                    SelectedFabColumn = SelectedFabColumn ?? formData.FabColumns_Drawings["<None>"];
                    break;
            }

        }
        #endregion

        #region Methods
        public void SelectSourceAndFilter(string sourceName)
        {
            SelectedPropertySource = sourceName;
            FilterParams();            
        }

        /// <summary>
        /// In this class, changing SelectedPropertySource or BIMParamSearchText does not refilter
        /// the list; this method does.
        /// </summary>
        public void FilterParams()
        {
            var paramsSelectedSource = GetParametersWithSelectedSource();
            FilteredBIMParameters = FilterItems(paramsSelectedSource);
        }

        private IEnumerable<BIMColumnParameter> GetParametersWithSelectedSource()
        {
            // A null, empty or "None" source lets every parameter through this step.
            if (isEmptyOrUnassigned(SelectedPropertySource))
            {
                return AllBIMParameters;
            }
            else
            {
                return AllBIMParameters.Where(HasSelectedPropertySource);
            }
        }

        public ObservableCollection<BIMColumnParameter> FilterItems(IEnumerable<BIMColumnParameter> allItems)
        {
            // Builds a new collection on each call, so the source sequence is left unchanged.
            return new ObservableCollection<BIMColumnParameter>(allItems.Where(ParamNameHasSearchText));
        }


        /// <summary>
        /// With search text "len", "Length" passes through a case-insensitive match. "Width" passes
        /// only when it is the current selection's name.
        /// </summary>
        private bool ParamNameHasSearchText(BIMColumnParameter item)
        {
            //if field is default or empty, dont filter
            if ((!isEmptyOrUnassigned(BIMParamSearchText)) && (!item.BIMParamName.ToLower().Contains(BIMParamSearchText.ToLower())))
            {
                //Always show the current selected regardless of search filters
                return item.BIMParamName == this.SelectedBIMParameter?.BIMParamName;
            }
            else
            {
                return true;
            }
        }

        private bool HasSelectedPropertySource(BIMColumnParameter item)
        {
            return item.PropertySourceDescription == SelectedPropertySource;
        }

        private bool isEmptyOrUnassigned(string propertyValue)
        {
            // Also applies to search text, so typing "None" turns the name filter off.
            return (String.IsNullOrEmpty(propertyValue) || propertyValue == "None");
        }
        #endregion
    }
}
