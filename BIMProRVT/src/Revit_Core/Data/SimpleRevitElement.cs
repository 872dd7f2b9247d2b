using Autodesk.Revit.DB;
using Elements;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Revit_Core.Data
{
    // Represents a Revit element with all necessary helper properties for external use
    internal class SimpleRevitElement
    {
        // The actual Revit Element from the Revit API
        internal Element Element { get; set; }

        // The name of the Revit category (ie: "Structural Framing [413]")
        internal string CategoryName { get; set; }

        // The FormType enumeration (ie: Straight, 90, Taper, etc)
        internal FormType FormType { get; set; }

        //  the MepType enumeration (ie: DWV, SvcSewer, Water_d, etc)
        internal MepType MepType { get; set; }

        //  the RevitElementType enumeration (ie: Pipe, FittingPipe, Structural, etc)
        internal RevitElementType RevitElementType { get; set; }

        /// <summary>
        /// Stays null when the single-element constructor is used, and GetSize, GetPipeEndPreps and
        /// GetDuctEndPreps then receive null connector data.
        /// </summary>
        internal List<ConnectorData> ConnectorDatas { get; set; }

        internal List<DimensionModel> DimensionModels { get; set; } = null;

        // Constructor that takes the element and "Adjacent" elements
        internal SimpleRevitElement(Element element, IEnumerable<Element> adjacentElements)
            : this(element) // this first!
        {
            // A null or empty adjacency list is rejected here, so ConnectorDatas is only set when
            // at least one adjacent element is given.
            if (adjacentElements == null || !adjacentElements.Any())
            {
                throw new InvalidOperationException("Adjacent element must be provided.");
            }
            // Connector data is built from the type values set by the single-element constructor,
            // so that constructor must run first.
            ConnectorDatas = element.GetConnectorDatas(
                adjacentElements,
                FormType,
                MepType,
                RevitElementType);
        }

        // Constructor that takes only the element
        internal SimpleRevitElement(Element element)
        {
            // Null is rejected before any property is read, so every later method can use Element
            // without a null check.
            if (element == null)
            {
                throw new InvalidOperationException("Revit element must now be null.");
            }

            Element = element;
            // Order matters: FormType depends on RevitElementType, and MepType depends on FormType
            // and CategoryName.
            RevitElementType = ElementIdentification.GetRevitElementType(element);
            CategoryName = CategoryHelpers.GetCategoryName(element);
            FormType = ElementIdentification.GetFormType(element, RevitElementType, false);
            MepType = FabProObjectUtilities.GetElementMepType(element, FormType, CategoryName);

            // Read once at construction, so later changes to the element are not reflected in
            // GetLength.
            DimensionModels = FabProObjectUtilities.GetDimensionModels(element);
        }

        // General mehthod to get the pipe size
        internal string GetSize(IEnumerable<Element> elements)
        {
            return Element.GetSize(elements, FormType, MepType, RevitElementType, CategoryName, ConnectorDatas);
        }

        // General method to get length
        internal double? GetLength()
        {
            // Passes 0.0 as the first argument, along with the dimension models read at
            // construction.
            return Element.GetLength(0.0, FormType, RevitElementType, DimensionModels);
        }

        // general method to get the description
        internal string GetDescription()
        {
            return Element.GetDescription(FormType, RevitElementType, CategoryName);

        }

        // General method to get the end preparation of a pipe
        internal (string endPrep1, string endPrep2) GetPipeEndPreps(IEnumerable<Element> elements)
        {
            return Element.GetPipeEndPreps(elements, FormType, MepType, RevitElementType, ConnectorDatas, CategoryName);
        }
        internal string GetMaterial()
        {
            return Element.GetMaterial(FormType, MepType, RevitElementType, CategoryName);
        }
        internal string GetServiceName()
        {
            return Element.GetServiceName(RevitElementType, CategoryName);
        }
        internal List<string> GetDuctEndPreps()
        {
            return Element.GetDuctEndPreps(FormType, MepType, RevitElementType, CategoryName, ConnectorDatas);
        }
    }
}
