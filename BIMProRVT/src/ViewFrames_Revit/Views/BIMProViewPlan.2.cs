/*
 * Holds a plan view being placed on a sheet along with the annotations made for it: size, node and
 * continuation tags, dimensions and their definitions, grid annotations and an optional north
 * arrow. Both constructors run the parameterless one first. That way all the lists exist before
 * the view, the definition and either the setting or the viewport are stored.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ObroLix.MODELS;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
using NLog;

using Utils_Revit.EXTENSIONS.Elements;
using Utils_Revit.EXTENSIONS.Hosts;

using ObroLix.HELPERS;
using ObroLix.UTILITIES;
using ViewFrames.Sheets;
using ViewFrames.ViewObjects;
using Brimeto.FabPro;
using System.IO.Compression;
using NLog.BradeLiaWrapper;

namespace ViewFrames_Revit.Views
{
    class BIMProViewPlan : BIMProView, IBIMProNodeTagView
    {
        internal ViewCreationPlanSetting Setting { get; set; }

        /// <summary>
        /// Stays null until it is set; BIMProViewPlanModel reads null as meaning the plan has no
        /// north arrow.
        /// </summary>
        public FamilyInstance NorthArrow { get; set; }
        public List<IndependentTag> SizeTags { get; set; }
        public List<TextNote> ContinuationTextNotes { get; set; }
        public List<FamilyInstance> DimensionToGridAnnotations { get; set; }
        public List<Dimension> Dimensions { get; set; }
        public List<Dimensions_Revit.DimensionDefinition_4_4_2_2> DimensionDefinitions { get; set; }

        public bool HasNodeTags
        {
            // Needs Setting, which the viewport-based constructor leaves null, so call this only
            // on objects built from a setting.
            get { return Setting.HasNodeTags; }
        }

        public View View
        {
            get { return SketchableView?.View; }
        }

        public BIMProViewPlan(SketchableView_Revit sketchableView, ViewFrames_Revit.Sheets.SheetElementDefinition definition,
                            ViewCreationPlanSetting setting):this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Setting = setting;
        }

        public BIMProViewPlan(SketchableView_Revit sketchableView, ViewFrames_Revit.Sheets.SheetElementDefinition definition,
                                    Viewport viewport) : this()
        {
            SketchableView = sketchableView;
            Definition = definition;
            Viewport = viewport;
        }

        public BIMProViewPlan()
        {
            ContinuationTextNotes = new List<TextNote>();
            Dimensions = new List<Dimension>();
            DimensionDefinitions = new List<Dimensions_Revit.DimensionDefinition_4_4_2_2>();
            NodeTags = new List<IndependentTag>();
            SizeTags = new List<IndependentTag>();
            // NorthArrow is not created here, since a plan may have none.
            DimensionToGridAnnotations = new List<FamilyInstance>();
        }
    }
}
