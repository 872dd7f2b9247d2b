/*
 * Rack hanger settings control that exposes an illustration image for its markup to bind to.
 */
using System.Windows.Controls;
using System.Windows.Media;
using BradeLia.UI.Extensions;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for RackHangerSettings.xaml
    /// </summary>
    public partial class RackHangerSettings : UserControl
    {
        #region Properties
        /// <summary>
        /// Evaluated on every read, this returns the bitmap of the embedded rack settings image.
        /// </summary>
        public ImageSource HangerPlacement_RackSettingsImage => EmbeddedResource.HangerPlacement_RackSettings.BitmapImage;
        #endregion
        public RackHangerSettings()
        {
            InitializeComponent();
        }
    }
}
