/*
 * Bundles an MEP element with its connector shape and its height, width and diameter, which the
 * sizing engine halves to offset from the element's centre.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using System.Linq;
using System.Numerics;

namespace HangerWorksPro.HangerSizing
{
    internal class Element_Sizable : IElementSizable, ISizable
    {
        public IElement_MEP Element_MEP { get; set; }
        public ConnectorShape ConnectorShape { get; set; }
        public Length Height { get; set; }
        public Length Width { get; set; }
        public Length Diameter { get; set; }
        public Element_Sizable(IElement_MEP elementMEP, Length height, Length width, Length diameter)
        {
            this.Element_MEP = elementMEP;
            // The shape comes from the element's first connector, so the element is expected to
            // have at least one. Sizing treats Round as diameter-based and every other shape by
            // width and height.
            this.ConnectorShape = elementMEP.Connectors.FirstOrDefault().ConnectorShape;
            this.Height = height;
            this.Width = width;
            this.Diameter = diameter;
        }
    }
}
