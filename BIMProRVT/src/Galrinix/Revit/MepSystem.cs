/*
 * Wraps a Revit MEP element and computes its sizes and insulation data for the rest of the code.
 * GetMepSystem picks the concrete subclass: the fabrication round and rectangular filters are
 * tried first, then the element's runtime type. Subclasses share the protected element field and
 * build their sizes from the helpers here. Those helpers add twice the insulation thickness on
 * request, read diameters with a fallback to the main primary diameter, and swap width and height
 * for curves whose connectors are rotated.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using DirectShapeControl.Geometry.Utils;
using ObroLix.HELPERS.Creation;
using Galrinix.Revit.Filters;
using Galrinix.Revit.Systems;
using Galrinix.Static;
using BradeLia.Maths;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrinix.Revit
{
    internal abstract class MepSystem : IMepSystem
    {
        /// <summary>
        /// Order matters: GetInsulationThickness returns the first of these parameters that exists
        /// on the element, so insulation thickness wins over lining thickness.
        /// </summary>
        private static readonly IEnumerable<string> possibleInsulationThiknessParameterNames = new List<string>
        {
            Constants.Properties.INSULATION_THICKNESS,
            Constants.Properties.LINING_THICKNESS
        };

        protected Element element;

        /// <summary>
        /// Returns 0 when neither parameter exists. A parameter that exists but is not stored as a
        /// double makes getDoubleParameter throw ArgumentException, and that exception is not
        /// caught here.
        /// </summary>
        public virtual double GetInsulationThickness()
        {
            foreach (string name in possibleInsulationThiknessParameterNames)
            {
                if (ParameterExist(name))
                {
                    return getDoubleParameter(name);
                }
            }

            return 0.0;
        }

        /// <summary>
        /// A missing parameter or a null string both yield an empty string.
        /// </summary>
        public virtual string GetOverallSize() => element.LookupParameter(Constants.Properties.OVERALL_SIZE)?.AsString() ?? string.Empty;

        public virtual string GetInsulationSpecification()
        {
            Parameter parameter = element.LookupParameter(Constants.Properties.INSULATION_SPECIFICATION);

            if (parameter == null)
            {
                return string.Empty;
            }

            // For fabrication parts, try to get the specification name directly
            if (element is FabricationPart && parameter.StorageType == StorageType.Integer)
            {
                // If no fabrication configuration is returned, specName stays null and the method
                // falls through to the parameter's display value.
                FabricationConfiguration fabConfig = FabricationConfiguration.GetFabricationConfiguration(element.Document);
                string? specName = fabConfig?.GetInsulationSpecificationName((int)parameter.GetParameterValue());

                if (specName != null)
                {
                    return specName;
                }
            }

            // Used for non-fabrication elements, for non-integer storage, and when no
            // specification name could be resolved.
            return parameter.GetParameterDisplayValue();
        }

        protected MepSystem(Element element)
        {
            this.element = element;
        }

        /// <summary>
        /// Fabrication checks run before the type switch, so an element that passes a fabrication
        /// filter always gets a fabrication wrapper, with round tried before rectangular. Any
        /// element matched by none of the cases throws ArgumentException.
        /// </summary>
        internal static IMepSystem GetMepSystem(Element element)
        {
            if (MepFilter.IsFabricationRoundMep(element, true))
            {
                return new FabricationMepworkSystem(element);
            }

            if (MepFilter.IsFabricationRectMep(element, true))
            {
                return new FabricationRectMepworkSystem(element);
            }

            switch (element)
            {
                case Duct duct: return new SystemDuctworkSystem(duct);
                case Pipe pipe: return new SystemPipeworkSystem(pipe);
                case Conduit conduit: return new SystemConduitworkSystem(conduit);
                case CableTray cableTray: return new SystemCableTrayworkSystem(cableTray);
                case FlexDuct flexDuct: return new SystemFlexDuctSystem(flexDuct);
            }

            throw new ArgumentException("Elemen in not a MEP system type.");
        }

        public abstract MepSize GetOuterMepSize(bool includeInsulation, bool considerOrientation = false);

        public abstract MepSize GetInnerMepSize(bool includeInsulation);

        public abstract MepSize GetMainPrimaryMepSize(bool includeInsulation = false, bool considerOrientation = true);

        /// <summary>
        /// Insulation lies on both sides of the section, so a thickness of 0.05 adds 0.1 to each
        /// dimension. Returns 0 when includeInsulation is false.
        /// </summary>
        protected virtual double GetInsulationSize(bool includeInsulation)
        {
            if (!includeInsulation)
            {
                return 0.0;
            }

            return GetInsulationThickness() * 2.0;
        }

        /// <summary>
        /// Throws only when the parameter exists with a non-double storage type. A null stored
        /// value is returned as 0.
        /// </summary>
        protected double getDoubleParameter(string name)
        {
            Parameter parameter = element.LookupParameter(name);

            if(parameter != null && parameter.StorageType != StorageType.Double)
            {
                throw new ArgumentException($"Element does not have '{name}' parameter");
            }

            object parameterValue = parameter.GetParameterValue();

            return parameterValue == null ? 0.0 : (double)parameterValue;
        }

        /// <summary>
        /// When every connector's Euler Y angle is within 1e-6 of π/2 or 3π/2, height and width are
        /// passed to MepSize in swapped order. For example, width 1, height 0.5 and insulation size
        /// 0.2 give (0.7, 1.2) instead of (1.2, 0.7). Any exception while checking is logged and
        /// the unswapped size is returned.
        /// </summary>
        protected MepSize GetOrientedMepCurveSize(MEPCurve mep, bool includeInsulation)
        {
            double insulationSize = GetInsulationSize(includeInsulation);

            try
            {
                Func<Connector, bool> rotated = connector =>
                {
                    double angleY = GeometryUtils.GetEulerAnglesFromTransform(connector.CoordinateSystem)[1];
                    return angleY.IsAlmostEqualTo(Math.PI / 2.0, 1e-6)
                        || angleY.IsAlmostEqualTo(1.5 * Math.PI, 1e-6);
                };

                // All returns true on an empty sequence, so a curve with no connectors also takes
                // the swapped branch.
                if (mep.ConnectorManager.Connectors.OfType<Connector>().All(connector => rotated(connector)))
                {
                    return new MepSize(mep.Height + insulationSize, mep.Width + insulationSize);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, $"Unable to calculate orientation-specific width and height of a {mep.GetType().Name} with ID {mep.Id}.");
            }

            return new MepSize(mep.Width + insulationSize, mep.Height + insulationSize);
        }

        /// <summary>
        /// Builds a square size from one diameter. If the named parameter is at or below
        /// Constants.E, the main primary diameter is used instead. For example, 0 falls back to a
        /// main primary diameter of 0.5, and with a thickness of 0.05 this gives 0.6 by 0.6.
        /// </summary>
        protected MepSize GetMepSizeByParameter(string name, bool includeInsulation)
        {
            double diameter = getDoubleParameter(name);

            if (diameter <= Constants.E)
            {
                diameter = getDoubleParameter(Constants.Properties.MAIN_PRIMARY_DIAMETER);
            }

            double size = diameter + GetInsulationSize(includeInsulation);

            return new MepSize(size, size);
        }

        /// <summary>
        /// Check if a parameter exists in the element.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        protected bool ParameterExist(string name)
        {
            return element.LookupParameter(name) != null;
        }
    }
}
