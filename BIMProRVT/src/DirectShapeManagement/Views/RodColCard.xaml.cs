/*
 * Draws one rod column as three grid rows whose star heights follow the SkipRodPart and RodPart
 * fractions, with the remainder shown as a ghost row. Both dependency properties bind two-way by
 * default and share one callback. That callback recomputes all three rows and the look of the
 * attachment and rod elements. Resource merging works as in RodCard, through a static dictionary
 * of this class's own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    public partial class RodColCard : UserControl
    {
        public double SkipRodPart
        {
            get { return (double)GetValue(SkipRodPartProperty); }
            set { SetValue(SkipRodPartProperty, value); }
        }

        public static readonly DependencyProperty SkipRodPartProperty =
            DependencyProperty.Register("SkipRodPart", typeof(double), typeof(RodColCard),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(rodPartChangedCallback)));

        public double RodPart
        {
            get { return (double)GetValue(RodPartProperty); }
            set { SetValue(RodPartProperty, value); }
        }

        public static readonly DependencyProperty RodPartProperty =
            DependencyProperty.Register("RodPart", typeof(double), typeof(RodColCard),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(rodPartChangedCallback)));

        public static ResourceDictionary BimProResources { get; private set; }
        
        public RodColCard()
        {
            
            DependencyPropertyDescriptor dependencyPropertyDescriptor =
                DependencyPropertyDescriptor.FromProperty(
                    ContentProperty,
                    typeof(Window));

            this.AddValueChangedWhileLoaded(dependencyPropertyDescriptor, OnWindowContentChanged);
            
            InitializeComponent();
        }
        
        private void OnWindowContentChanged(object sender, EventArgs e)
        {
            AddBradeliaResourceDictionary();
        }

        private void AddBradeliaResourceDictionary()
        {
            if (BimProResources == null)
            {
                BimProResources = WPFExtensions.GetBradeLiaResourceDictionary();
            }

            if (Resources?.MergedDictionaries != null)
            {
                Resources.MergedDictionaries.Add(BimProResources);
            }
        }

        /// <summary>
        /// Reads both properties on every call, so a change to either one updates all three rows.
        /// </summary>
        private static void rodPartChangedCallback(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var rodColumn = dependencyObject as RodColCard;
            if (rodColumn == null)
            {
                return;
            }

            // Fractions become percentages, and a negative value, or NaN, which fails the
            // comparison, is clamped to 0. For SkipRodPart 0.2 and RodPart 0.5 this gives 20 and
            // 50.
            var skipRodQty = rodColumn.SkipRodPart * 100;
            skipRodQty = skipRodQty >= 0 ? skipRodQty : 0;

            var realRodQty = rodColumn.RodPart * 100;
            realRodQty = realRodQty >= 0 ? realRodQty : 0;

            // The ghost row gets the remainder: 100 - (20 + 50) = 30, so the rows get 20*, 50* and
            // 30*. If the parts sum past 1, say 0.7 and 0.6, this is -30 and the ghost row keeps
            // its previous height.
            var ghostRodQty = 100 - (skipRodQty + realRodQty);

            if (skipRodQty >= 0)
            {
                rodColumn.SkipRod_Row.Height = new GridLength(skipRodQty, GridUnitType.Star);
                // With no skipped part, the attachment is solid and light yellow. Any skipped part
                // makes it a transparent outline dashed 1 on, 4 off.
                rodColumn.AttachmentElement.StrokeDashArray = skipRodQty == 0 ? null : new DoubleCollection(new double[] { 1, 4 });
                rodColumn.AttachmentElement.Fill = skipRodQty == 0 ? Brushes.LightYellow : Brushes.Transparent;
            }

            if (realRodQty >= 0)
            {
                rodColumn.RealRod_Row.Height = new GridLength(realRodQty, GridUnitType.Star);
                // A zero rod part also collapses the rod element.
                rodColumn.RodPartElement.Visibility = realRodQty == 0 ? Visibility.Collapsed : Visibility.Visible;
            }

            if (ghostRodQty >= 0)
            {
                rodColumn.GhostRod_Row.Height = new GridLength(ghostRodQty, GridUnitType.Star);
            }
        }
    }
}
