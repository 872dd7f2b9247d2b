/*
 * One checkable row in the conflict grid. IsChecked raises PropertyChanged on every set, so checks
 * changed in code, as by Select All, show up in bindings. The description and the joined Revit
 * drawing names are computed each time they are read.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using System.Collections.Generic;
using System.ComponentModel;

namespace Spooling
{
    public class SyncFabProView : INotifyPropertyChanged
    {
        private bool _isChecked;
        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                onChanged(nameof(IsChecked));
            }
        }

        public ConflictType ConflictType { get; set; }
        public string ConflictTypeDescription { get { return ConflictType.GetDescription(); } }
        public string FabProDrawing { get; set; }
        public List<string> RevitDrawings { get; set; }
        /// <summary>
        /// Joins with newlines for display in a single cell; a null RevitDrawings list makes
        /// string.Join throw.
        /// </summary>
        public string RevitDrawingsConcat { get { return string.Join("\n", RevitDrawings); } }
        public List<string> UniqueIds { get; set; }

        private void onChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public SyncFabProView(ConflictType type, string fabProDrawing, List<string> uniqueIds, List<string> revitDrawings)
        {
            ConflictType = type;
            // The lists are stored as given, not copied, so later changes to the source conflict's
            // lists appear in this row.
            UniqueIds = uniqueIds;
            FabProDrawing = fabProDrawing;
            RevitDrawings = revitDrawings;
        }
    }
}
