using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    /// <summary>
    /// Data context of the QuickHangerSingleDlg; the dialog binds only the preview switch.
    /// </summary>
    public class QuickHangerSingle_ViewModel : IViewModel
    {
        public bool Preview { get => Get<bool>(); set => SetNotify(value); }
    }
}
