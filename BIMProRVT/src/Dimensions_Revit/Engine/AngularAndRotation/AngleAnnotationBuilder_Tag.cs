/*
 * Holds an angular-annotation object and a Revit document but creates nothing: PlaceAnnotation
 * returns null for every view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using BradeLia.Common.Interfaces;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using Dimensions_Revit.Families;
using Dimensions.Common.Interfaces;
using ObroLix.HELPERS.Creation;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    class AngleAnnotationBuilder_Tag : IAngleAnnotationBuilder
    {
        private Document Doc;

        public IAngularAnnotation_Object ElementToAnnotate { get; }

        public AngleAnnotationBuilder_Tag(IAngularAnnotation_Object element, Document doc)
        {
            ElementToAnnotate = element;
            Doc = doc;

        }

        /// <summary>
        /// The view and the stored document are not used, so callers must read the null result as
        /// "no annotation placed".
        /// </summary>
        public Element PlaceAnnotation(View view) => null;
    }
}
