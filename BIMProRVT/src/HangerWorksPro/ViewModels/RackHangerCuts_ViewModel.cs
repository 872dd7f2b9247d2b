using HangerWorksPro.Settings;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    /// <summary>
    /// Wraps RackHangerCuts_Settings for the rack hanger cuts view.
    /// </summary>
    public class RackHangerCuts_ViewModel : IViewModel
    {
        internal RackHangerCuts_Settings Settings { get; }

        public RackHangerCuts_ViewModel(RackHangerCuts_Settings settings)
        {
            Settings = settings ?? new RackHangerCuts_Settings();
        }
    }
}
