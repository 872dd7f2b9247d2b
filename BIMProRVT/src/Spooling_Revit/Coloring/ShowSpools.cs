/*
 * Toggles a two-color "spooled" display in the active view. Elements that belong to an assembly
 * turn blue and all other elements turn red. Running the command again on the same view strips
 * those overrides. A static dictionary remembers, for each view id, whether the view is currently
 * colored, so the toggle state lasts across runs as long as the class stays loaded. This command
 * always opens its own transaction, so it must be called when no transaction is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using Revit_Core.Commands;

namespace Spooling_Revit.Coloring
{
    class ShowSpools : IGetsRevitResult
    {
        #region Internal Fields

        /// <summary>
        /// Maps each view id to true when its spooled colors are currently shown. It is created
        /// lazily on first run.
        /// </summary>
        internal static Dictionary<ElementId, bool> ViewIdIsColoreds;

        #endregion

        #region Private Properties
        private UIDocument UIDocument { get; }
        #endregion

        #region Interface Implementation

        public Result GetResult()
        {
            return showSpooled();
        }

        #endregion

        #region Constructors

        public ShowSpools(UIDocument uiDoc)
        {
            UIDocument = uiDoc;
        }

        #endregion

        #region Private Methods

        private Result showSpooled()
        {
            if (ViewIdIsColoreds == null) ViewIdIsColoreds = new Dictionary<ElementId, bool>();

            var _doc = UIDocument.Document;

            var _av = UIDocument.ActiveView;

            var _progressForm = new ProgressForm("Show Spooled", "Coloring Spooled Elements:\n", 3, false, true, true);

            using (var _t = new Transaction(_doc, "Show Spooled"))
            {
                _t.Start();
                try
                {
                    var _elements = Selections.GetActiveViewElements(_doc);
                    var _show = true;

                    // A view not yet in the dictionary is treated as uncolored, so the first run
                    // on any view applies the colors.
                    if (ViewIdIsColoreds.ContainsKey(_av.Id)) _show = !ViewIdIsColoreds[_av.Id];

                    _progressForm.Increment();

                    if (_show)
                    {
                        ApplyColors(_doc, _av, _elements);
                    }
                    else
                    {
                        StripColors.Strip(_av, _elements);
                    }

                    _progressForm.Increment();

                    // The new state is saved before commit. A failed run is rolled back, but its
                    // state update may already be in the dictionary.
                    if (ViewIdIsColoreds.ContainsKey(_av.Id)) ViewIdIsColoreds[_av.Id] = _show;
                    else ViewIdIsColoreds.Add(_av.Id, _show);

                    _t.Commit();

                    _progressForm.Close();
                }
                catch (Exception ex)
                {
                    _t.RollBack();
                    _progressForm.Close();
                    Log.Instance.Error(ex);
                }
            }

            return Result.Cancelled;
        }

        #endregion
        #region Internal Methods

        /// <summary>
        /// Sorts elements by assembly membership: members get the blue override and everything else
        /// gets the red one. Nothing is changed when the view does not allow graphics overrides.
        /// </summary>
        internal static void ApplyColors(Document doc, View view, List<Element> elements)
        {
            var _assemblyMempers = elements.Where(p => p.AssemblyInstanceId != null && p.AssemblyInstanceId != ElementId.InvalidElementId).ToList();
            var _nonMembers = elements.Where(p => p.AssemblyInstanceId == null || p.AssemblyInstanceId == ElementId.InvalidElementId).ToList();


            // First throws when the document has no solid fill pattern. This method has no catch
            // of its own, so the exception reaches the caller's handler.
            var _fpe = new FilteredElementCollector(doc)
                .OfClass(typeof(FillPatternElement))
                .OfType<FillPatternElement>()
                .Where(p => p.GetFillPattern().IsSolidFill)
                .ToList()
                .First();

            var _redOgs = new ShowSpooledRedColorSetting().GetOverrideGraphicSettings(_fpe);
            var _blueOgs = new ShowSpooledBlueColorSetting().GetOverrideGraphicSettings(_fpe);

            if(view.AreGraphicsOverridesAllowed())
            {
                foreach (var _e in _assemblyMempers)
                {
                    if (_e != null && _e.IsValidObject) view.SetElementOverrides(_e.Id, _blueOgs);
                }

                foreach (var _e in _nonMembers)
                {
                    if (_e != null && _e.IsValidObject) view.SetElementOverrides(_e.Id, _redOgs);
                }

            }

        }

        #endregion

    }
}
