/*
 * Abstract view model that shows FabPro and Revit conflicts as checkable rows. The constructor
 * stores the starting conflicts and two callbacks: one re-runs the sync and returns a fresh
 * conflict list, and the other pushes FabPro parameters onto elements. Subclasses call both after
 * resolving rows. CreateConflictViews rebuilds the row collection from any conflict list, and the
 * "Select All" command toggles the rows' checks.
 */
using BradeLia.Common.Enumerations;
using BradeLia.ViewModels;
using CydeVio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Spooling
{
    public abstract class SyncFabProModel<T> : IViewModel, ICommandSet<object>, INotifyPropertyChanged
    {
        public Func<List<DataConflict>> SyncWithRevitItems;

        public new event PropertyChangedEventHandler PropertyChanged;

        public List<IManagedDataGridColumn> ColumnNames { get; set; }

        public List<object> Objects { get; set; }

        private void onChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public Action AssignFabProParametersToElements;

        public List<DataConflict> Conflicts;

        private ObservableCollection<SyncFabProView> _fabProSyncViews = new ObservableCollection<SyncFabProView>();

        public ObservableCollection<SyncFabProView> FabProSyncViews
        {
            get { return _fabProSyncViews; }
            set
            {
                _fabProSyncViews = value;
                onChanged(nameof(FabProSyncViews));
            }
        }

        public void CreateConflictViews(List<DataConflict> Conflicts)
        {
            // The existing collection is cleared and refilled rather than replaced, so a grid
            // bound to it sees the new rows through collection-change events without a property
            // notification.
            FabProSyncViews.Clear();
            foreach (var conflict in Conflicts)
            {
                FabProSyncViews.Add(new SyncFabProView(conflict.ConflictType, conflict.FabProDrawing,
                                conflict.UniqueIDs, conflict.RevitDrawings));
            }
            // Each row is set unchecked explicitly, which also raises an IsChecked change for
            // every row.
            FabProSyncViews.ToList().ForEach(x => x.IsChecked = false);
        }

        public void selectAll()
        {
            // If any row is unchecked, every row becomes checked; only when all rows are already
            // checked do they all become unchecked. For example, with 2 of 3 rows checked, one
            // press checks all three and a second press clears them.
            var all = _fabProSyncViews.Any(x => x.IsChecked == false);
            _fabProSyncViews.ToList().ForEach(x => x.IsChecked = all);
        }

        public Dictionary<string, Action> Commands { get; set; } = new Dictionary<string, Action>();

        public SyncFabProModel(List<DataConflict> conflicts, Func<List<DataConflict>> syncWithRevitItems, Action assignFabProParametersToElements)
        {
            Conflicts = conflicts;
            SyncWithRevitItems = syncWithRevitItems;
            AssignFabProParametersToElements = assignFabProParametersToElements;
            // Replaces the empty dictionary from the initializer, leaving "Select All" as the only
            // command.
            Commands = new Dictionary<string, Action>() { { "Select All", selectAll } };
        }

        public abstract bool resolveSelectedConflicts(object sender, RoutedEventArgs e);

        public abstract void exportToCSV(object sender, RoutedEventArgs e);
    }
}
