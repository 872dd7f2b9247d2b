/*
 * Wraps a plan sheet view with the annotation elements placed on it, such as a north arrow, size
 * tags, dimension-to-grid annotations and continuation notes, and condenses that state into a
 * summary model. BIMProViewPlan is created either from a plan creation setting or from an existing
 * viewport, and both constructors chain to the parameterless one so each list starts empty.
 * BIMProViewPlanModel reads the view name, resolves the view template through the viewport's
 * document, counts each list and records whether a north arrow was placed.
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
    internal class BIMProViewPlan : BIMProView, IBIMProNodeTagView
    {
        internal ViewCreationPlanSetting Setting { get; set; }
        internal override ViewCreationSettings ViewSetting
        {
            get
            {
                return Setting;
            }
        }
        public FamilyInstance NorthArrow { get; set; }
        public List<IndependentTag> SizeTags { get; set; }
        public List<TextNote> ContinuationTextNotes { get; set; }
        public List<FamilyInstance> DimensionToGridAnnotations { get; set; }
        public List<Dimension> Dimensions { get; set; }
        public List<DimensionDefinition_4_4_2_2> DimensionDefinitions { get; set; }
        /// <summary>
        /// Reads straight from Setting, so Setting has to be assigned before this is used, and the
        /// viewport constructor leaves it unset.
        /// </summary>
        public bool HasNodeTags
        {
            get
            {
                return Setting.HasNodeTags;
            }
        }
        public View View
        {
            get
            {
                return this.SketchableView?.View;
            }
        }
        public BIMProViewPlan(SketchableView_Revit sketchableView, SheetElementDefinition definition, ViewCreationPlanSetting setting) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Setting = setting;
        }
        public BIMProViewPlan(SketchableView_Revit sketchableView, SheetElementDefinition definition, Viewport viewport) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Viewport = viewport;
        }
        /// <summary>
        /// All five lists are created here, including the inherited NodeTags, so the summary model
        /// can count them without null checks as long as no caller later assigns null.
        /// </summary>
        public BIMProViewPlan()
        {
            ContinuationTextNotes = new List<TextNote>();
            Dimensions = new List<Dimension>();
            DimensionDefinitions = new List<DimensionDefinition_4_4_2_2>();
            NodeTags = new List<IndependentTag>();
            SizeTags = new List<IndependentTag>();
            DimensionToGridAnnotations = new List<FamilyInstance>();
        }
    }
    internal class BIMProViewPlanModel
    {
        public string ViewportName { get; set; }
        public string ViewTemplateName { get; set; }
        public string ViewTemplateParameter { get; set; }
        public int ContinuationTagsCount { get; set; }
        public int DimensionsCount { get; set; }
        public int NodeTagsCount { get; set; }
        public int SizeTagsCount { get; set; }
        public int DimensionToGridsCount { get; set; }
        public bool HasNorthArrow { get; set; }

        public BIMProViewPlanModel()
        {
        }
        internal BIMProViewPlanModel(BIMProViewPlan bimProViewPlan)
        {
            this.ViewportName = bimProViewPlan.SketchableView.View.Name;
            // Without a Viewport the null-conditional chain yields null and the template is
            // reported as "<None>". For example, a plan built with the setting constructor, which
            // never assigns Viewport, reports "<None>" whatever template its view uses.
            View vTemplate = (bimProViewPlan?.Viewport?.Document?.GetElement(bimProViewPlan.SketchableView.View.ViewTemplateId) as View);

            if (vTemplate == null)
            {
                this.ViewTemplateName = "<None>";
            }
            else
            {
                this.ViewTemplateName = vTemplate.Name;
            }
            this.ContinuationTagsCount = bimProViewPlan.ContinuationTextNotes.Count();
            this.DimensionsCount = bimProViewPlan.Dimensions.Count();
            this.NodeTagsCount = bimProViewPlan.NodeTags.Count();
            this.SizeTagsCount = bimProViewPlan.SizeTags.Count();
            this.DimensionToGridsCount = bimProViewPlan.DimensionToGridAnnotations.Count();
            // Only presence is recorded: an assigned arrow gives true and a null NorthArrow gives
            // false.
            if (bimProViewPlan.NorthArrow == null)
            {
                this.HasNorthArrow = false;
            }
            else
            {
                this.HasNorthArrow = true;
            }
        }
    }
}
