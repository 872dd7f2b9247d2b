/*
 * Describes a data-grid column by its header text and a visibility flag, and IsVisible raises
 * PropertyChanged so bound column visibility can follow it; equality is keyed on the header alone.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CydeVio
{
    public class ManagedDataGridColumn : INotifyPropertyChanged, IManagedDataGridColumn
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Header { get; set; }
        private bool isVisible;
        public bool IsVisible { get => isVisible; set { isVisible = value; OnPropertyChanged(nameof(IsVisible)); } }

        /// <summary>
        /// Two columns with the same Header are equal even when IsVisible differs, so a hash set
        /// keeps one column per header, and GetHashCode uses only Header to stay consistent with
        /// this.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ManagedDataGridColumn column &&
                   Header == column.Header;
        }

        public override int GetHashCode()
        {
            return -1422453376 + EqualityComparer<string>.Default.GetHashCode(Header);
        }
    }
}
