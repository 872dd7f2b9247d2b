/*
 * Wraps a BIMProElement for dimensioning in Revit. It offers the element's dimension references
 * both through a method that returns a List and through a read-only collection property, plus
 * existing reference-point family instances keyed by string.
 */
using Autodesk.Revit.DB;
using Elements;
using BradeLia.Common.Interfaces;
using System.Collections.Generic;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal interface IDimensionableBIMProElement_Revit
    {
        #region Properties
        BIMProElement BIMProElement { get; set; }
        #endregion 

        #region Methods
        List<IDimensionableReference> GetDimensionReferences();
        IReadOnlyCollection<IDimensionableReference> DimensionReferences { get; }
        Dictionary<string, FamilyInstance> ExistingReferencePoints { get; }
        bool AddReferencePointsIfNeeded { get; }
        #endregion
    }
}
