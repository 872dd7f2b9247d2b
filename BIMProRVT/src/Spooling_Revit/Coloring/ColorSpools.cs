/*
 * Colors fabrication spools, which are assembly instances, using per-spool-number color settings.
 * The command takes selected assemblies, or the active view's assemblies if none are selected, and
 * asks the user for settings. It then calls Color. Color pairs each setting with a solid-fill
 * override and reads each assembly's spool number from the last character of its type name. It
 * applies that spool's override to the assembly's members, and writes an image type and an RGB
 * JSON string onto the assembly and eligible members. Like the service coloring, it joins a
 * caller's open transaction when one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Parameters;
using ObroLix.BRADELIA.WPF;
using static BradeLia.Data.KeyDefs;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using Revit_Core.Commands;

namespace Spooling_Revit.Coloring
{
    class ColorSpools : IGetsRevitResult
    {
        #region Private Properties

        private UIDocument UIDocument { get; }
        private Document Doc { get; }
        private View View { get; }

        #endregion

        #region Interface Implementation

        public Result GetResult()
        {
            return colorSpools();
        }

        #endregion

        #region Constructors

        public ColorSpools(UIDocument uiDoc, View view)
        {
            UIDocument = uiDoc;
            Doc = uiDoc?.Document;
            View = view;
        }

        #endregion

        #region Private methods

        private Result colorSpools()
        {
            var _elements = Selections.GetSelectedElements(UIDocument, BuiltInCategory.OST_Assemblies);
            // An empty selection falls back to every assembly in the active view.
            if (_elements.Count == 0) _elements = Selections.GetActiveViewElements(Doc, BuiltInCategory.OST_Assemblies);
            if (_elements.Count == 0)
            {
                TaskDialog.Show("No Valid Assemblies",
                    "No Valid Assemblies in Selection or View.  Adjust your Selection or Active View and try again.");
                return Result.Cancelled;
            }

            var _dlg = new RunColorSpoolsDlg(Doc.Title);
            _dlg.ShowDialog();

            if (!_dlg.DialogResult.GetValueOrDefault()) return Result.Cancelled;

            var _settings = _dlg.Settings;
            if (_settings == null || _settings.Settings == null || _settings.Settings.Count == 0)
                return Result.Cancelled;

            // Only items that are actually AssemblyInstance objects are passed on. Other elements
            // in the assemblies category are ignored.
            Color(Doc, View, _elements.Where(p => p is AssemblyInstance).Select(p => p.Id), _settings);

            return Result.Cancelled;
        }


        #endregion
        #region Internal Methods

        /// <summary>
        /// Returns the ids of the assemblies that were processed, or null after a failure rolls
        /// back a transaction this method started.
        /// </summary>
        internal static List<ElementId> Color(Document doc, View view, IEnumerable<ElementId> assemblyInstanceIds, SpoolColorSettings spoolColorSettings)
        {
            // Two progress steps: one after the overrides are built, and one before commit.
            var _progressForm = new ProgressForm("Coloring Spools", $"Coloring Spools:{Environment.NewLine}", 2);
            var _affectedIds = new List<ElementId>();

            using (var _t = new Transaction(doc, "Color Spools"))
            {
                if (!doc.IsModifiable) _t.Start();

                try
                {
                    // Unlike the service coloring, a missing solid fill pattern gives null here
                    // instead of throwing, and that null is passed on to
                    // GetOverrideGraphicSettings.
                    var _fpe = new FilteredElementCollector(doc)
                        .OfClass(typeof(FillPatternElement))
                        .Cast<FillPatternElement>()
                        .FirstOrDefault(fpe => fpe.GetFillPattern().IsSolidFill);

                    // Caches one override set per setting, so assemblies that share a spool number
                    // reuse the same object.
                    var _spoolColorDict = new Dictionary<SpoolColorSetting, OverrideGraphicSettings>();

                    foreach (var _s in spoolColorSettings.Settings.Distinct())
                    {
                        if (_spoolColorDict.ContainsKey(_s)) continue;

                        var _ogs = _s.GetOverrideGraphicSettings(_fpe);
                        _spoolColorDict.Add(_s, _ogs);
                    }

                    _progressForm.Increment();

                    foreach (var _id in assemblyInstanceIds)
                    {
                        if (!(doc.GetElement(_id) is AssemblyInstance _ai) || !_ai.IsValidObject) continue;

                        var _spoolId = -1;

                        // Only the final character is parsed. A type name ending in "4" maps to
                        // spool 4, and a name whose last character is not a digit skips the
                        // assembly.
                        if (!int.TryParse(_ai.AssemblyTypeName.Substring(_ai.AssemblyTypeName.Length - 1), out _spoolId))
                            continue;

                        // When several settings share a spool number, the first one in the list is
                        // used.
                        var _settings = spoolColorSettings.Settings.FirstOrDefault(p => p.SpoolId == _spoolId);

                        if (_settings is null || !_spoolColorDict.ContainsKey(_settings)) continue;

                        var _ogs = _spoolColorDict[_settings];

                        if (_ogs != null)
                        {
                            // Member overrides are applied only when lines or surfaces are to be
                            // colored, or when transparency is above zero. The parameters below
                            // are written in every case.
                            if (_settings.ColorLines || _settings.ColorSurfaces ||
                                _settings.SurfaceTransparencyPercent > 0)
                            {
                                foreach (var _memid in _ai.GetMemberIds()) view.SetElementOverrides(_memid, _ogs);
                            }
                        }


                        var _col        = System.Drawing.Color.FromArgb(_settings.R, _settings.G, _settings.B);
                        // The color is turned into an image type, and both its id and its name are
                        // stored in the assembly's "Image" parameter.
                        var _imageType  = DrawingUtils.GetImageType(doc, _col);

                        _ai.LookupParameter("Image").SetParameterValue(_imageType.Id, _imageType.Name);

                        var _rgb = $"{{\"A\":255,\"R\":{_settings.R},\"G\":{_settings.G},\"B\":{_settings.B}}}";

                        _ai.get_Parameter(m_spool_color.GUID).SetParameterValue(_rgb);

                        // Members in categories listed in InvalidCatsForCalcs are excluded and
                        // keep their previous spool color value.
                        foreach (var _mem in _ai.GetMemberIds().Select(p => doc.GetElement(p))
                            .Where(x => !CategoryHelpers.InvalidCatsForCalcs
                                .Contains(((BuiltInCategory)x.Category.Id.IntegerValue)))
                            .ToList())
                        {
                            if(_mem is null) continue;
                            if(!_mem.IsValidObject) continue;
                            _mem.get_Parameter(m_spool_color.GUID).SetParameterValue(_rgb);
                        }


                        _affectedIds.Add(_id);
                    }

                    _progressForm.Increment();
                    if (_t.HasStarted()) _t.Commit();
                }
                catch (Exception ex)
                {
                    if (_t.HasStarted()) _t.RollBack();
                    _progressForm.Close();
                    _affectedIds = null;
                    Log.Instance.Error(ex);
                }
            }

            _progressForm.Close();
            return _affectedIds;
        }

        #endregion
    }
}
