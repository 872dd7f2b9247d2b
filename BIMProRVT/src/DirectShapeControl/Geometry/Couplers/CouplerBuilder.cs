/*
 * Defines the base that every coupler geometry builder derives from. By default it draws a coupler
 * as one cylinder of HexDiameter, Length long, centred on the given point along Z. The generic
 * subclass pairs each builder with its coupler model from CouplerManager.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Couplers;
using DirectShapeControl.Model.Couplers.Management;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Geometry.Couplers
{
    /// <summary>
    /// Links a builder to the first coupler of type T found across all CouplerManager products.
    /// </summary>
    abstract class CouplerBuilder<T> : CouplerBuilder where T: Coupler
    {
        public override Coupler CouplerModel { get;}

        public CouplerBuilder()
        {
            // The model is resolved once, in the constructor. If no coupler is of type T,
            // CouplerModel stays null.
            CouplerModel = CouplerManager.GetInstance().CouplerProducts.SelectMany(cp => cp.Couplers).FirstOrDefault(a => a is T);
        }
    }

    public abstract class CouplerBuilder
    {
        public abstract Coupler CouplerModel { get; }
        public abstract double HexDiameter { get; }
        public abstract double Length { get; }

        /// <summary>
        /// The cylinder starts Length/2 below center, so center is its midpoint. For example,
        /// Length 0.1 ft spans center.Z − 0.05 to center.Z + 0.05.
        /// </summary>
        public virtual IList<GeometryObject> CreateGeometry(Transform transform, XYZ center)
        {
            return new List<GeometryObject>()
            {
                Geometry.Utils.GeometryUtils.CreateCylinder(center - XYZ.BasisZ.Multiply(Length/2), XYZ.BasisZ, Length, HexDiameter/2, transform)
            };
        }
    }
}
