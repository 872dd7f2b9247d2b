/*
 * Holds one FabProObject's display fields for editing in the UI and for export as a CSV row. The
 * one-argument constructor copies seven fields from the object, and the longer one lets a caller
 * supply them directly. Description, MaterialName, Size and the two end preps have setters that
 * raise PropertyChanged. SpoolName and Type are fixed after construction. Setters change only this
 * view's fields, not the wrapped object, and GetCSVLine writes them in the same column order as
 * CSVHeader.
 */
using BradeLia.Controllers;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.ComponentModel;


namespace ObroLix.ProjectManagement.Views
{
    internal class FabProObjectView : INotifyPropertyChanged
    {
        #region members

        private FabProObject _fabproObject;

        /// <summary>
        /// Copies taken at construction. Edits through the setters change these fields and leave
        /// _fabproObject as it was.
        /// </summary>
        private string _spoolName;
        private string _type;
        private string _description;
        private string _materialName;
        private string _size;
        private string _endPrep1;
        private string _endPrep2;

        
        #endregion

        #region properties
        public string SpoolName
        {
            get
            {
                return _spoolName;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                onChanged("Description");
            }
        }
        public string MaterialName
        {
            get
            {
                return _materialName;
            }
            set
            {
                _materialName = value;
                onChanged("MaterialName");
            }
        }
        public string Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                onChanged("Size");
            }
        }
        public string EndPrep1
        {
            get
            {
                return _endPrep1;
            }
            set
            {
                _endPrep1 = value;
                onChanged("EndPrep1");
            }
        }
        public string EndPrep2
        {
            get
            {
                return _endPrep2;
            }
            set
            {
                _endPrep2 = value;
                onChanged("EndPrep2");
            }
        }
        #endregion
        #region class members
        /// <summary>
        /// A field that contains a comma, quote or line break is quoted, so it stays in one column.
        /// </summary>
        private static string _csvDelimiter = ",";
        /// <summary>
        /// Static field initializers run in textual order, so _csvDelimiter is already "," when
        /// this is built. If the delimiter were declared below it, it would still be null here and
        /// the header would lose its separators. The seven columns match the order used by
        /// GetCSVLine.
        /// </summary>
        internal static string CSVHeader = "Spool Name" + _csvDelimiter + "Type" + _csvDelimiter + "Description" + _csvDelimiter + "Material Name" + _csvDelimiter + "Size" + _csvDelimiter + "End Prep. 1" + _csvDelimiter + "End Prep. 2";

        #endregion
        #region ctor
        /// <summary>
        /// The constructor arguments read properties of fabProObject before any body runs, so a
        /// null object throws NullReferenceException.
        /// </summary>
        public FabProObjectView(FabProObject fabProObject) : this(fabProObject, fabProObject.DrawingName, fabProObject.ObjectType_String, fabProObject.Description, fabProObject.MaterialName, fabProObject.Size, fabProObject.EndPrep1, fabProObject.EndPrep2)
        {
        }
        public FabProObjectView(FabProObject fabproObject, string spoolName, string type, string description, string materialName, string size, string endPrep1, string endPrep2)
        {
            _fabproObject = fabproObject;

            _spoolName = spoolName;
            _type = type;
            _description = description;
            _materialName = materialName;
            _size = size;
            _endPrep1 = endPrep1;
            _endPrep2 = endPrep2;
        }
        #endregion
        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        // notify the UI of a member property changing
        private void onChanged(string sProp)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(sProp));
        }
        #endregion // INotifyPropertyChanged members

        /// <summary>
        /// Null values become empty strings before the delimiter-aware escape, so a missing value
        /// still produces a column.
        /// </summary>
        private static string csvField(string value) => DataTableExtensions.escape(value ?? string.Empty, _csvDelimiter);

        /// <summary>
        /// Each field goes through csvField and the fields are joined with the delimiter, giving
        /// seven columns in CSVHeader order.
        /// </summary>
        public string GetCSVLine()
        {            
            // A null field becomes an empty column.
            return csvField(SpoolName) + _csvDelimiter + csvField(Type) + _csvDelimiter + csvField(Description) + _csvDelimiter + csvField(MaterialName) + _csvDelimiter + csvField(Size) + _csvDelimiter + csvField(EndPrep1) + _csvDelimiter + csvField(EndPrep2);
        }
        /// <summary>
        /// Returns the object given at construction, which does not reflect edits made through this
        /// view's setters.
        /// </summary>
        public FabProObject GetFabProObject()
        {
            return _fabproObject;
        }
    }
}
