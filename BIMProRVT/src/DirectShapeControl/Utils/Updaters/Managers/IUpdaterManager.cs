/*
 * Handles one batch of Revit UpdaterData; implementers also expose an integer Order.
 */
using Autodesk.Revit.DB;

namespace DirectShapeControl.Utils.Updaters.Managers
{
	internal interface IUpdaterManager
	{
		int Order { get; }

		void Handle(UpdaterData data);
	}
}
