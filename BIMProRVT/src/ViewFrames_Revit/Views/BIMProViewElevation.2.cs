/*
 * Holds one elevation view's sheet placement together with the Revit annotations created for it.
 * One constructor takes a creation setting and the other an existing viewport. Both chain to the
 * parameterless constructor, which creates every annotation list as empty. The lists therefore
 * start out non-null and can be filled without checks. View is read through SketchableView and is
 * null while that is unset.
 */
using Autodesk.Revit.DB;
using Dimensions_Revit;
using System;
using System.Collections.Generic;
using ViewFrames_Revit.Sheets;

namespace ViewFrames_Revit.Views
{
    internal class BIMProViewElevation : BIMProView, IBIMProNodeTagView
    {
        internal ViewCreationElevationSetting Setting { get; set; }
        public FamilyInstance NorthArrow { get; set; }
        public List<IndependentTag> SizeTags { get; set; }
        public List<TextNote> ContinuationTextNotes { get; set; }
        public List<Dimension> Dimensions { get; set; }
        public List<DimensionDefinition_4_4_2_2> DimensionDefinitions { get; set; }
        public View View { get { return SketchableView?.View; } }
        public Boolean HasNodeTags { get { return Setting.HasNodeTags; } }

        /// <summary>
        /// Used when a view is to be created from a setting; Viewport is left unset.
        /// </summary>
        public BIMProViewElevation(SketchableView_Revit sketchableView, SheetElementDefinition definition, ViewCreationElevationSetting setting) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Setting = setting;
        }

        /// <summary>
        /// Used when the view already sits in a viewport; Setting is left unset.
        /// </summary>
        public BIMProViewElevation(SketchableView_Revit sketchableView, SheetElementDefinition definition, Viewport viewport) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Viewport = viewport;
        }

        public BIMProViewElevation() : base()
        {
            ContinuationTextNotes = new List<TextNote>();
            Dimensions = new List<Dimension>();
            DimensionDefinitions = new List<DimensionDefinition_4_4_2_2>();
            // NodeTags is inherited, not declared here, and is initialised alongside the other
            // lists.
            NodeTags = new List<IndependentTag>();
            SizeTags = new List<IndependentTag>();
        }
    }
}
