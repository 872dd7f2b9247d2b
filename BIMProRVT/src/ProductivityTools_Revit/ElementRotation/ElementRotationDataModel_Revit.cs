using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ProductivityTools_Revit.ElementRotation
{
    /// <summary>
    /// Turns the picked element, with everything connected to it on its far side, about the axis
    /// of its connection to the base element. Each turn is its own transaction, so the command's
    /// group keeps them all or drops them all.
    /// </summary>
    internal class ElementRotationDataModel_Revit : INotifyPropertyChanged
    {
        private double _angle = 90;
        private double _totalAngle;

        internal Document Doc { get; }

        internal Element Element { get; }

        internal Element BaseElement { get; }

        /// <summary>
        /// The connector of the rotated element whose run leads to the base element; null when
        /// none does, and then nothing can be turned.
        /// </summary>
        internal Connector AxisConnector { get; }

        /// <summary>
        /// The rotated element first, then the elements reached through its other connectors.
        /// </summary>
        internal List<ElementId> RotatedElementIds { get; } = new List<ElementId>();

        /// <summary>
        /// The angle of the next turn, in degrees; positive turns counter-clockwise looking
        /// against the connector's direction.
        /// </summary>
        public double Angle
        {
            get => _angle;
            set
            {
                _angle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The sum of the turns made so far, in degrees.
        /// </summary>
        public double TotalAngle
        {
            get => _totalAngle;
            private set
            {
                _totalAngle = value;
                OnPropertyChanged();
            }
        }

        public bool CanRotate => AxisConnector != null && RotatedElementIds.Count > 0;

        /// <summary>
        /// The picked point on the base element is kept for callers; the axis is taken from the
        /// connection itself.
        /// </summary>
        internal XYZ BasePickPoint { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ElementRotationDataModel_Revit(Document doc, Element element, Element baseElement, XYZ basePickPoint)
        {
            Doc = doc;
            Element = element;
            BaseElement = baseElement;
            BasePickPoint = basePickPoint;

            var connected = element.GetConnectorsSortedById(true).Where(c => c.IsConnected).ToList();

            // The base side is the connector whose run reaches the base element.
            AxisConnector = connected.FirstOrDefault(c => ProductivityToolUtils.GetAllConnectedElements(c).Contains(baseElement.Id));
            if (AxisConnector == null)
                return;

            var baseSide = new HashSet<ElementId>(ProductivityToolUtils.GetAllConnectedElements(AxisConnector));
            baseSide.Remove(element.Id);

            RotatedElementIds.Add(element.Id);
            foreach (var connector in connected.Where(c => c.Id != AxisConnector.Id))
            {
                // An element also reached from the base side closes a loop and is left in place.
                foreach (var id in ProductivityToolUtils.GetAllConnectedElements(connector))
                {
                    if (!baseSide.Contains(id) && !RotatedElementIds.Contains(id))
                        RotatedElementIds.Add(id);
                }
            }
        }

        /// <summary>
        /// Turns the elements by Angle about the connection's axis; false when there is nothing
        /// to turn or the transaction did not commit.
        /// </summary>
        public bool Rotate()
        {
            if (!CanRotate || Math.Abs(Angle) < 1e-9)
                return false;

            var origin = AxisConnector.Origin;
            var axis = Line.CreateBound(origin, origin + AxisConnector.CoordinateSystem.BasisZ);
            var radians = Angle * Math.PI / 180.0;

            var status = Doc.WrapInTransaction(() =>
            {
                ElementTransformUtils.RotateElements(Doc, RotatedElementIds, axis, radians);
            }, "Rotate Element");

            if (status != TransactionStatus.Committed)
                return false;

            TotalAngle += Angle;
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName == nameof(Angle))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanRotate)));
        }
    }
}
