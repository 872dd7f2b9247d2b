/*
 * Colors piping and fabrication elements by the service they belong to. The command collects the
 * selected elements, or the active view's elements if nothing is selected, and keeps those in a
 * fixed set of categories. It asks the user for per-service color settings and then calls Color.
 * Color groups the elements by service name, applies a solid-fill graphics override in the view,
 * and writes the color name and an RGB JSON string into shared parameters. Each assembly is then
 * given the color name used by most of its members. Color can run inside a caller's open
 * transaction or open its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.BRADELIA.WPF;
using BradeLia.Data;
using static BradeLia.Data.KeyDefs;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using Revit_Core.Commands;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Parameters;
using Autodesk.Revit.DB.Structure;
using AssemblyInstance = Autodesk.Revit.DB.AssemblyInstance;

namespace Spooling_Revit.Coloring
{
    class ColorServices : IGetsRevitResult
    {
        #region Private Properties

        private UIDocument UIDocument { get; }
        private Document Doc { get; }
        private View View { get; }

        #endregion

        #region Interface Implementation

        public Result GetResult()
        {
            return colorServices();
        }

        #endregion

        #region Constructors

        public ColorServices(UIDocument uiDoc, View view)
        {
            UIDocument = uiDoc;
            Doc = uiDoc?.Document;
            View = view;
        }

        #endregion

        #region Private methods

        private Result colorServices()
        {

            // Element categories are matched by their integer category ids. An element with no
            // category is always dropped.
            var _elements = Selections.GetSelectedOrActiveViewElements(UIDocument);
            HashSet<int> _supportedCategories = new HashSet<int>()
            {-2008212, -2008208, -2008221, -2008193, -2008198,-2008220,-2008203,-2008044,
             -2008050, -2008049, -2008055,-2008122, -2008000, -2008020, -2008010, -2008016,
              -2008123, -2008124, -2008130, -2008126, -2008132, -2008128};
            var _validElementIds = _elements.Where(p => p.Category != null && _supportedCategories.Contains(p.Category.Id.IntegerValue)).Select(p => p.Id).ToList();

            if (_validElementIds.Count == 0)
            {
                TaskDialog.Show("No Valid Elements", "No Valid Elements in Selection or View.  Adjust your Selection or Active View and try again.");
                return Result.Cancelled;
            }

            // The dialog's service list is built from every collected element, not only the
            // supported ones. Distinct runs before the null filter, so a null service name appears
            // at most once and is then removed.
            var _serviceNames = _elements.Select(p => ElementUtils.GetElementServiceName(p, Doc)).Distinct().Where(p => p is object).ToList();

            var _dlg = new RunColorServicesDlg(Doc.Title, _serviceNames);
            _dlg.ShowDialog();

            if (!_dlg.DialogResult.GetValueOrDefault()) return Result.Cancelled;

            var _settings = _dlg.Settings;
            // An empty or missing settings list ends the command before anything is modified.
            if (_settings == null || _settings.Settings == null || _settings.Settings.Count == 0) return Result.Cancelled;

            Color(Doc, View, _validElementIds, _settings);

            return Result.Cancelled;
        }

        #endregion

        /// <summary>
        /// Returns the ids of elements that were recolored, or null if any step threw. In that case
        /// the transaction this method opened is rolled back.
        /// </summary>
        internal static List<ElementId> Color(Document doc, View view, IEnumerable<ElementId> elementIds, ServiceColorSettings serviceColorSettings)
        {
            var _serviceHelpers = serviceColorSettings.Settings.Where(p => p.IsVisible && p.IsChecked).ToList();
            // The progress maximum is the number of checked and visible services plus two. That
            // covers one step after grouping, one per service that has elements, and one before
            // commit. Services with no matching elements never advance the bar.
            var _progressForm = new ProgressForm("Coloring Services", $"Coloring Services:{Environment.NewLine}", _serviceHelpers.Count + 2);
            var _affectedIds = new List<ElementId>();
            // Maps each service name to its valid elements. Elements with a null or empty service
            // name are left out and are never colored.
            var _elementsDict = new Dictionary<string, List<Element>>();

            foreach (var _elementId in elementIds)
            {
                var _element = doc.GetElement(_elementId);

                if (_element == null || !_element.IsValidObject) continue;

                var _service = ElementUtils.GetElementServiceName(_element, doc);

                if (string.IsNullOrEmpty(_service)) continue;


                if (_elementsDict.ContainsKey(_service))
                {
                    _elementsDict[_service].Add(_element);
                }
                else
                {
                    _elementsDict.Add(_service, new List<Element> { _element });
                }
            }


            _progressForm.Increment();

            using (var _t = new Transaction(doc, "Color Services"))
            {
                // A transaction is opened only when the document is not already modifiable. When a
                // caller already holds an open transaction, the changes join it and the HasStarted
                // checks below leave commit and rollback to the caller.
                if (!doc.IsModifiable) _t.Start();

                try
                {
                    // First throws if the document has no solid fill pattern. The catch below then
                    // rolls back and returns null.
                    var _fpe = new FilteredElementCollector(doc)
                        .OfClass(typeof(FillPatternElement))
                        .Cast<FillPatternElement>()
                        .Where(p => p.GetFillPattern().IsSolidFill)
                        .ToList()
                        .First();

                    // For each assembly instance id, counts how many of its colored members
                    // received each color name.
                    var _eleColorDict = new Dictionary<ElementId, Dictionary<string, int>>();

                    foreach (var _s in _serviceHelpers)
                    {

                        // One override set is built per service and shared by all of that
                        // service's elements.
                        var _ogs = _s.GetOverrideGraphicSettings(_fpe);
                        if (_elementsDict.ContainsKey(_s.ServiceName))
                        {
                            foreach (var _elem in _elementsDict[_s.ServiceName])
                            {
                                view.SetElementOverrides(_elem.Id, _ogs);

                                _elem.get_Parameter(FpServiceColorName.GUID).SetParameterValue(_s.ColorName);
                                // Written as JSON with alpha fixed at 255. For example, R=0,
                                // G=128, B=255 gives {"A":255,"R":0,"G":128,"B":255}.
                                var _rgb = $"{{\"A\":255,\"R\":{_s.R},\"G\":{_s.G},\"B\":{_s.B}}}";
                                _elem.get_Parameter(FpServiceColorRgb.GUID).SetParameterValue(_rgb);

                                // Elements outside any assembly are recorded here and skip the
                                // assembly tally.
                                if (_elem.AssemblyInstanceId == ElementId.InvalidElementId)
                                {
                                    _affectedIds.Add(_elem.Id);
                                    continue;

                                }

                                // An assembly member whose service has no color name keeps its
                                // override and parameters, but is neither tallied nor added to the
                                // returned ids.
                                if (_s.ColorName == null) continue;

                                if (_eleColorDict.ContainsKey(_elem.AssemblyInstanceId))
                                {
                                    var _colorDict = _eleColorDict[_elem.AssemblyInstanceId];

                                    if (_colorDict.ContainsKey(_s.ColorName))
                                    {
                                        _colorDict[_s.ColorName]++;
                                    }
                                    else
                                    {
                                        _colorDict.Add(_s.ColorName, 1);
                                    }

                                }
                                else
                                {
                                    _eleColorDict.Add(_elem.AssemblyInstanceId, new Dictionary<string, int> { { _s.ColorName, 1 } });
                                }


                                _affectedIds.Add(_elem.Id);
                            }

                            _progressForm.Increment();
                        }
                    }

                    foreach (var _kvp in _eleColorDict)
                    {
                        // Picks the color name with the highest member count. OrderByDescending is
                        // stable, so on a tie the name first added for that assembly wins. For
                        // example, members counted Red=3 and Blue=1 give the assembly Red.
                        var _colorName = _kvp.Value.OrderByDescending(p => p.Value).First().Key;


                        var _elem = doc.GetElement(_kvp.Key);
                        if (_elem != null && _elem.IsValidObject && _elem is AssemblyInstance _ai)
                        {
                            _ai.get_Parameter(FpServiceColorName.GUID).SetParameterValue(_colorName);
                        }
                    }

                    _progressForm.Increment();
                    if (_t.HasStarted()) _t.Commit();
                }
                catch (Exception ex)
                {
                    if (_t.HasStarted()) _t.RollBack();
                    Log.Instance.Error(ex);
                    _progressForm.Close();
                    // ServiceColorsJson is cleared on both the failure path and the success path.
                    FabPro1.ServiceColorsJson = null;
                    return null;
                }
            }

            _progressForm.Close();

            FabPro1.ServiceColorsJson = null;

            return _affectedIds;
        }

    }
}
