/*
 * Colors Revit elements for a given color command. Each constructor keeps only the selected color
 * choices and may also take a list of element ids and a view. ApplyColor fills in element ids from
 * the selection or the active view when none were given. It shows a dialog and returns false if
 * none are found, and otherwise sends the work to GraphicUtils_Revit.Color or ColorServices with
 * either CurrentView or the active view. It reports true when at least one id comes back. Two
 * dialog helpers return a picked color and a transparency value.
 */
using ZalraVel;
using EvteRex.DataModels.Colors;
using System.Collections.Generic;
using System;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;

namespace Revit_Core.Controllers
{
    public class Color_Controller_Revit : IColorController
    {
        public UIDocument UIDocument { get; set; }
        /// <summary>
        /// Elements stays null after constructors #1 and #3 until ApplyColor fills it, and Count()
        /// on a null source throws ArgumentNullException.
        /// </summary>
        public bool HasElements => Elements.Count() > 0;
        public List<ElementId> Elements { get; set; }
        public ColorCommand CommandTitle { get; set; }
        public List<ColorSelection> ColorSelections { get; set; }
        /// <summary>
        /// Only constructors #3 and #4 set this, and only the spool sheet and SpoolMap commands
        /// read it.
        /// </summary>
        public View CurrentView { get; set; }

        // ctor #1
        internal Color_Controller_Revit(UIDocument document, ColorCommand commandTitle, List<ColorSelection> colorSelections)
        {
            UIDocument = document;
            CommandTitle = commandTitle;
            // Unselected choices are dropped here, so the graphics calls only ever see selected
            // ones.
            ColorSelections = colorSelections
                .Where(p => p.IsSelected).ToList();
        }

        // ctor #2
        internal Color_Controller_Revit(UIDocument document, ColorCommand commandTitle, List<ColorSelection> colorSelections, List<ElementId> elementIds)
        {
            UIDocument = document;
            CommandTitle = commandTitle;
            ColorSelections = colorSelections
                .Where(p => p.IsSelected).ToList();
            Elements = elementIds;
        }

        // ctor #3
        internal Color_Controller_Revit(UIDocument document, ColorCommand commandTitle, List<ColorSelection> colorSelections, View view)
        {
            UIDocument = document;
            CommandTitle = commandTitle;
            ColorSelections = colorSelections
                .Where(p => p.IsSelected).ToList();
            CurrentView = view;
        }

        // ctor #4
        internal Color_Controller_Revit(UIDocument document, ColorCommand commandTitle, List<ColorSelection> colorSelections, List<ElementId> elementIds, View view)
        {
            UIDocument = document;
            CommandTitle = commandTitle;
            ColorSelections = colorSelections
                .Where(p => p.IsSelected).ToList();
            CurrentView = view;
            Elements = elementIds;
        }

