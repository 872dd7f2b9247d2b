/*
 * Adapts a Revit MEP element to the hanger sizing interface, exposing its connector shape and its
 * height, width and diameter. Each value is produced on first read through a Lazy and then reused,
 * so the mesh measurements run only when a caller asks for them.
 */
using System;
using System.Linq;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.ElementData;


namespace HangerWorksPro_Revit.HangerSizing
{
    internal class ElementSizable_Revit
    : HangerWorksPro.HangerSizing.IElementSizable
    {

        internal Element_MEP_Revit Element_MEP { get; }
        IElement_MEP HangerWorksPro.HangerSizing.IElementSizable.Element_MEP => Element_MEP;

        private protected Lazy<ConnectorShape> _connectorShape;
        private protected Lazy<Length> _height;
        private protected Lazy<Length> _width;
        private protected Lazy<Length> _diameter;


        public ConnectorShape ConnectorShape => _connectorShape.Value;
        public Length Height => _height.Value;
        public Length Width => _width.Value;
        public Length Diameter => _diameter.Value;

        internal ElementSizable_Revit(Element_MEP_Revit mepElement)
        {
            Element_MEP = mepElement;

            // Shape comes from the first connector the element reports; height, width and diameter
            // are measured from the element's mesh rather than read from parameters.
            _connectorShape = new Lazy<ConnectorShape>(() => Element_MEP.Connectors.FirstOrDefault()
               .ConnectorShape);
            _height = new Lazy<Length>(() => mepElement.Element.GetHeightByMesh());
            _width = new Lazy<Length>(() => mepElement.Element.GetWidthByMesh());
            _diameter = new Lazy<Length>(() => mepElement.Element.GetDiameterByMesh());
        }

    }
}
