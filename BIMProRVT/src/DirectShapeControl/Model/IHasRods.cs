/*
 * Owner of a list of rod models, with a method to refresh their diameters.
 */
using DirectShapeModel;

using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    internal interface IHasRods
    {
        #region Properties

        List<RodModel> RodsData { get; }

        #endregion

        #region Methods

        void RefreshRodsDiameters();

        #endregion
    }
}
