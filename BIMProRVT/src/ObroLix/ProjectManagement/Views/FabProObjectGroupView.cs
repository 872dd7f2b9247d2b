/*
 * Presents a group of FabProObject items as a single display row. Count, Weight and Length are
 * computed across every item in the group. The text fields (type, job, package, spool, material,
 * size, service, insulation and end preps) are read from the first item only. No value is cached,
 * so each property read evaluates the collection again and reflects its current contents. Length
 * is formatted through a UnitFormatter built from the Revit Document when one was given, and shown
 * as a plain number otherwise.
 */
using ObroLix.HELPERS;
using BradeLia.Controllers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


using Autodesk.Revit.DB;


namespace ObroLix.ProjectManagement.Views
{
    internal class FabProObjectGroupView : INotifyPropertyChanged
    {
        private IEnumerable<FabProObject> _fabproObjects;

        /// <summary>
        /// Kept as a double so Count is formatted the same way as the weight and length sums. A
        /// null collection gives 0, so Count shows "0"; three items show "3".
        /// </summary>
        private double _count
        {
            get
            {
                if (_fabproObjects == null)
                    return 0;

                return _fabproObjects.Count();
            }
        }
        public string Count
        {
            get
            {
                return _count.ToString();
            }
        }

        public string Type
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                // Like the other text properties, this reads only the first item. An empty
                // collection makes FirstOrDefault return null, and the ?. operator then returns
                // null instead of throwing.
                return _fabproObjects.FirstOrDefault()?.ObjectType_String;
            }
        }
        public string JobName
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.JobTitle;
            }
        }

        public string PackageName
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.PackageName;
            }
        }
        public string SpoolName
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.DrawingName;
            }
        }
        public string Description
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.Description;
            }
        }
        public string MaterialName
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.MaterialName;
            }
        }
        public string Size
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.Size;
            }
        }

        private double _weight
        {
            get
            {
                if (_fabproObjects == null)
                    return 0;

                // Items whose Weight has no value are skipped before summing, and the total is
                // rounded to two decimal places. For example, weights 1.234, 2.5 and none give
                // 3.734, which rounds to 3.73.
                return Math.Round(_fabproObjects.Where(p => p.Weight.HasValue).Sum(p => p.Weight.Value), 2);
            }
        }
        public string Weight
        {
            get
            {
                return _weight.ToString();
            }
        }
        public string ServiceName
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.ServiceName;
            }
        }
        public string Insulation
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.Insulation;
            }
        }
        private double _length
        {
            get
            {
                if (_fabproObjects == null)
                    return 0;

                // Sums only the lengths that have a value and rounds the total to two places
                // before any unit formatting. An empty or null collection gives 0.
                return Math.Round(_fabproObjects.Where(p => p.Length.HasValue && p.Length.HasValue).Sum(p => p.Length.Value), 2);
            }
        }
        public string Length
        {
            get
            {
                // With a formatter, the length is displayed in the document's length units. When
                // the view was built with a null Document, the raw rounded number is shown
                // instead.
                if (_unitFormatter != null)
                    return _unitFormatter.Display(_length, UnitType.Length);
                else
                    return _length.ToString();
            }
        }

        public string EndPrep1
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.EndPrep1;
            }
        }
        public string EndPrep2
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.EndPrep2;
            }
        }

        public string EndPrep3
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.EndPrep3;
            }
        }
        public string EndPrep4
        {
            get
            {
                if (_fabproObjects == null)
                    return default(string);

                return _fabproObjects.FirstOrDefault()?.EndPrep4;
            }
        }
        /// <summary>
        /// Stays null unless a Document is passed to the constructor; Length checks for this before
        /// using it.
        /// </summary>
        private UnitFormatter _unitFormatter;

        /// <summary>
        /// doc may be null, in which case only Length formatting is affected. fabproObjects may
        /// also be null; every getter then falls back to 0 or null.
        /// </summary>
        public FabProObjectGroupView(Document doc, IEnumerable<FabProObject> fabproObjects)
        {
            _fabproObjects = fabproObjects;

            if (doc != null)
                _unitFormatter = new UnitFormatter(doc);
        }

        // notify UI of property change
        public event PropertyChangedEventHandler PropertyChanged;

        private void onChanged(string sProp)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(sProp));
        }

        /// <summary>
        /// Returns the same enumerable reference that was passed to the constructor.
        /// </summary>
        public IEnumerable<FabProObject> GetFabProObjects()
        {
            return _fabproObjects;
        }
    }
}
