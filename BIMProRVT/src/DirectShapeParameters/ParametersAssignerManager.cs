/*
 * Routes a hanger DirectShape to the parameter assigner registered for its settings type. One
 * lazily created instance collects every IParametersAssigner export from the composition container
 * and indexes them by SettingsType. Assign reads the hanger's settings from the shape and
 * dispatches on their exact runtime type. Null shapes and shapes that are not hangers are ignored.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeParameters.ParametersAssigners;
using EvteRex;

namespace DirectShapeParameters
{
    class ParametersAssignerManager
	{
        private static ParametersAssignerManager _instance;
		private Dictionary<Type, IParametersAssigner> Assigners { get; set; } = new Dictionary<Type, IParametersAssigner>();

        private ParametersAssignerManager(IEnumerable<IParametersAssigner> parameterAssigners)
        {
            foreach (var parameterAssigner in parameterAssigners)
            {
                // Keys are exact settings types; two exports sharing a SettingsType make
                // Dictionary.Add throw while the instance is built.
                Assigners.Add(parameterAssigner.SettingsType, parameterAssigner);
            }
        }

		public static ParametersAssignerManager GetInstance()
		{
			if (_instance == null)
				_instance = new ParametersAssignerManager(Composition.CompositionContainer.GetExportedValues<IParametersAssigner>());

			return _instance;
		}

		public void Assign(DirectShape directShape)
		{
            if(directShape != null && HangerUtils.IsHanger(directShape))
            {
                var settings = HangerParametersUtils.GetHangerProperties(directShape);

                // The lookup matches only the exact runtime type, so a subclass of a registered
                // settings type is not found and this throws.
                if (!Assigners.TryGetValue(settings.GetType(), out IParametersAssigner assigner))
                    throw new InvalidOperationException("Unsupported hanger settings type was used");

                assigner.Assign(directShape, settings);
            }
		}
	}
}
