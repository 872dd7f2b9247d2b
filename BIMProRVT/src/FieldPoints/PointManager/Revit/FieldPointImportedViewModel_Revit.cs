/*
 * Backs an imported field point with type names taken from a Revit family in the active document.
 * When the family constructor runs and IsNewVersion is false, the names of every type of that
 * family are added to a static list shared by all instances, skipping duplicates, and listeners
 * are told when the list grew. GetAvailablePointTypes returns that list, or an empty one, for
 * new-version points and defers to the base class otherwise.
 */
using Autodesk.Revit.UI;
using ObroLix.FieldPoints.PointManager.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System;

namespace FieldPoints.PointManager.Revit
{
    public class FieldPointImportedViewModel_Revit : FieldPointImportedViewModel
    {
        /// <summary>
        /// Shared across all instances. It is created on first use and only ever grows.
        /// </summary>
        private static IList<string> _newPointTypes;

        public FieldPointImportedViewModel_Revit()
        { }

        public FieldPointImportedViewModel_Revit(UIApplication application,
                                                 Family family) : this()
        {
            getPointTypes(application, family);
        }

        protected override IList<string> GetAvailablePointTypes()
        {
            if (IsNewVersion)
            {
                // Before any collection has run, an empty list is returned instead of null.
                return _newPointTypes ?? new List<string>();
            }

            return base.GetAvailablePointTypes();
        }

        private void getPointTypes(UIApplication application, Family family)
        {
            bool typesUpdated = false;
            if (_newPointTypes == null)
            {
                _newPointTypes = new List<string>();
            }

            if (!IsNewVersion)
            {
                try
                {
                    var symbolIds = family.GetFamilySymbolIds()?.ToList();
                    if (symbolIds != null && symbolIds.Any())
                    {
                        foreach (var symbolId in symbolIds)
                        {
                            // Type elements are looked up in the active document, so the family
                            // must belong to that document.
                            var element = application.ActiveUIDocument.Document.GetElement(symbolId);
                            if (element != null)
                            {
                                if (!_newPointTypes.Contains(element.Name))
                                {
                                    typesUpdated = true;
                                    _newPointTypes.Add(element.Name);
                                }
                            }
                        }

                        if (typesUpdated)
                        {
                            NotifyPropertyChanged("AvailablePointTypes");
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