        public bool ApplyColor()
        {
            // A null or empty list both trigger the command-specific lookup in
            // getElemenetIdsForGraphicUtils.
            if ((Elements == null || !Elements.Any()))
            {
                Elements = getElemenetIdsForGraphicUtils();
            }

            // early return, if there are zero valid elements
            if (Elements.Count == 0)
            {
                // The dialog is shown before returning false, so the caller does not need to
                // report the empty case.
                TaskDialog.Show("No Valid Assemblies", "No Valid Assemblies in Selection or View.  Adjust your Selection or Active View and try again.");
                return false;
            }

            List<ElementId> coloredItems = new();
            switch (CommandTitle)
            {
                // These commands draw on CurrentView as stored, which is null when the controller
                // came from constructor #1 or #2.
                case ColorCommand.SpoolSheetColorSpools:
                case ColorCommand.SpoolMap:
                    coloredItems = Revit_Core.Utilities.GraphicUtils_Revit.Color(UIDocument.Document, CommandTitle,
                        CurrentView, Elements, ColorSelections);
                    break;

                case ColorCommand.ColorSpools:
                case ColorCommand.SpoolCreator:
                case ColorCommand.AutoSpool:
                case ColorCommand.ConvertSpools:
                    // These spool commands ignore CurrentView and always use the view active in
                    // the UI document.
                    coloredItems = Revit_Core.Utilities.GraphicUtils_Revit.Color(UIDocument.Document, CommandTitle,
                        UIDocument.ActiveView, Elements, ColorSelections);
                    break;

                // Service commands go through ColorServices, the spool sheet one on CurrentView;
                // a command not listed uses Color with the active view.
                case ColorCommand.ColorServices:
                case ColorCommand.SpoolSheetColorServices:
                    coloredItems = Revit_Core.Utilities.GraphicUtils_Revit.ColorServices(UIDocument.Document, CommandTitle,
                        CommandTitle == ColorCommand.SpoolSheetColorServices ? CurrentView : UIDocument.ActiveView,
                        Elements, ColorSelections);
                    break;

                default:
                    coloredItems = Revit_Core.Utilities.GraphicUtils_Revit.Color(UIDocument.Document, CommandTitle,
                        UIDocument.ActiveView, Elements, ColorSelections);
                    break;
            }

            // Success means at least one element id came back from the coloring call.
            if (coloredItems.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Summons color selection dialog box on pressing the 'hyperlink' color button.
        /// </summary>
        /// <param name="colorSelection">Color category selection</param>
        public System.Drawing.Color GetSelectedColor(ColorSelection colorSelection)
        {
            // Summon datatable of color palette choices.
            ColorSelectionDialog csd = new();

            // The dialog is seeded with the current RGB. On cancel that color comes back
            // unchanged, so (255,0,0) returns as FromArgb(255,0,0).
            csd.OriginalColor = new Autodesk.Revit.DB.Color(colorSelection.ColorValue.R, colorSelection.ColorValue.G, colorSelection.ColorValue.B);

            Autodesk.Revit.DB.Color colorResult;

            // This is required to be called on the Main UI thread
            var result = csd.Show();

            if (result == ItemSelectionDialogResult.Canceled)
            {
                colorResult = csd.OriginalColor;
            }
            else
            {
                colorResult = csd.SelectedColor;
            }
            // The three-argument FromArgb sets alpha to 255, so any alpha on the input is not
            // carried through.
            return System.Drawing.Color.FromArgb(colorResult.Red, colorResult.Green, colorResult.Blue);
        }

        public int GetTransparencyValue(int transparencyValue)
        {
            // Starting at 0 means a cancelled or closed dialog returns 0, not the incoming value:
            // passing 40 and cancelling yields 0.
            int slider = 0;
            ViewFrames_UI.TransparencyDialog dlg = new ViewFrames_UI.TransparencyDialog(transparencyValue);
            dlg.transparencyValue.Text = transparencyValue.ToString();

            if (dlg.ShowDialog() == true)
            {
                // The cast truncates the slider's double, so 37.8 becomes 37.
                slider = (int)dlg.transparencySlider.Value;

            }
            return slider;
        }

        private List<ElementId> getElemenetIdsForGraphicUtils()
        {
            switch (CommandTitle)
            {
                //Color items that the user has selected

                case ColorCommand.ColorSpools:

                    // For ColorSpools, the current selection limited to the assemblies category is
                    // tried first.
                    var selectedElements = ObroLix.HELPERS.Selections.GetSelectedElements(
                       UIDocument, BuiltInCategory.OST_Assemblies, false);

                    // The fallback to the active view happens only when nothing is selected. A
                    // selection that contains no AssemblyInstance gives an empty list, and
                    // ApplyColor then shows its dialog.
                    if (selectedElements.Count != 0)
                    {
                        return selectedElements
                           .Where(p => p is AssemblyInstance)
                           .Select(p => p.Id)
                           .ToList(); ;
                    }

                    var activeViewElements = ObroLix.HELPERS.Selections.GetActiveViewElements(
                        UIDocument.Document, BuiltInCategory.OST_Assemblies);

                    return activeViewElements
                       .Where(p => p is AssemblyInstance)
                       .Select(p => p.Id)
                       .ToList();

                case ColorCommand.ColorServices:
                case ColorCommand.SpoolSheetColorServices:
                default:
                    // Other commands use the selected or visible elements whose category id is in
                    // ColorCategories. The null check skips elements that have no category before
                    // the id lookup.
                    return ObroLix.HELPERS.Selections.GetSelectedOrActiveViewElements(UIDocument, false, false)
                    .Where(p => p.Category != null
                                && CategoryHelpers.ColorCategories.Contains(p.Category.Id.GetValue_Integer()))
                    .Select(p => p.Id).ToList();
            }
        }
    }
}
