/*
 * Holds the options for creating an isometric view: which annotations to add, the orientation and
 * the colour scheme.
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
    public class ViewCreationIsometricSetting : ViewCreationSettings
    {
        public bool HasContinuationTexts { get; set; }
        public bool HasDimensions { get; set; }
        public bool HasNodeTags { get; set; }
        public ViewOrientationOptions Orientation { get; set; }
        public ViewColorOptions ColorOption { get; set; }

        /// <summary>
        /// Annotations start off and orientation defaults to SE, unlike the BestFit used by the
        /// elevation setting; ColorOption keeps its enum default.
        /// </summary>
        public ViewCreationIsometricSetting()
        {
            HasContinuationTexts = false;
            HasDimensions = false;
            HasNodeTags = false;
            Orientation = ViewOrientationOptions.SE;
        }
    }
}
