using System.Collections.Generic;
using System.Collections.ObjectModel;
using BradeLia.ViewModels;

namespace ObroLix.FieldPoints.PointManager.ViewModels
{
    /// <summary>
    /// The custom columns the Point Manager can show, read from the points' parameters.
    /// </summary>
    public abstract class PointManagerCustomColumnsViewModel : IViewModel
    {
        public ObservableCollection<PointManagerCustomColumnViewModel> Columns { get; } = new ObservableCollection<PointManagerCustomColumnViewModel>();

        /// <summary>
        /// Adds a column for each parameter of the points not yet listed.
        /// </summary>
        public abstract void ReadAdditionalProperties(IEnumerable<FieldPointViewModel> fieldPoints);
    }
}
