/*
 * Holds an isometric view being placed on a sheet along with the annotations made for it. It is
 * built either from a creation setting or from an existing viewport. Both constructors chain to
 * the parameterless one, so every annotation list starts empty rather than null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.MODELS;
using NLog;
using System.Collections.Generic;
using System.IO.Compression;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Views
{
    internal class BIMProViewIsometric : BIMProView, IBIMProNodeTagView
    {
        internal ViewCreationIsometricSetting Setting { get; set; }

        public List<TextNote> ContinuationTextNotes { get; set; }
        public List<Dimension> Dimensions { get; set; }
        public List<Dimensions_Revit.DimensionDefinition_4_4_2_2> DimensionDefinitions { get; set; }

        public View View
        {
            get { return SketchableView?.View; }
        }

        public bool HasNodeTags
        {
            // Reads Setting, which only the setting-based constructor assigns; an object built
            // from a viewport keeps Setting null, and this getter then throws.
            get { return Setting.HasNodeTags; }
        }

        public List<IndependentTag> SizeTags
        {
            // Isometric views keep no size tags, so this returns null, not an empty list.
            get { return null; }
        }

        public BIMProViewIsometric(SketchableView_Revit sketchableView, ViewFrames_Revit.Sheets.SheetElementDefinition definition,
                                    ViewCreationIsometricSetting setting) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Setting = setting;
        }

        public BIMProViewIsometric(SketchableView_Revit sketchableView, ViewFrames_Revit.Sheets.SheetElementDefinition definition,
                                    Viewport viewport) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Viewport = viewport;
        }

        public BIMProViewIsometric()
        {
            // Empty, non-null lists let BIMProViewIsometricModel count them even when nothing was
            // added.
            ContinuationTextNotes = new List<TextNote>();
            Dimensions = new List<Dimension>();
            DimensionDefinitions = new List<Dimensions_Revit.DimensionDefinition_4_4_2_2>();
            NodeTags = new List<IndependentTag>();
        }
    }
}
