/*
 * Reconciles a source table with a target table inside one DataSet and writes the merged result
 * into a third "Synced" table built from the target. Each table is wrapped as a TrackedTable, and
 * a relation links the Synced primary key (parent) to the source primary key (child). SyncData
 * then runs three passes in a fixed order: flag Synced rows lacking exactly one source match, copy
 * differing values from the matched source row for columns present in both tables, and append
 * source rows that have no Synced match. Replacing either table clears and rebuilds the relation,
 * optionally re-syncs, and raises a change for HasValidResults.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.ComponentModel;

namespace CydeVio.TrackChanges
{
    /// <summary>
    /// Switches for the optional merge passes in SyncData; both are on by default, and the
    /// unsyncable pass always runs.
    /// </summary>
    class SyncMediatorOptions
    {
        public bool UpdateValuesOnPK { get; set; } = true;
        public bool AddNewItems { get; set; } = true;
    }
    /// <summary>
    /// This mediator is used to show the resulting changes in the BradeLia Editor should an item be change in a specific field. All this done by 
    /// using Table Relations, which is rather limiting when using paramenterized statements. As the statments are applied to all the rows in the 
    /// Mediator objects must be called within the loop, one if for the source and one for the target. At the very minimum the promary keys 
    /// need to match; these will also need to be in the same order to aid with the building of the lineage. At the very min the paramaters can 
    /// only have the values of parameter and column.
    /// https://learn.microsoft.com/en-us/archive/msdn-magazine/2003/march/using-the-datarelation-object-to-enhance-parent-child-data-sets?redirectedfrom=MSDN
    /// </summary>
    class SyncMediator: DataSet, INotifyPropertyChanged
    {
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Public Properties
        private const string sourceTableName = "Source";
        private const string targetTableName = "Target";
        private const string syncedTableName = "Synced";

        /// <summary>
        /// Each stays null when the matching constructor argument fails TableIsValid; every method
        /// that uses them checks validity first.
        /// </summary>
        public virtual TrackedTable Sync_SourceTable { get; private set; }
        public virtual TrackedTable Sync_TargetTable { get; private set; }
        public virtual TrackedTable SyncedTable { get; private set; }

        public SyncMediatorOptions Sync_Options { get; set; }

        public bool HasValidSource => TableIsValid(Sync_SourceTable);
        public bool HasValidTarget => TableIsValid(Sync_TargetTable);
        /// <summary>
        /// True only when all three tables exist, so a mediator built with just a source reports
        /// false.
        /// </summary>
        public bool HasValidResults => HasValidSource && HasValidTarget && TableIsValid(SyncedTable);
        public bool AutoSync { get; set; } = true;
        public DataRelation SyncedToSourcePK { get; set; }


        #region Ctor and relationship
        /// <summary>
        /// The tables are built under the fixed names Source, Target and Synced, and those names
        /// are what the setters below use to find and remove them.
        /// </summary>
        public SyncMediator(DataTable source, DataTable target, string sourcePk, string targetPk, bool syncNow = true, SyncMediatorOptions options = null)
        {
            Sync_Options = options ?? new SyncMediatorOptions();

            #region Source
            if (TableIsValid(source))
            {
                Sync_SourceTable = new TrackedTable(source, sourcePk, tableName: sourceTableName, status: TrackedStatus.Unmodified);
                Tables.Add(Sync_SourceTable);
            }

            #endregion


            #region Target
            if (TableIsValid(target))
            {
                Sync_TargetTable = new TrackedTable(target, targetPk, tableName: targetTableName, status: TrackedStatus.Unmodified);
                // A second table from the same target data receives all merge writes, so
                // Sync_TargetTable keeps the values as loaded for comparison.
                SyncedTable = new TrackedTable(target, targetPk, tableName: syncedTableName, status: TrackedStatus.Unmodified);

                Tables.Add(Sync_TargetTable);
                Tables.Add(SyncedTable);
            }
            #endregion


            // Relations must exist before SyncData, because every merge pass navigates
            // SyncedToSourcePK.
            buildRelationShips();
            if (syncNow)
                SyncData();

            OnPropertyChanged(nameof(HasValidResults));
        }


        public void SetTargetTable(DataTable dataTable, string primaryKey, bool syncNow = true) => SetTargetTable(new TrackedTable(dataTable, primaryKey, tableName: targetTableName, status: TrackedStatus.Unmodified), syncNow);
        public void SetTargetTable(TrackedTable targetTable, bool syncNow = true)
        {
            // A DataTable that takes part in a relation cannot be removed from the DataSet, so
            // relations are cleared before the old tables go.
            Relations.Clear();

            if (Tables.Contains(targetTableName))
                Tables.Remove(Sync_TargetTable);
            if (Tables.Contains(syncedTableName))
                Tables.Remove(SyncedTable);

            // Renamed before copying so that the copy added below carries the Target name and does
            // not clash with an existing table name.
            targetTable.TableName = targetTableName;
            // The Target field holds a copy, while the Synced table is built from the passed table
            // itself.
            this.Sync_TargetTable = (TrackedTable)targetTable.Copy();
            this.SyncedTable = new TrackedTable( targetTable, targetTable.Tracked_PrimaryKeyColumn.ColumnName, tableName: syncedTableName, status: TrackedStatus.Unmodified);

            Tables.Add(Sync_TargetTable);
            Tables.Add(SyncedTable);

            buildRelationShips();

            if (syncNow)
                this.SyncData();

            OnPropertyChanged(nameof(HasValidResults));
        } //Used to replace the target table
        public void SetSourceTable(DataTable dataTable, string primaryKey, bool syncNow = true) => SetSourceTable(new TrackedTable(dataTable, primaryKey, tableName: sourceTableName, status: TrackedStatus.Unmodified), syncNow);
        public void SetSourceTable(TrackedTable sourceTable, bool syncNow = true)
        {
            Relations.Clear();

            if (Tables.Contains(sourceTableName))
                Tables.Remove(Sync_SourceTable);
            if (Tables.Contains(syncedTableName))
                Tables.Remove(SyncedTable);

            sourceTable.TableName = sourceTableName;
            // The passed table itself becomes the source and is added to this DataSet as is,
            // without a copy.
            this.Sync_SourceTable = (TrackedTable)sourceTable;
            // Synced is rebuilt from a copy of the current target, so earlier merge results are
            // discarded and the next sync starts again from target values.
            if (TableIsValid(Sync_TargetTable))
                this.SyncedTable = new TrackedTable((TrackedTable)Sync_TargetTable.Copy(), Sync_TargetTable.Tracked_PrimaryKeyColumn.ColumnName, tableName: syncedTableName, status: TrackedStatus.Unmodified);

            Tables.Add(Sync_SourceTable);
            if (SyncedTable != null)
                Tables.Add(SyncedTable);

            buildRelationShips();

            if (syncNow)
                this.SyncData();

            OnPropertyChanged(nameof(HasValidResults));
        } //Used when we need to replace the source table

        /// <summary>
        /// A TrackedTable counts as valid only if it holds an original table; any other non-null
        /// DataTable is valid, and null is not.
        /// </summary>
        public bool TableIsValid(DataTable dataTable)
        {
            if (dataTable is TrackedTable tt)
                return tt.Tracked_OriginalTable != null;

            return dataTable != null;
        }
        protected virtual void buildRelationShips()
        {
            if (!TableIsValid(Sync_SourceTable) || !TableIsValid(Sync_TargetTable))
                return;
            Relations.Clear();
            var missingKeysMessage = new List<string>();
            if(Sync_SourceTable.Tracked_PrimaryKeyColumn == null)
                missingKeysMessage.Add("Invalid primary key in source.");
            if(Sync_TargetTable.Tracked_PrimaryKeyColumn == null)
                missingKeysMessage.Add("Invalid primary key in target.");

            // Both key checks run before throwing, so one exception can report a missing key on
            // both sides, joined by newlines.
            if (missingKeysMessage.Count > 0)
                throw new ProcessorKeysMissingException(string.Join(Environment.NewLine, missingKeysMessage));
            // The last argument turns off constraint creation, so duplicate or unmatched keys on
            // either side are allowed and are handled by the merge passes instead.
            SyncedToSourcePK = new DataRelation("#HIDE#Source_By_PK", SyncedTable.Tracked_PrimaryKeyColumn, Sync_SourceTable.Tracked_PrimaryKeyColumn, false);
            Relations.Add(SyncedToSourcePK);

        }
        #endregion

        #endregion
        #region Data Sync
        internal virtual void SyncData()
        {
            if (!TableIsValid(Sync_SourceTable) || !TableIsValid(Sync_TargetTable))
                return;

            // Runs first and regardless of options, because MergeData_UpdateValuesOnPK skips rows
            // with the Unsyncable status set here.
            MergeData_UpdateUnSyncable();

            if (Sync_Options.UpdateValuesOnPK)
                MergeData_UpdateValuesOnPK();

            if (Sync_Options.AddNewItems)
                MergeData_AddNewItems();
        }

        /// <summary>
        /// This merge data finds target (field) rows that do not have exactly one matching source row and marks them as unsyncable.
        /// </summary>
        protected virtual void MergeData_UpdateUnSyncable()
        {
            // A Synced row with key "A" becomes Unsyncable when the source has no "A" row or has
            // two of them.
            foreach (var unSyncedRow in SyncedTable.Tracked_Rows.Where(x => !(x.GetChildRows(SyncedToSourcePK).Count() == 1)))
            {
                unSyncedRow.Tracked_SetRowStatus(TrackedStatus.Unsyncable);
            }
        }

        protected virtual void MergeData_UpdateValuesOnPK()
        {
            var syncableRows = SyncedTable.Tracked_Rows.Where(x => !(x.TrackedStatus == TrackedStatus.Unsyncable));
            // Matching is by column name, and the query is deferred, so it is re-evaluated for
            // every row.
            var sourceTablecolumnNames = SyncedTable.Columns.Cast<DataColumn>().Where(x => Sync_SourceTable.Columns.Contains(x.ColumnName)).Select(x => x.ColumnName); //We only need to update the columns that are in both sources.

            foreach(var row in syncableRows)
            {
                foreach(var sourceColumnName in sourceTablecolumnNames)
                {
                    var targetTrackedItem = row.Tracked_GetTrackedItemByColumn(sourceColumnName);
                    // After the unsyncable pass each remaining row has exactly one child, so
                    // FirstOrDefault takes the matching source row.
                    var sourceTrackedItem = ((TrackedRow)row.GetChildRows(SyncedToSourcePK).FirstOrDefault())?.Tracked_GetTrackedItemByColumn(sourceColumnName);


                    // Values are compared by their string form: a target "10" against a source 12
                    // differs, so the target takes 12, while equal text leaves the value alone.
                    if (targetTrackedItem?.ToString() != sourceTrackedItem?.ToString())
                    {
                        targetTrackedItem.Value = sourceTrackedItem?.Value;
                    }
                    else if (targetTrackedItem.TrackedStatus != TrackedStatus.Modified)
                    {
                        targetTrackedItem.TrackedStatus = TrackedStatus.Unmodified;
                    }
                }
            }
        }

        protected virtual void MergeData_AddNewItems()
        {
            // A source row with no Synced parent has a key absent from the target and is appended
            // as New; rows added here come after the value pass, so that pass does not touch them.
            foreach (TrackedRow newSource in Sync_SourceTable.AsEnumerable().Where(x => x.GetParentRows(SyncedToSourcePK).Count() == 0))
            {
                SyncedTable.Tracked_AddNewRow(newSource, TrackedStatus.New, null);
            }
        }
        #endregion
    }

    /// <summary>
    /// Thrown by buildRelationShips when either table lacks a primary key column.
    /// </summary>
    class ProcessorKeysMissingException : Exception
    {
        public ProcessorKeysMissingException(string message) : base(message)
        {
        }
    }
}
