/*
 * Two contracts for placing an angular annotation, each holding the object to annotate and placing
 * the annotation in a given view, which returns a Revit Element.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Interfaces;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    internal interface IAngleAnnotationBuilder
    {
        #region Properties
        IAngularAnnotation_Object ElementToAnnotate { get; }
        #endregion 

        #region Methods
        Element PlaceAnnotation(View view);
        #endregion
    }

    /// <summary>
    /// Has the same members as IAngleAnnotationBuilder, but the two types are unrelated, so an
    /// implementation of one cannot be used where the other is expected.
    /// </summary>
    internal interface IAngleAnnotationBuilder_4_4_2_2
    {
        #region Properties
        IAngularAnnotation_Object ElementToAnnotate { get; }
        #endregion 

        #region Methods
        Element PlaceAnnotation(View view);
        #endregion
    }
}
