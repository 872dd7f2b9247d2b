using System.Collections.Generic;
using Autodesk.Revit.DB;
using Dimensions_Revit;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// A placed spool view that can carry node tags: the sheet gives it tags that avoid the
    /// dimensions, size tags and continuation notes already on it.
    /// </summary>
    interface IBIMProNodeTagView
    {
        View View { get; }
        bool HasNodeTags { get; }
        List<IndependentTag> NodeTags { get; set; }
        List<DimensionDefinition_4_4_2_2> DimensionDefinitions { get; }
        List<IndependentTag> SizeTags { get; }
        List<TextNote> ContinuationTextNotes { get; }
    }
}
