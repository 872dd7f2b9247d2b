/*
 * Draws a trapeze card that places a tier across a grid, with widths set by two fractions.
 * SkipTierPart gives the offset and TierPart gives the length of the tier. Whenever either
 * fraction changes, one callback resizes every related column. The shared BradeLia resource
 * dictionary is merged into the card's resources when the watched window content changes.
 */
using System.Windows.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Interaction logic for TrapezeCard.xaml
    /// </summary>
    public partial class TrapezeCard : UserControl
    {
        public TrapezeCard()
        {
            // Watches the Content property as declared on Window, so the card reacts when window
            // content is replaced.
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(Window));
            this.AddValueChangedWhileLoaded(descriptor, OnWindowContentChanged);
            InitializeComponent();
        }
        
        void OnWindowContentChanged(object sender, EventArgs e)
        {
            AddBradeliaResourceDictionary();
        }
        /// <summary>
        /// Static, so the dictionary is fetched once and the same instance is merged into every
        /// card.
        /// </summary>
        public static ResourceDictionary BimProResources { get; private set; }

        void AddBradeliaResourceDictionary()
        {
            
            if (BimProResources == null)
            {
                BimProResources = BradeLia.UI.Extensions.WPFExtensions.GetBradeLiaResourceDictionary();
            }
            
             // Merging is skipped when the card has no resource collection to add to.
             if(Resources?.MergedDictionaries != null)
             {
              Resources.MergedDictionaries.Add(BimProResources);
             }
        }
        /// <summary>
        /// Defaults of 0 skip and 1 tier draw a tier spanning the full width.
        /// </summary>
        public static readonly DependencyProperty SkipTierPartProperty = DependencyProperty.Register(
            "SkipTierPart", typeof(double), typeof(TrapezeCard),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                tierPartChangedCallback));

        public static readonly DependencyProperty TierPartProperty = DependencyProperty.Register(
            "TierPart", typeof(double), typeof(TrapezeCard),
            new FrameworkPropertyMetadata((double)1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                tierPartChangedCallback));

        public double SkipTierPart
        {
            get => (double)GetValue(SkipTierPartProperty);
            set => SetValue(SkipTierPartProperty, value);
        }

        public double TierPart
        {
            get => (double)GetValue(TierPartProperty);
            set => SetValue(TierPartProperty, value);
        }

        /// <summary>
        /// Converts both fractions to star widths, with each negative value clamped to 0. For
        /// example, SkipTierPart 0.25 and TierPart 0.5 give 25* before, 50* content and 25* after.
        /// Fractions summing past 1 make the after column 0.
        /// </summary>
        private static void tierPartChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (!(dependencyObject is TrapezeCard c)) return;
            var skipPercent = c.SkipTierPart * 100;
            skipPercent = skipPercent >= 0 ? skipPercent : 0;
            var tierPercent = c.TierPart * 100;
            tierPercent = tierPercent >= 0 ? tierPercent : 0;
            var shiftPercent = 100 - (skipPercent + tierPercent);

            c.DashedTrapeze_Col_Before.Width = new GridLength(skipPercent, GridUnitType.Star);
            // With no tier, the type and strut rows drop their leading space while the dashed row
            // keeps it.
            c.Trapeze_TypeBlock_Before.Width = c.Trapeze_StrutBlock_Before.Width = tierPercent > 0
                ? c.DashedTrapeze_Col_Before.Width
                : new GridLength(0, GridUnitType.Star);
            c.Trapeze_Col.Width = c.Trapeze_StrutBlock_Content.Width = c.Trapeze_TypeBlock_Content.Width =
                new GridLength(tierPercent, GridUnitType.Star);
            c.DashedTrapeze_Col_After.Width = c.Trapeze_StrutBlock_After.Width = c.Trapeze_TypeBlock_After.Width =
                new GridLength(shiftPercent >= 0 ? shiftPercent : 0, GridUnitType.Star);
            // A margin of −10 lets the rectangle overhang its column by 10 on each side, but only
            // when a tier is shown.
            c.Trapeze_Rect.Margin = tierPercent == 0
                ? new Thickness(0,0 ,0,0)
                : new Thickness(-10, 0, -10, 0);
        }
    }
}
