/*
 * Wraps Revit elements as BIMPro elements that carry dimensionable references. It also converts
 * references between a short stable form and a long form, which has an element's unique id and the
 * ":0:INSTANCE:" marker in front. GetDimensionableBIMProElements wraps each element and passes the
 * sequence to SetDimensionableReferences, where a director builds the references and each result
 * is stored back on its element. getConvertedReference chooses which element a reference is
 * prefixed with, and a separate comparer treats parallel vectors as equal.
 */
using Autodesk.Revit.DB;
using Dimensions_Revit;
using Dimensions_Revit.Engine;
using Dimensions_Revit.Engine.DimensionableBIMProElements;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Extensions
{
    #region [.: XYZComparer_IsParallel :.]
    /// <summary>
    /// Equality comparer that counts two vectors as equal when IsParallelTo reports them parallel
    /// within the tolerance given below.
    /// </summary>
    class XYZComparer_IsParallel : IEqualityComparer<XYZ>
    {
        #region [.: Methods :.]

        public bool Equals(XYZ x, XYZ y)
        {
            return x.IsParallelTo(y, 0.017453292519943295);
        }

        public int GetHashCode(XYZ obj)
        {
            // Every vector gets the same hash so that any two vectors land in one bucket and
            // Equals alone decides, because parallel vectors with different coordinates must still
            // compare equal.
            return 0;
        }

        #endregion
    }
    #endregion

    #region [.: Reference Extensions :.]
    static class ReferenceExtensions_4_4_2_2
    {
        #region [.: Reference :.]
        internal static Reference ConvertToLongReference(this Reference reference, Element element)
        {
            return ConvertToLongReference(element, reference);
        }

        internal static Reference ConvertToLongReference(Element element, Reference reference)
        {
            if (element is null || reference is null)
                return null;

            Reference result = null;

            // The stable string is searched for the instance marker: a long reference already
            // contains it, so only a short one gets prefixed.
            string stableRepresentation = reference.ConvertToStableRepresentation(element.Document);

            if (stableRepresentation.IndexOf(":0:INSTANCE:") < 0)
            {
                // An element with unique id U and stable string S yields "U:0:INSTANCE:S", parsed
                // back into a Reference of the same document; when the marker is already present,
                // result stays null rather than returning the input.
                string uniqueId = $"{element.UniqueId}:0:INSTANCE:{stableRepresentation}";

                result = Reference.ParseFromStableRepresentation(element.Document, uniqueId);
            }

            return result;
        }

        internal static Reference ConvertToShortReference(this Reference reference, Element element)
        {
            return ConvertToShortReference(element, reference);
        }

        internal static Reference ConvertToShortReference(Element element, Reference reference)
        {
            if (element is null || reference is null)
                return null;

            Reference result = null;

            string stableRepresentation = reference.ConvertToStableRepresentation(element.Document);

            int colonOccurunceIndex = stableRepresentation.IndexOf(":0:INSTANCE:");

            if (colonOccurunceIndex >= 0)
            {
                // Skips the 12-character marker and keeps what follows, so "U:0:INSTANCE:S" gives
                // S; a string without the marker leaves result null.
                string uniqueId = stableRepresentation.Substring(colonOccurunceIndex + 12);

                result = Reference.ParseFromStableRepresentation(element.Document, uniqueId);
            }

            return result;
        }

        /// <summary>
        /// Converts a short reference to a long reference only if the element is a FabricationPart or a reference box / reference point family instance.
        /// </summary>
        private static Reference getConvertedReference(Reference _reference, DimensionableReference_4_4_2_2 dimensionableReference)
        {
            // A placed reference point instance is preferred; without one, the dimensioned element
            // itself is used if it is a FamilyInstance.
            FamilyInstance referencePointInstance = dimensionableReference.ReferencePoint is null ? dimensionableReference.Element.Element as Autodesk.Revit.DB.FamilyInstance : dimensionableReference.ReferencePoint;

            bool isFabricationPart = _reference != null && dimensionableReference.Element.RevitElementType == RevitElementType.FabricationPart;
            // The match is by family name only, and a null symbol makes both comparisons false.
            bool isFamilyInstance = referencePointInstance != null && (referencePointInstance.Symbol?.FamilyName == "FabPro_Box" || referencePointInstance.Symbol?.FamilyName == "FabPro_ReferencePoint");

            // Any other element keeps its reference unchanged.
            if (!isFabricationPart && !isFamilyInstance)
                return _reference;


            // Without a reference point, the reference is prefixed with its own element; otherwise
            // the reference point instance is used. A reference that already holds the marker
            // comes back as null from either call.
            if (dimensionableReference.ReferencePoint is null)
                return ConvertToLongReference(_reference, dimensionableReference.Element.Element);

            return ConvertToLongReference(_reference, referencePointInstance);
        }
        #endregion

        #region [.: IEnumerable<Element> :.]

        /// <summary>
        /// Create BIMProElements from the revit elements, then set their dimensionable references.
        /// </summary>
        internal static IEnumerable<BIMProElement_Revit> GetDimensionableBIMProElements(this IEnumerable<Element> elements, BIMProElementPool elementPool, bool placeReferencePointFamily, bool useExistingReferencePointFamilies)
        {
            // Create results that are not BIMProElement_Revit, including null, are dropped by
            // OfType before references are set.
            return elements.Select(x => BIMProElement_Revit.Create(x, elementPool)).OfType<BIMProElement_Revit>().SetDimensionableReferences(elementPool, placeReferencePointFamily, useExistingReferencePointFamilies);
        }

        #endregion

        #region [.: IEnumerable<BIMProElement> :.]

        internal static IEnumerable<BIMProElement_Revit> SetDimensionableReferences(this IEnumerable<BIMProElement_Revit> elements, BIMProElementPool elementPool, bool placeReferencePointFamily, bool useExistingReferencePointFamilies)
        {
            // A new director is built on each call from the two flags and the pool, so nothing
            // built here carries over to the next call.
            DimensionableReference_Director_4_4_2_2 director = new DimensionableReference_Director_4_4_2_2(placeReferencePointFamily, useExistingReferencePointFamilies, elementPool);

            director.BuildDimensionableBIMProElements(elements);

            // Building must finish before assignment, since each element receives the references
            // the director collected for it; the result comes from the director's list, not from
            // the input sequence.
            director.DimensionalBIMProElements.ForEach(x => x.BIMProElement.SetDimensionableReferences(x.DimensionReferences));

            return director.DimensionalBIMProElements.Select(x => x.BIMProElement);
        }

        #endregion
    }
    #endregion
}
