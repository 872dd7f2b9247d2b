using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    /// <summary>
    /// Data context of the RibbonButtonGroupName control, which raises its change notifications
    /// through it.
    /// </summary>
    public class RibbonButtonGroupName_ViewModel : IViewModel
    {
    }
}
