/*
 * Builds grid columns for a list of objects by reflecting over the public properties of the first
 * object's runtime type. A DataTableColumnNameAttribute argument is used as the header when
 * present. The constructor stores the objects and command set, then derives distinct,
 * alphabetically sorted columns and gives that list to the command set. Finally it marks each
 * column visible or hidden from a requested set minus a permanent ignore set. Visibility can be
 * recomputed later and queried per header, and property-change notifications are raised on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Runtime.CompilerServices;
using BradeLia.Common.Attributes;
using CydeVio;

namespace MelleVik.HELPERS.ViewModels
{
    /// <typeparam name="T">
    /// A class defined by a domain developer. This class defines the columns of data, the interactions a user can take, and the data this ViewModel provides to the View.
    /// </typeparam>
    public abstract class ManagedDataGridDataModel<T> : INotifyPropertyChanged
    {
        private CydeVio.ICommandSet<T> _commandSet { get; set; }
        internal Dictionary<string, Action> Commands { get => _commandSet?.Commands;  }
        public ManagedDataGridDataModel(List<T> objects, IEnumerable<string> visibleColumnNames, IEnumerable<string> ignoredColumns, CydeVio.ICommandSet<T> commandSet) : this () 
        {
            // Objects must be assigned before the columns are derived, because headers come from
            // the first element's type.
            Objects = objects;
            _commandSet = commandSet;
            // Needs a non-null commandSet, which receives the column list during initialization.
            InitializeColumnNames();
            // The ignore set is filled before visibility is computed, since that step reads it.
            _alwaysIgnoredColumns = new HashSet<string>(ignoredColumns);
            UpdateColumnNameVisibility(new HashSet<string>(visibleColumnNames));
        }
        private void InitializeColumnNames()
        {
            ColumnNames = getColumnNames()
                .Distinct()
                .OrderBy(p => p)
                .Select(p => new ManagedDataGridColumn{Header = p}).OfType < CydeVio.IManagedDataGridColumn>()
                .ToList();
            _commandSet.ColumnNames = ColumnNames;
        }        
        private List<string> getColumnNames(bool includeProperties = true, bool includeFields = false)
        {
            List<string> columns = new List<string>();
            if (includeProperties)
            {
                // Only the first object's runtime type is inspected, so an empty Objects list
                // yields no columns.
                List<string> columnNames = Objects.FirstOrDefault()
                    ?.GetType().GetProperties().Select(prop => getDataTableAttributeColumnName(prop) ?? prop.Name)
                    .Distinct()
                    .ToList() ?? new List<string>();
                if (columnNames.Count > 0) { columns.AddRange(columnNames); }
            }
            if (includeFields)
            {
                List<string> columnNames = Objects.FirstOrDefault()
                    ?.GetType().GetFields().Select(prop => getDataTableAttributeColumnName(prop) ?? prop.Name)
                    .Distinct()
                    .ToList() ?? new List<string>();
                if (columnNames.Count > 0) { columns.AddRange(columnNames); }
            }
            return columns;
        }

        /// <summary>
        /// Returns the first constructor argument of a DataTableColumnNameAttribute as text, or the
        /// member name when the attribute is absent.
        /// </summary>
        private protected string getDataTableAttributeColumnName(MemberInfo prop)
            => prop.CustomAttributes.FirstOrDefault(p => 
                p.AttributeType == typeof(DataTableColumnNameAttribute))
            ?.ConstructorArguments.FirstOrDefault().Value.ToString() ?? prop.Name;

        internal void UpdateColumnNameVisibility(HashSet<string> visibleColumnNames = null)
        {
            // A null or empty set hides every column. Example: with columns A, B and C, visible
            // {A, C} and ignored {C}, only A is shown and B and C are hidden.
            var columnsToShow = visibleColumnNames == null || visibleColumnNames.Count == 0
                ? new List<IManagedDataGridColumn>()
                : ColumnNames.Where(p => 
                        visibleColumnNames.Contains(p.Header) && !_alwaysIgnoredColumns.Contains(p.Header))
                    .ToList();
            var columnsToHide = ColumnNames.Except(columnsToShow).ToList();
            columnsToShow.ForEach(column => column.IsVisible = true);
            columnsToHide.ForEach(p => p.IsVisible = false);
        }

        /// <summary>
        /// A header that matches no column reports false.
        /// </summary>
        internal bool GetIsVisible(string columnName)
            => ColumnNames.FirstOrDefault(p => p.Header == columnName)?.IsVisible ?? false;
        public List<T> Objects { get; set; } = new List<T>();
        /// <summary>
        /// The same list instance is handed to the command set, so visibility changes made here are
        /// seen there.
        /// </summary>
        public List<IManagedDataGridColumn> ColumnNames { get; private protected set; } = new List<IManagedDataGridColumn>();
        private HashSet<string> _alwaysIgnoredColumns = new HashSet<string>();
        public ManagedDataGridDataModel() { }
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
