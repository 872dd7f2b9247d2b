/*
 * Compares two versions of a table of keyed objects and sorts them into added, removed, unchanged
 * and modified sets. Compare turns both DataTables into T objects and indexes each side by GetKey.
 * It then classifies every key by whether it exists in one table or both. For keys in both, it
 * diffs every public property by reflection, skipping the ignorable names, and records the
 * differences as Change entries inside a ChangeGroup. Each output list is ordered by the ToString
 * text of its entries, and with ignoreParentlessObjects set, added and removed entries are further
 * filtered by their parent key.
 */
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BradeLia.ChangeTracking
{
    /// <summary>
    /// Holds the four outcome lists of one comparison. T supplies a key for matching objects across
    /// tables, a parent key for the optional parent filter, and a parameterless constructor.
    /// </summary>
    internal class ChangeComparisonResultSet<T> where T : IHasKey, IHasParentKey, new()
    {
        internal List<T> Added { get; set; } = new List<T>();
        internal List<T> Removed { get; set; } = new List<T>();
        internal List<T> NoChange { get; set; } = new List<T>();
        internal List<ChangeGroup> Modified { get; set; } = new List<ChangeGroup>();

        internal static ChangeComparisonResultSet<T> Compare(DataTable currentTable, DataTable otherTable, HashSet<string> ignorableProperties, bool ignoreParentlessObjects)
        {
            //Set up the result variable
            var result = new ChangeComparisonResultSet<T>();

            try
            {
                // Distinct relies on T's own equality. If two objects that are not equal share a
                // key, ToDictionary throws, and the catch below logs it and returns an empty
                // result.
                var _otherObjects = otherTable.FromDataTable<T>();
                var _otherLookup = _otherObjects.Distinct().ToDictionary(p => p.GetKey(), p => p);

                var _currentObjects = currentTable.FromDataTable<T>();
                var _currentLookup = _currentObjects.Distinct().ToDictionary(p => p.GetKey(), p => p);


                // Added means present in the current table with no same-key object in the other
                // table; Removed below is the mirror image.
                var _added = _currentObjects.Where(p => !_otherLookup.ContainsKey(p.GetKey())).OrderBy(p => p.ToString()).ToList();
                var _removed = _otherObjects.Where(p => !_currentLookup.ContainsKey(p.GetKey())).OrderBy(p => p.ToString()).ToList();
                var _modified = new List<ChangeGroup>();
                var _noChange = new List<T>();

                //Search through the old objects to find matches for them
                foreach (var _key in _otherObjects.Except(_removed))
                {
                    //If we've found a copy of the current object in the other file
                    if (_currentLookup.ContainsKey(_key.GetKey()))
                    {
                        //Get the version of the object from the current table
                        var _foundObject = _currentLookup[_key.GetKey()];
                        // The surrounding loop walks the other-table objects minus the removed
                        // ones. Except also drops repeated equal objects, so each one is compared
                        // once against its current-key match.
                        var _changes = new List<Change>();

                        //Iterate through all properties of the objects
                        foreach (var _property in _key.GetType().GetProperties())
                        {
                            //And ignore the ignorable properties
                            if (!ignorableProperties.Contains(_property.Name))
                            {
                                //Check to see if the values are different
                                var _previousPropertyValue = _property.GetValue(_key);
                                var _currentPropertyValue = _property.GetValue(_foundObject);

                                var _valuesAreDifferent = false;

                                // Two nulls count as equal and exactly one null counts as
                                // different. Otherwise the previous value's Equals decides, so a
                                // boxed int 5 against a boxed long 5 is reported as a change,
                                // while two boxed doubles 2.5 are not.
                                if ((_previousPropertyValue == null && _currentPropertyValue != null) || (_previousPropertyValue != null && _currentPropertyValue == null))
                                    _valuesAreDifferent = true;
                                else if (_previousPropertyValue != null && _currentPropertyValue != null && !_previousPropertyValue.Equals(_currentPropertyValue))
                                    _valuesAreDifferent = true;

                                if (_valuesAreDifferent)
                                {
                                    _changes.Add(new Change()
                                    {
                                        Name = _property.Name,
                                        CurrentValue = _currentPropertyValue,
                                        PreviousValue = _previousPropertyValue
                                    });
                                }
                            }
                        }


                        // An object with no differing property goes to NoChange in its
                        // previous-table version.
                        if (_changes.Count == 0)
                        {
                            _noChange.Add(_key);
                        }
                        else
                        {
                            // The group is named after the runtime type name of the current object
                            // and keeps both versions together with their change list.
                            var _changeGroup = new ChangeGroup(_foundObject?.GetType().Name)
                            {
                                Previous = _key,
                                Current = _foundObject,
                                Changes = _changes
                            };

                            _modified.Add(_changeGroup);
                        }
                    }
                }

                // Sorting by ToString makes the output order independent of row order. For a
                // ChangeGroup that text is the previous object's text followed by its change
                // lines.
                _noChange = _noChange.OrderBy(p => p.ToString()).ToList();
                _modified = _modified.OrderBy(p => p.ToString()).ToList();


                var _addedWithParentlessRemoved = new List<T>();
                var _removedWithOrphansRemoved = new List<T>();

                // When requested, an added object survives only if some other-table object has the
                // same parent key, and a removed object survives only if its parent key occurs in
                // the current table. For example, an added object with parent key "P1" is dropped
                // when no other-table object has parent key "P1".
                if (ignoreParentlessObjects)
                {
                    var _otherParentLookup = new HashSet<string>(_otherObjects.Select(p => p.GetParentKey()).Distinct());
                    var _currentParentLookup = new HashSet<string>(_currentObjects.Select(p => p.GetParentKey()).Distinct());

                    // These two lists collect the entries to drop; the assignments below subtract
                    // them from the sorted lists, which keeps the sorted order.
                    _addedWithParentlessRemoved = _added.Where(p => !_otherParentLookup.Contains(p.GetParentKey())).ToList();
                    _removedWithOrphansRemoved = _removed.Where(p => !_currentParentLookup.Contains(p.GetParentKey())).ToList();
                }


                result.Added = ignoreParentlessObjects ? _added.Except(_addedWithParentlessRemoved).ToList() : _added;
                result.Removed = ignoreParentlessObjects ? _removed.Except(_removedWithOrphansRemoved).ToList() : _removed;
                result.NoChange = _noChange;
                result.Modified = _modified;

            }
            catch (Exception ex)
            {
                // Any failure, such as a null ignorableProperties set or a shared key, is logged
                // and swallowed. Because the lists reach the result only at the end, the caller
                // then gets four empty lists.
                BradeLia.Logging.Log.Instance.Error(ex);
            }

            return result;
        }
    }


    /// <summary>
    /// Pairs the previous and current versions of one matched object with the property changes
    /// between them, and exposes text forms of each for display.
    /// </summary>
    internal class ChangeGroup
    {
        private string _name;
        internal object Previous { get; set; }
        internal object Current { get; set; }
        internal List<Change> Changes { get; set; }

        /// <summary>
        /// Uses the name given at construction. If that is blank, it falls back to the previous
        /// object's text when both versions are set, and to empty text otherwise. A non-blank
        /// fallback is cached in _name.
        /// </summary>
        public string Name { get { if (string.IsNullOrWhiteSpace(this._name)) { this._name = this.Previous == null || this.Current == null ? string.Empty : this.Previous.ToString(); } return this._name; } }
        public string PreviousString { get { return Previous == null ? string.Empty : Previous.ToString(); } }
        public string CurrentString { get { return Current == null ? string.Empty : Current.ToString(); } }
        /// <summary>
        /// Empty when there are no changes; otherwise one Change text per line.
        /// </summary>
        public string ChangesString { get { return Changes == null || Changes.Count == 0 ? string.Empty : string.Join(Environment.NewLine, Changes.Select(p => p.ToString())); } }

        public ChangeGroup()
        {
        }

        public ChangeGroup(string name)
        {
            this._name = name;
        }


        /// <summary>
        /// Changes must be non-null whenever both versions are set, since it is read here without a
        /// null check. If either version is missing, the result is empty text.
        /// </summary>
        public override string ToString()
        {
            if (Previous != null && Current != null)
            {
                return this.Previous.ToString() + ": " + string.Join(Environment.NewLine, Changes.Select(p => p.ToString()));
            }

            return string.Empty;
        }
    }
}
