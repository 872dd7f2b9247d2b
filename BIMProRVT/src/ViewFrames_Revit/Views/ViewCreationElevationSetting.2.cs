/*
 * Holds the options for creating an elevation view: which annotations to add, the colour scheme
 * and the orientation.
 */
using Autodesk.Revit.DB;
using DocumentFormat.OpenXml.Spreadsheet;
using ObroLix.HELPERS;
using ObroLix.MODELS;
using ObroLix.UTILITIES;
using BradeLia.Net.Extensions.Primitives;
using System.Windows;
using System.Windows.Controls;
using Utils_Revit.Commons;
using ViewFrames;
using ViewFrames.Sheets;
using ViewFrames.ViewObjects;

namespace ViewFrames_Revit.Views
{
    public class ViewCreationElevationSetting : ViewCreationSettings
    {
        public bool HasContinuationTexts { get; set; }
        public bool HasDimensions { get; set; }
        public bool HasNodeTags { get; set; }
        public bool HasSizeTags { get; set; }
        public ViewColorOptions ColorOption { get; set; }
        public ViewOrientationOptions Orientation { get; set; }

        /// <summary>
        /// Every annotation flag starts off and orientation starts at BestFit; ColorOption is not
        /// set, so it keeps its enum default.
        /// </summary>
        public ViewCreationElevationSetting()
        {
            HasContinuationTexts = false;
            HasDimensions = false;
            HasNodeTags = false;
            HasSizeTags = false;
            Orientation = ViewOrientationOptions.BestFit;
        }
    }
}
