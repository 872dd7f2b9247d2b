/*
 * Pairs a Revit element with a list of its related elements.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace BradeLia.Revit.ElementSets
{
    internal interface IElementSet
    {
        Element Element { get; }
        List<Element> RelatedElements { get; }
    }
}
