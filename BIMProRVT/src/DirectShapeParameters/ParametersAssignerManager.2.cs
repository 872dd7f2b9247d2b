/*
 * Picks and runs the parameter writer for a hanger DirectShape. A single lazily created manager
 * gathers every IParametersAssigner exported to the composition container and indexes them by the
 * settings type each one reports. Assign reads a shape's hanger settings and hands the shape to
 * the writer registered for that exact settings type.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeModel.Hangers;
using DirectShapeModel.Hangers.Settings;
using DirectShapeModel.Hangers.Settings.Cable;
using DirectShapeParameters.ParametersAssigners;
using BradeLia.Revit.PropertyData;
using BradeLia.ConstraintSolver.Constraints.Interfaces;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;

namespace DirectShapeParameters
{
    internal class ParametersAssignerManager
    {
        private static ParametersAssignerManager _instance;

        private Dictionary<System.Type, IParametersAssigner> Assigners { get; set; } = new Dictionary<System.Type, IParametersAssigner>();

        /// <summary>
        /// Dictionary.Add throws if two exported assigners report the same SettingsType, so each
        /// settings type can have only one writer.
        /// </summary>
        private ParametersAssignerManager(IEnumerable<IParametersAssigner> parameterAssigners)
        {
            foreach (var parameterAssigner in parameterAssigners)
            {
                Assigners.Add(parameterAssigner.SettingsType, parameterAssigner);
            }
        }

        public static ParametersAssignerManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ParametersAssignerManager(Composition.CompositionContainer.GetExportedValues<IParametersAssigner>());
            }

            return _instance;
        }

        public void Assign(DirectShape directShape)
        {
            if (directShape == null || !HangerUtils.IsHanger(directShape))
            {
                return;
            }

            var settings = HangerParametersUtils.GetHangerProperties(directShape);

            // The lookup uses the exact runtime type, so a settings subclass with no writer of its
            // own is rejected here rather than matched to its base type's writer.
            if (!Assigners.TryGetValue(settings.GetType(), out var assigner))
            {
                throw new System.InvalidOperationException("Unsupported hanger settings type was used");
            }

            assigner.Assign(directShape, settings);
        }
    }
}
