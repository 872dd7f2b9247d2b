/*
 * Gathers fabrication hangers from the current selection or from an interactive pick, groups them
 * into HangerSets and writes sequential names to each hanger and its points. The constructor
 * collects the elements and builds the sets through HangerSetFactory, and Preview and
 * RenumberElements both work on that list. Sorting happens in getSortedHangerSets, using the
 * inherited Direction and each hanger's bounding box in the active view. After renumbering, the
 * next starting number is written back to the settings and saved to XML, so a later run continues
 * the sequence.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.Hangers.DataModel;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementSets;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    internal class ReNumberDataModel_Revit : ReNumberDataModel
    {
        #region ViewModels
        private List<HangerSet> _hangerSets;
        #endregion

        #region Revit Member Elements
        private Autodesk.Revit.UI.UIDocument ActiveUIDoc;
        private HangerSetFactory _hangerSetFactory;
        #endregion

        #region Internal Members
        internal List<HangerSet> HangerSets
        {
            get
            {
                if (_hangerSets == null)
                {
                    getSortedHangerSets();
                }
                return _hangerSets;
            }
        }
        #endregion

        #region Private Members
        private View ActiveView => ActiveUIDoc.ActiveView;
        private Document Doc => ActiveUIDoc.Document;

        private ReNumberSettings _settings => Settings.XMLSettings;
        private string _prefix => _settings.Prefix;
        private int _startingNumber => _settings.StartingNumber;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor for ReNumberDataModel_Revit
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="uiDoc"></param>
        internal ReNumberDataModel_Revit(SettingsXML<ReNumberSettings> settings, UIDocument uiDoc) : base(settings, uiDoc.ActiveView.RightDirection.AsVector3(), uiDoc.ActiveView.UpDirection.AsVector3())
        {
            ActiveUIDoc = uiDoc;
            IEnumerable<Element> hangers = new List<Element>();
            var preSelected = ActiveUIDoc.Selection.GetElementIds();
            if (preSelected.Any() && preSelected.Count > 0)
            {
                // Preselected elements are narrowed to fabrication hanger parts; anything else in
                // the selection is ignored.
                hangers = new FilteredElementCollector(uiDoc.Document, preSelected).OfCategory(BuiltInCategory.OST_FabricationHangers).OfType<FabricationPart>().ToList();
            }

            if (hangers.ToList().Count == 0)
            {
                // The picker is shown only when no hangers were preselected, and its filter lets
                // the user click only hangers.
                var refs = ActiveUIDoc.Selection.PickObjects_Safe(ObjectType.Element, new HangerElementFilter(), "Select hanger(s) and click Finish.");
                if (!refs.Any())
                {
                    TaskDialog.Show("No Hangers Found", "Please select hangers.");
                    // When the user picks nothing, a message is shown and both _hangerSetFactory
                    // and _hangerSets stay unset.
                    return;
                }
                else
                {
                    hangers = refs.Select(x => Doc.GetElement(x)).ToList();
                }
            }
            // A 3D active view is used directly; any other view falls back to the document's
            // hanger view for building the sets.
            if (ActiveUIDoc.ActiveView is View3D)
            {
                _hangerSetFactory = new HangerSetFactory(hangers, ActiveUIDoc.ActiveView);
            }
            else
            {
                _hangerSetFactory = new HangerSetFactory(hangers, ActiveUIDoc.Document.GetHangerView());
            }
            _hangerSets = _hangerSetFactory.GetHangerSets();
        }
        #endregion
        internal override void Preview()
        {
            getSortedHangerSets();
            // Selects the first hanger in sorted order so the user can see where numbering will
            // start.
            List<ElementId> ids = new List<ElementId>() { this._hangerSets.FirstOrDefault().Hanger.Id };
            ActiveUIDoc.Selection.SetElementIds(ids);

        }

        /// <summary>
        /// Sorts hangers by given direction
        /// </summary>
        private void getSortedHangerSets()
        {
            // Sorts along Direction, keyed by each hanger's bounding-box minimum in the active
            // view; a hanger with no box in that view is keyed at the origin.
            _hangerSets = _hangerSets.SortInDirection(Direction, (x) =>
            {
                var boundingBox = x.Hanger.get_BoundingBox(ActiveView);
                if (boundingBox == null)
                {
                    return XyzExtensions.AsVector3(XYZ.Zero);
                }
                return XyzExtensions.AsVector3(boundingBox.Min);
            }).ToList();
        }
        /// <summary>
        /// Renumbers hanger and point names of HangerSets
        /// </summary>
        internal void RenumberElements()
        {
            // A prefix with trailing spaces is trimmed at both ends and given exactly one trailing
            // space, so "  H  " becomes "H ". Because _prefix reads from the settings, the next
            // line sees the cleaned value.
            if (_prefix != null && _prefix.EndsWith(" "))
            {
                string trimmedPrefix = _prefix.Trim();
                Settings.XMLSettings.Prefix = trimmedPrefix + " ";
            }
            // Hanger names go into the FpHangerName parameter; the null-conditional call writes no
            // value for a hanger that lacks that parameter.
            var renumberedHangerSets = _hangerSets.RenumberSequentially((x, y) => x.Hanger.get_Parameter(FpHangerName.GUID)?.Set(y), _prefix, startingNumber: _startingNumber);
            foreach (var hanger in renumberedHangerSets)
            {
                // The name assigned to each hanger (Item2) becomes the prefix for its points,
                // joined with "." and counted from 1.
                hanger.Item1.Points.RenumberSequentially((x, y) => x.get_Parameter(FpPointName.GUID)?.Set(y), hanger.Item2, ".", 1);
            }
            // Advances the saved start past this batch and persists it: starting at 10 with 3
            // sets, the next run begins at 13.
            Settings.XMLSettings.StartingNumber = _startingNumber + renumberedHangerSets.Count();
            Settings.SerializeToXML();
        }
    }
}
