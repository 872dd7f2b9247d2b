/*
 * Wraps one element as an element set whose related-elements list holds only that element, so it
 * can be used wherever an element set is expected.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementSets;

namespace ObroLix.HELPERS
{
    internal class SelfElementSet : IElementSet
    {
        public Element Element { get; }

        public List<Element> RelatedElements { get; }
        /// <summary>
        /// The interface member returns the same list instance as the public property.
        /// </summary>
        List<Element> IElementSet.RelatedElements => RelatedElements;

        public SelfElementSet(Element element)
        {
            Element = element;
            RelatedElements = new List<Element>() { Element };
        }
    }
}
