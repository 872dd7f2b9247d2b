/*
 * Base for the per-type readers that report an MEP element's sizes. GetMepSystem picks a subclass
 * from the element's kind, and each subclass answers the outer, inner and main primary sizes. This
 * class supplies the shared parameter reading and the insulation math. Insulation thickness is
 * added twice to each dimension, once per side. The wrapped element is set once in the constructor
 * and read by every helper.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using DirectShapeControl.Geometry.Utils;
using ObroLix.HELPERS.Creation;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using Galrinix.Revit.Filters;
using Galrinix.Revit.Systems;
using Galrinix.Static;
using Constants = Galrinix.Static.Constants;
using BradeLia.Maths;
using System.Collections.Generic;
using System;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Model;

namespace Galrinix.Revit
{
    internal abstract class MepSystem : IMepSystem
    {
        /// <summary>
        /// The names are checked in order, and the first parameter that exists wins even when its
        /// value is zero. So lining thickness is read only when the insulation thickness parameter
        /// is absent.
        /// </summary>
        private static readonly IEnumerable<string> possibleInsulationThiknessParameterNames = new List<string>() { Constants.Properties.INSULATION_THICKNESS, Constants.Properties.LINING_THICKNESS };

        protected Element element;

        protected MepSystem(Element element)
        {
            this.element = element;
        }

        public virtual double GetInsulationThickness()
        {
            foreach (string name in possibleInsulationThiknessParameterNames)
            {
                if (ParameterExist(name))
                {
                    return getDoubleParameter(name);
                }
            }

            // When neither parameter exists the result is 0, so GetInsulationSize then adds
            // nothing.
            return 0;
        }

        public virtual string GetOverallSize()
        {
            return this.element.LookupParameter(Constants.Properties.OVERALL_SIZE)?.AsString() ?? string.Empty;
        }

        public virtual string GetInsulationSpecification()
        {
            Parameter parameter = this.element.LookupParameter(Constants.Properties.INSULATION_SPECIFICATION);
            if (parameter == null) return string.Empty;

            // A fabrication part can store the specification as an integer index. It is resolved
            // to a name through the document's fabrication configuration. When the configuration
            // or the name is missing, the parameter's display value is used.
            if (this.element is FabricationPart && parameter.StorageType == StorageType.Integer)
            {
                FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(this.element.Document);
                string name = fabricationConfiguration?.GetInsulationSpecificationName((int)parameter.GetParameterValue());
                if (name != null) return name;
            }

            return parameter.GetParameterDisplayValue();
        }

        public abstract MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = false);

        public abstract MepSize GetInnerMepSize(bool includeInsulation);

        public abstract MepSize GetMainPrimaryMepSize();

        /// <summary>
        /// The fabrication round and rectangular checks run before the type tests, so a fabrication
        /// part is matched by them first. Any element that fits no branch throws.
        /// </summary>
        internal static IMepSystem GetMepSystem(Element element)
        {
            if (MepFilter.IsFabricationRoundMep(element, true)) return new FabricationMepworkSystem(element);
            if (MepFilter.IsFabricationRectMep(element, true)) return new FabricationRectMepworkSystem(element);
            if (element is Duct duct) return new SystemDuctworkSystem(duct);
            if (element is Pipe pipe) return new SystemPipeworkSystem(pipe);
            if (element is Conduit conduit) return new SystemConduitworkSystem(conduit);
            if (element is CableTray cableTray) return new SystemCableTrayworkSystem(cableTray);
            if (element is FlexDuct flexDuct) return new SystemFlexDuctSystem(flexDuct);

            throw new System.ArgumentException("Elemen in not a MEP system type.");
        }

        protected virtual double GetInsulationSize(bool includeInsulation)
        {
            if (!includeInsulation)
                return 0;

            // Doubled so both sides are counted: a thickness of 0.05 ft adds 0.1 ft to a
            // dimension.
            return GetInsulationThickness() * 2;
        }

        protected double getDoubleParameter(string name)
        {
            Parameter parameter = this.element.LookupParameter(name);
            // A parameter that exists but is not stored as a double throws.
            if (parameter != null && parameter.StorageType != StorageType.Double)
                throw new System.ArgumentException($"Element does not have '{name}' parameter");

            object value = parameter.GetParameterValue();
            // A null value reads as 0.
            return value != null ? (double)value : 0;
        }

        protected MepSize GetOrientedMepCurveSize(MEPCurve mep, bool includeInsulation)
        {
            double insulation = this.GetInsulationSize(includeInsulation);
            try
            {
                // A connector counts as rotated when its second Euler angle is within Constants.E
                // of 90 or 270 degrees.
                Func<Connector, bool> rotated = (connector) =>
                {
                    var angles = GeometryUtils.GetEulerAnglesFromTransform(connector.CoordinateSystem);
                    return ScalarMath.IsAlmostEqualTo(angles[1], Math.PI / 2, Constants.E) || ScalarMath.IsAlmostEqualTo(angles[1], 3 * Math.PI / 2, Constants.E);
                };

                var connectors = mep.ConnectorManager.Connectors.OfType<Connector>();
                // The swap happens only when all connectors are rotated. For example, width 1 and
                // height 0.5 with insulation thickness 0.05 (0.1 added) become MepSize(0.6, 1.1).
                if (connectors.All(connector => rotated(connector)))
                    return new MepSize(mep.Height + insulation, mep.Width + insulation);
            }
            catch (Exception e)
            {
                // Any failure reading the connector orientation is logged, and the unswapped size
                // below is returned.
                Log.Instance.Error(e, $"Unable to calculate orientation-specific width and height of a {mep.GetType().Name} with ID {mep.Id}.");
            }

            return new MepSize(mep.Width + insulation, mep.Height + insulation);
        }

        protected MepSize GetMepSizeByParameter(string name, bool includeInsulation)
        {
            double width = this.getDoubleParameter(name);
            // A width at or below Constants.E is treated as unset and replaced by the main primary
            // diameter. Insulation is added after this fallback, and the result is square.
            if (width <= Constants.E) width = getDoubleParameter(Constants.Properties.MAIN_PRIMARY_DIAMETER);

            double size = width + this.GetInsulationSize(includeInsulation);
            return new MepSize(size, size);
        }

        protected bool ParameterExist(string name)
        {
            return this.element.LookupParameter(name) != null;
        }
    }
}
