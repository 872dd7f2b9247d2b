using System;
using System.Windows;
using System.Windows.Controls;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// The report page of a hanger, inside a zoomable scroll area. hangerReportBorder holds the
    /// page itself, so it can be taken out and printed.
    /// </summary>
    public partial class HangerReportContent : UserControl
    {
        private const double ZoomStep = 1.25;

        public HangerReportContent()
        {
            InitializeComponent();
        }

        public void ZoomIn(object sender, RoutedEventArgs e)
        {
            SetScale(reportScale.ScaleX * ZoomStep);
        }

        public void ZoomOut(object sender, RoutedEventArgs e)
        {
            SetScale(reportScale.ScaleX / ZoomStep);
        }

        /// <summary>
        /// Scales the page so its whole height shows.
        /// </summary>
        public void FitHeightContent(object sender, RoutedEventArgs e)
        {
            if (hangerReportBorder.ActualHeight > 0)
            {
                SetScale(reportScrollViewer.ViewportHeight / hangerReportBorder.ActualHeight);
            }
        }

        /// <summary>
        /// Scales the page so its whole width shows.
        /// </summary>
        public void FitWidthContent(object sender, RoutedEventArgs e)
        {
            if (hangerReportBorder.ActualWidth > 0)
            {
                SetScale(reportScrollViewer.ViewportWidth / hangerReportBorder.ActualWidth);
            }
        }

        /// <summary>
        /// Gives the page the width-to-height ratio of the sheet it is printed on, growing the side
        /// that is too short: 11 / 17 makes a portrait tabloid page.
        /// </summary>
        public void ApplyAspectRatio(double widthToHeight)
        {
            hangerReportBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double width = hangerReportBorder.DesiredSize.Width;
            double height = hangerReportBorder.DesiredSize.Height;
            if (width <= 0 || height <= 0 || widthToHeight <= 0)
            {
                return;
            }

            if (width / height > widthToHeight)
            {
                height = width / widthToHeight;
            }
            else
            {
                width = height * widthToHeight;
            }

            hangerReportBorder.Width = width;
            hangerReportBorder.Height = height;
        }

        private void SetScale(double scale)
        {
            if (double.IsNaN(scale) || double.IsInfinity(scale) || scale <= 0)
            {
                return;
            }

            reportScale.ScaleX = scale;
            reportScale.ScaleY = scale;
        }
    }
}
