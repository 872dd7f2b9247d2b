/*
 * Wraps an isometric sheet view together with the annotation elements created for it and the
 * setting that drove it, and turns that state into a flat summary of names and counts.
 * BIMProViewIsometric is built either from a creation setting or from an existing viewport. Both
 * constructors chain to the parameterless one, which creates the empty lists, so counting never
 * starts from null. BIMProViewIsometricModel reads the wrapped view's name, resolves its template
 * through the viewport's document and counts the stored notes, dimensions and node tags.
 */
using System.Collections.Generic;
using ViewFrames.Sheets;
using ViewFrames_Revit.Sheets;
using Dimensions_Revit;
using Autodesk.Revit.DB;
using ViewFrames;
using System;
using System.Linq;
using ObroLix.HELPERS.Families;
using BradeLia.Net.Extensions.Primitives;

namespace ViewFrames_Revit.Views
{
    internal class BIMProViewIsometric : BIMProView, IBIMProNodeTagView
    {
        internal ViewCreationIsometricSetting Setting { get; set; }
        internal override ViewCreationSettings ViewSetting
        {
            get
            {
                return Setting;
            }
        }
        public List<TextNote> ContinuationTextNotes { get; set; }
        public List<Dimension> Dimensions { get; set; }
        public List<DimensionDefinition_4_4_2_2> DimensionDefinitions { get; set; }

        public View View
        {
            get
            {
                return this.SketchableView?.View;
            }
        }

        public bool HasNodeTags
        {
            get
            {
                return Setting.HasNodeTags;
            }
        }
        public List<IndependentTag> SizeTags
        {
            get
            {
                // Always returns null, unlike the plan view, which keeps a real list, so any
                // caller reading size tags from an isometric view must check for null before
                // iterating.
                return null;
            }
        }
        public BIMProViewIsometric(SketchableView_Revit sketchableView, SheetElementDefinition definition, ViewCreationIsometricSetting setting) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Setting = setting;
        }
        public BIMProViewIsometric(SketchableView_Revit sketchableView, SheetElementDefinition definition, Viewport viewport) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Viewport = viewport;
        }
        public BIMProViewIsometric()
        {
            ContinuationTextNotes = new List<TextNote>();
            Dimensions = new List<Dimension>();
            DimensionDefinitions = new List<DimensionDefinition_4_4_2_2>();
            NodeTags = new List<IndependentTag>();
        }
    }
    internal class BIMProViewIsometricModel
    {
        public string ViewportName { get; set; }
        public string ViewTemplateName { get; set; }
        public string ViewTemplateParameter { get; set; }
        public int ContinuationTagsCount { get; set; }
        public int DimensionsCount { get; set; }
        public int NodeTagsCount { get; set; }

        public BIMProViewIsometricModel()
        {

        }
        internal BIMProViewIsometricModel(BIMProViewIsometric bimProViewIsometric)
        {
            this.ViewportName = bimProViewIsometric.SketchableView.View.Name;
            // The template is looked up through the viewport's document. A wrapper built with the
            // setting constructor never gets a Viewport, so the chain yields null and "<None>" is
            // reported even if the view has a template. SketchableView and its View must be set,
            // because the name is read from them without null checks.
            View vTemplate = (bimProViewIsometric?.Viewport?.Document?.GetElement(bimProViewIsometric.SketchableView.View.ViewTemplateId) as View);

            if (vTemplate == null)
            {
                this.ViewTemplateName = "<None>";
            }
            else
            {
                this.ViewTemplateName = vTemplate.Name;
            }
            this.ContinuationTagsCount = bimProViewIsometric.ContinuationTextNotes.Count();
            this.DimensionsCount = bimProViewIsometric.Dimensions.Count();
            this.NodeTagsCount = bimProViewIsometric.NodeTags.Count();
        }
    }
}
