/*
 * Tag variant of the angle annotation builder: it stores the object and document, and
 * PlaceAnnotation places nothing and returns null.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Interfaces;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    internal class AngleAnnotationBuilder_Tag_4_4_2_2 : IAngleAnnotationBuilder_4_4_2_2
    {
        private Document Doc;

        public IAngularAnnotation_Object ElementToAnnotate { get; }

        public AngleAnnotationBuilder_Tag_4_4_2_2(IAngularAnnotation_Object element, Document doc)
        {
            ElementToAnnotate = element;
            Doc = doc;
        }

        public Autodesk.Revit.DB.Element PlaceAnnotation(View view)
        {
            // Callers get null and must handle the absence of a placed element.
            return null;
        }
    }
}
