using System.Collections.Generic;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.UI.ViewModel.SelectLists;

namespace DirectShapeModel.Enums.CableHangers
{
	/// <summary>
	/// Base for each MEF-exported cable hanger type; the manager keys types by Id.
	/// </summary>
	public abstract class CableHangerType
	{
		/// <summary>
		/// Use with catalog they're the same.
		/// </summary>
		public abstract string Id { get; }

		public abstract HangerSettings GetSettings();

		public abstract List<DefaultItem> GetWireDiameters();
	}
}
