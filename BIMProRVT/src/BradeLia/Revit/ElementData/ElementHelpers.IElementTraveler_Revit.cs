/*
 * A lightweight IElement over a Revit element. Only the id text is read at construction. Form type
 * and vector basis are computed on first access through Lazy wrappers and then cached. Those
 * lambdas capture the element, so it stays referenced until both values have been read.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;

namespace BradeLia.Revit.ElementData
{
    internal class Element_Revit : IElement
    {
        public string Id { get; }
        public IVectorBasis VectorBasis => this._vectorBasis.Value;
        public FormType FormType => this._formType.Value;
        private Lazy<IVectorBasis> _vectorBasis;
        private Lazy<FormType> _formType;
        public Element_Revit(Element element)
        {
            this.Id = element.Id.ToString();
            this._formType = new Lazy<FormType>(() => { return element.GetFormType(); });
            // Uses the Revit-specific basis, which is null when the element has neither connectors
            // nor a straight location line.
            this._vectorBasis = new Lazy<IVectorBasis>(() => { return element.GetRevitVectorBasis(); });
        }
    }
}
