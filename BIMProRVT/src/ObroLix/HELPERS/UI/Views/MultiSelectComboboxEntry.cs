/*
 * Bindable entry for a multi-select combo box. Name, Value and IsChecked raise PropertyChanged
 * whenever set, even to the same value. Equality and hashing depend only on ID.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS.UI.Views
{
    class MultiSelectComboboxEntry : INotifyPropertyChanged
    {
        private string _name;
        private string _value;
        private bool _isChecked;


        /// <summary>
        /// Changing ID raises no change notice. It is also the key for Equals and GetHashCode, so
        /// it should not change while the entry sits in a hashed collection.
        /// </summary>
        public int ID { get; set; }
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.onChanged("Name");
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                this.onChanged("Value");
            }
        }

        /// <summary>
        /// Nullable so it can bind to a three-state check box. Null is stored as false, so the
        /// getter never returns null.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value.HasValue)
                {
                    _isChecked = value.Value;
                    this.onChanged("IsChecked");
                }
                else
                {
                    _isChecked = false;
                    this.onChanged("IsChecked");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// private protected allows calls only from this class and from subclasses in the same
        /// assembly.
        /// </summary>
        private protected void onChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Two entries with the same ID are equal whatever their Name, Value or IsChecked.
        /// </summary>
        public override bool Equals(object obj)
        {
            MultiSelectComboboxEntry entry = obj as MultiSelectComboboxEntry;
            if (entry == null)
                return false;
            else
                return this.ID == entry.ID ? true : false;
        }

        /// <summary>
        /// Depends only on ID, matching Equals. For example, ID 5 gives 1213502048 + 5 =
        /// 1213502053, because an int's hash is its own value. The sum wraps on overflow since
        /// arithmetic is unchecked by default.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1213502048;
            hashCode = hashCode + ID.GetHashCode();
            return hashCode;
        }
    }
}
