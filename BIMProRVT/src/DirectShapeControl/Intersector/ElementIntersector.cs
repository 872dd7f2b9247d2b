/*
 * Finds which element lies straight above a point by casting rays along +Z through the hanger 3D
 * view that the document supplies. The constructor builds one shared ReferenceIntersector that
 * both above-point overloads use. It is filtered to floor, roof, structural and two numerically
 * given categories, and to pipe and duct accessories when exclusions are passed. The
 * parameterless-limit overload gathers every hit along the ray and drops trapeze-hanger direct
 * shapes that the start point touches. It then narrows the shared intersector to the remaining ids
 * and hands off to the radius/offset overload with unbounded limits. That narrowing stays on the
 * shared intersector for later calls. Hits inside Revit links are resolved to the element in the
 * linked document.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Intersector.Model;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using BradeLia.Maths;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Intersector
{
    internal class ElementIntersector
    {
        private Document _doc;
        private View3D _view;
        private ReferenceIntersector _intersector;

        /// <summary>
        /// Categories that the shared intersector may hit; two entries are given by raw numeric
        /// value rather than by enum name.
        /// </summary>
        private static List<BuiltInCategory> categories = new List<BuiltInCategory>()
        {
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_Roofs,
            (BuiltInCategory)(-2000601),
            (BuiltInCategory)(-2000591),
            BuiltInCategory.OST_StructuralFoundation,
            BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_StructuralTruss
        };

        internal ElementIntersector(Document document, List<ElementId> excludedElements = null)
        {
            _doc = document;
            _view = document.GetHangerView();

            ElementFilter filter;
            // Accessories become hittable only on this branch, together with the exclusion list;
            // without exclusions only the base categories count.
            if (!excludedElements.IsNullOrEmpty())
            {
                ExclusionFilter exclusionFilter = new ExclusionFilter(excludedElements);
                // The static list is copied, so adding the accessory categories does not change it
                // for later instances.
                ElementFilter categoriesFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>(categories)
                {
                    BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_DuctAccessory
                });
                filter = new LogicalAndFilter(categoriesFilter, exclusionFilter);
            }
            else
            {
                filter = new ElementMulticategoryFilter(categories);
            }
            // With FindReferencesInRevitLinks on, a hit inside a link yields a reference whose
            // element is the RevitLinkInstance, which is why each lookup below checks for that
            // type.
            _intersector = new ReferenceIntersector(filter, FindReferenceTarget.All, _view)
            {
                FindReferencesInRevitLinks = true
            };
        }

        /// <summary>
        /// Builds a one-off intersector aimed only at elementId, independent of the shared filter,
        /// and returns null when there is no view or the upward ray misses.
        /// </summary>
        internal IntersectorResult FindNearestPointOnElement(XYZ location, ElementId elementId)
        {
            var result = new IntersectorResult();

            if (_view == null)
            {
                return null;
            }

            var intersector = new ReferenceIntersector(elementId, FindReferenceTarget.All, _view)
            {
                FindReferencesInRevitLinks = true
            };
            var res = intersector.FindNearest(location, XYZ.BasisZ);
            if (res == null)
            {
                return null;
            }
            var reference = res.GetReference();
            // For a linked hit, the host lookup returns the link instance, and the real element is
            // read from the link document by LinkedElementId.
            result.NearestElement = (_doc.GetElement(reference) is RevitLinkInstance revitLinkInstance) ?
                        revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId) :
                        _doc.GetElement(reference);

            result.NearestPoint = reference.GlobalPoint;
            return result;
        }

        /// <summary>
        /// NearestPoint is set whenever something is hit, but NearestElement stays null when the
        /// hit is outside the limits. Example: location (0,0,0) and hit (3,4,2) give a plan
        /// distance of 5 and a rise of 2. With radius 6 and offset 2 the element is kept; with
        /// radius 5 it is not, because the radius test is strict.
        /// </summary>
        internal IntersectorResult FindNearestPointOnElementAbovePoint(XYZ location, double maximumRadius, double maximumZOffset)
        {
            var result = new IntersectorResult();

            if (_view == null)
            {
                return null;
            }

            var reference = _intersector.FindNearest(location, XYZ.BasisZ)?.GetReference();

            if (reference == null)
            {
                return null;
            }

            var element = _doc.GetElement(reference);
            var referencePoint = reference?.GlobalPoint;
            if (new XYZ(referencePoint.X, referencePoint.Y, location.Z).Subtract(location).GetLength() < maximumRadius &&
                referencePoint.Z - location.Z <= maximumZOffset)
            {
                result.NearestElement = result.NearestElement = (element is RevitLinkInstance revitLinkInstance) ?
                            revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId) :
                            element;
            }
            result.NearestPoint = reference.GlobalPoint;
            return result;
        }

        internal IntersectorResult FindNearestPointOnElementAbovePoint(XYZ location)
        {
            var result = new IntersectorResult(); ;

            if (_view == null)
            {
                return null;
            }

            // Find returns every hit along the ray, not only the nearest one.
            var references = _intersector.Find(location, XYZ.BasisZ)?.ToList();
            if (references.IsNullOrEmpty())
            {
                return null;
            }

            var elementIds = new List<ElementId>();
            var idsToRemove = new List<ElementId>();

            foreach (var reference in references)
            {
                var refelence = reference.GetReference();
                // A direct shape counts only when its hanger properties are trapeze settings; any
                // other direct shape is skipped entirely.
                if (_doc.GetElement(refelence) is DirectShape ds)
                {
                    if (ds.GetHangerProperties() is TrapezeHangerSettings)
                    {
                        elementIds.Add(refelence.ElementId);
                        // A trapeze shape hit at (almost) zero distance is one that the start
                        // point sits on. Its id is removed below, which also drops any farther
                        // hits on that same shape.
                        if (refelence.GlobalPoint.DistanceTo(location).IsAlmostEqualTo(0))
                        {
                            idsToRemove.Add(refelence.ElementId);
                        }
                    }
                }
                else
                {
                    elementIds.Add(refelence.ElementId);
                }
            }

            elementIds = elementIds.Distinct().ToList();
            idsToRemove = idsToRemove.Distinct().ToList();

            elementIds.RemoveAll(x => idsToRemove.Contains(x));

            if (elementIds.IsNullOrEmpty())
            {
                return null;
            }
            // Narrowing here combines with the category and exclusion filter, so the final nearest
            // search sees only the surviving ids.
            _intersector.SetTargetElementIds(elementIds);

            // MaxValue limits make both range checks pass, so the nearest remaining hit is always
            // returned with its element.
            return FindNearestPointOnElementAbovePoint(location, double.MaxValue, double.MaxValue);
        }
    }
}
