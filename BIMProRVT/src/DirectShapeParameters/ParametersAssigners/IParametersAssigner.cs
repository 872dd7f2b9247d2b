/*
 * Assigns hanger settings to a DirectShape, with a settable SettingsType property of type Type.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using System;
using DirectShapeControl.Model.Rules;

namespace DirectShapeParameters.ParametersAssigners
{
	internal interface IParametersAssigner
	{
		Type SettingsType { get; set; }

		void Assign(DirectShape directShape, HangerSettings settings);
	}
}
