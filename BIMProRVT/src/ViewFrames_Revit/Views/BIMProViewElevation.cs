using Autodesk.Revit.DB;
using Dimensions_Revit;
using System.Collections.Generic;
using ViewFrames_Revit.Sheets;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// Holds the tags, notes and dimensions created on one elevation. The lists start empty, so
    /// counting them is safe without further setup.
    /// </summary>
    internal class BIMProViewElevation : BIMProView, IBIMProNodeTagView
    {
        #region Public properties
        /// <summary>
        /// This View's ViewCreationElevationSetting
        /// </summary>
        internal ViewCreationElevationSetting Setting { get; set; }

        /// <summary>
        /// Returns the view's settings used to create the view
        /// </summary>
        internal override ViewCreationSettings ViewSetting
        {
            // Null for instances built from an existing viewport, since only the creation overload
            // assigns Setting.
            get
            {
                return Setting;
            }
        }

        /// <summary>
        /// North arrow of the view
        /// </summary>
        public FamilyInstance NorthArrow { get; set; }

        /// <summary>
        /// Size tags created on an elevation
        /// </summary>
        public List<IndependentTag> SizeTags { get; set; }

        /// <summary>
        /// TextNotes representing the continuation tags (direction and index) of elevation views
        /// </summary>
        public List<TextNote> ContinuationTextNotes { get; set; }

        /// <summary>
        /// All the dimensions created on an elevation
        /// </summary>
        public List<Dimension> Dimensions { get; set; }

        /// <summary>
        /// All the dimension items created on an elevation
        /// </summary>
        public List<DimensionDefinition_4_4_2_2> DimensionDefinitions { get; set; }
        public Autodesk.Revit.DB.View View
        {
            get
            {
                // Null until SketchableView is assigned.
                return SketchableView?.View;
            }
        }
        #endregion

        #region Interface methods
        public bool HasNodeTags
        {
            get
            {
                // Requires Setting to be assigned. Instances built from a viewport, or with the
                // parameterless constructor, throw here until it is set.
                return Setting.HasNodeTags;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// BIMProViewElevation constructor
        /// This overload is used to create an elevation view inside Revit.
        /// </summary>
        /// <param name="sketchableView"></param>
        /// <param name="definition"></param>
        public BIMProViewElevation(SketchableView_Revit sketchableView, SheetElementDefinition definition, ViewCreationElevationSetting setting) : this()
        {
            // properties
            SketchableView = sketchableView;
            Definition = definition;
            Setting = setting;
        }

        /// <summary>
        /// BIMProViewElevation constructor
        /// This overload is used to create a BIM-Pro View Elevation object for an existing elevation view paced on a sheet
        /// </summary>
        /// <param name="sketchableView"></param>
        /// <param name="definition"></param>
        public BIMProViewElevation(SketchableView_Revit sketchableView, SheetElementDefinition definition, Viewport viewport) : this()
        {
            // properties
            SketchableView = sketchableView;
            Definition = definition;
            // This overload leaves Setting null.
            Viewport = viewport;
        }

        /// <summary>
        /// Both other overloads chain here first, so the lists exist before their properties are
        /// assigned.
        /// </summary>
        public BIMProViewElevation() : base()
		{
            ContinuationTextNotes = new List<TextNote>();
            Dimensions = new List<Dimension>();
            DimensionDefinitions = new List<DimensionDefinition_4_4_2_2>();
            NodeTags = new List<IndependentTag>();
            SizeTags = new List<IndependentTag>();
        }
        #endregion
    }
}
