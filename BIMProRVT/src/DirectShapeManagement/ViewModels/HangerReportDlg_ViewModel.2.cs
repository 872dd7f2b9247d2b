using DirectShapeManagement.Models;
using DirectShapeManagement.Serializers.Settings;
using BradeLia.ViewModels;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// ViewModel for the <see cref="IHangerReportDlg"/>
    /// </summary>
    public abstract class HangerReportDlg_ViewModel : IViewModel, IHangerReportDlg_ViewModel
    {
        #region Public Members

        #region Properties

        /// <summary>
        /// Property holding the <see cref="HangerReportHeader_ViewModel"/> being reported
        /// </summary>
        public HangerReportHeader_ViewModel HeaderViewModel { get => Get<HangerReportHeader_ViewModel>(); set => SetNotify( value ); }

        /// <summary>
        /// Property holding the <see cref="HangerReportBody_ViewModel"/> being reported
        /// </summary>
        public HangerReportBody_ViewModel BodyViewModel { get => Get<HangerReportBody_ViewModel>(); set => SetNotify( value ); }

        /// <summary>
        /// Property holding the <see cref="HangerReportFrame_ViewModel"/> being reported
        /// </summary>
        public HangerReportFrame_ViewModel FrameViewModel { get => Get<HangerReportFrame_ViewModel>(); set => SetNotify( value ); }

        #endregion // Properties

        #region Methods

        /// <inheritdoc cref="IHangerReportDlg_ViewModel.ToCSV(IHangerReportSerializingSettings)"/>
        public abstract string ToCSV(IHangerReportSerializingSettings settings);

        #endregion // Methods

        #endregion // Public Members
    }
}
