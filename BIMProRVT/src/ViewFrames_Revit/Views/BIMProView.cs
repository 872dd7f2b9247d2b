using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Logging;
using System.Collections.Generic;
using System.Windows;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// Represents a view placed on a sheet, with its sketchable view, definition, viewport and tags
    /// </summary> 
    abstract class BIMProView
    {
        internal SketchableView_Revit SketchableView { get; set; }
        internal ViewFrames_Revit.Sheets.SheetElementDefinition Definition { get; set; }

        public Autodesk.Revit.DB.Viewport Viewport { get; set; }

        public List<IndependentTag> NodeTags { get; set; }

        /// <summary>
        /// The creation setting of the view's kind; null for a view read from a sheet until a
        /// setting is assigned.
        /// </summary>
        internal abstract ViewCreationSettings ViewSetting { get; }

        /// <summary>
        /// The constructor is protected, so only subclasses create views. Every property, including
        /// NodeTags, starts null.
        /// </summary>
        protected BIMProView()
        {
        }

    }
    
}
