/*
 * Holds the editable state of the randoms rules dialog. The constructor copies rules, custom
 * lengths and custom end preps from the loaded XML settings into observable collections, and
 * UpdateSettingsAndSerialize copies them back and writes the file. The dialog and the expanded
 * control reach this model through their DataContext, so edits in the UI land here. Subclasses
 * supply DisplaySelectedEndPrepSide to show a chosen direction. Settings must be non-null when the
 * constructor runs, because it reads XMLSettings without a null check.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Extensions;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Numerics;
using ObroLix.Annotation.UI;
using System.Linq;

namespace ObroLix.Annotation.DataModel
{
    public abstract class IRandomsDataModel : IViewModel
    {
        #region Properties/Members

        internal SettingsXML<RandomsSettings> Settings { get; set; }

        public RandomsSettings XMLSettings => Settings?.XMLSettings;
        public Vector3 RightDirection { get; }
        public Vector3 UpDirection { get; }

        public bool Run { get; set; }

        public BIMProSettingsCollection<RandomsRule> Rules
        {
            // The getter hands Get a factory that builds the settings collection with
            // RandomsRules_CollectionChanged attached, so adding or removing a rule raises a
            // property-change notification.
            get => Get(() => this.InitializeSettingsCollection<RandomsRule>(RandomsRules_CollectionChanged));
            set => SetNotify(value);
        }

        #endregion

        #region Events

        #region Collection Changed

        private void RandomsRules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged(nameof(RandomsRules_CollectionChanged));
        }


        #endregion

        #endregion

        #region End Preps

        public ObservableCollection<string> CustomEndPreps
        {
            get => Get(() => InitializeCollection<string>(customEndPreps_CollectionChanged));
            set => SetNotify(value);
        }

        private void customEndPreps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged(nameof(customEndPreps_CollectionChanged));
        }

        #endregion

        #region Lengths

        public ObservableCollection<string> CustomLengths
        {
            get => Get(() => InitializeCollection<string>(customLengths_CollectionChanged));
            set => SetNotify(value);
        }

        private void customLengths_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged(nameof(customLengths_CollectionChanged));
        }

        #endregion

        #region Constructors

        protected IRandomsDataModel(SettingsXML<RandomsSettings> settings, Vector3 rightDirection,
            Vector3 upDirection)
        {
            Settings = settings;
            RightDirection = rightDirection;
            UpDirection = upDirection;

            // Null rules are skipped, so no null entry is copied from the file into the list the
            // dialog shows.
            foreach(RandomsRule rule in XMLSettings.Rules.Where(x => x != null))
            {
                this.Rules.Add(rule);
            }

            // Blank or null strings are dropped here, and the same is done for end preps below, so
            // only real values reach the combo lists.
            foreach(string length in XMLSettings.CustomLengths.Where(x => !string.IsNullOrEmpty(x)))
            {
                CustomLengths.Add(length);
            }

            foreach (string endPrep in XMLSettings.CustomEndPreps.Where(x => !string.IsNullOrEmpty(x)))
            {
                CustomEndPreps.Add(endPrep);
            }


            if (CustomLengths.Count == 0) // Never empty, provide at least 2 custom lengths
            {
                CustomLengths.Add("6\"");
                CustomLengths.Add("12\"");
            }

            // This and the length defaults above keep both lists non-empty. That lets
            // RandomsDlg.AddSettingsItem take FirstOrDefault of each and get a real value.
            if (CustomEndPreps.Count == 0)
            {
                CustomEndPreps.Add("Plain End");
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Replaces the three lists in the settings object with fresh copies of the current
        /// collections before writing. Any defaults added in the constructor are therefore written
        /// to the file as well.
        /// </summary>
        public void UpdateSettingsAndSerialize()
        {    
            Settings.XMLSettings.Rules = Rules.ToList();      
            Settings.XMLSettings.CustomLengths = CustomLengths.ToList();
            Settings.XMLSettings.CustomEndPreps = CustomEndPreps.ToList();
            
            Settings.SerializeToXML();
        }

        /// <summary>
        /// Subclasses implement this. RandomsDlg calls it with the direction of a rule that has
        /// just become selected.
        /// </summary>
        public abstract void DisplaySelectedEndPrepSide(Vector3 vectorDirection);

        #endregion
    }
}
