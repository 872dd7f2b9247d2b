/*
 * Draws a trapeze preview whose grid column widths follow two fractions, SkipTierPart and
 * TierPart, both bound two-way by default. A change to either runs one static callback that turns
 * the fractions into percentages and resizes the before, content and after columns of the dashed
 * trapeze, strut and type rows together. A shared resource dictionary is merged into the card
 * whenever the window content property reports a change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BradeLia.Logging;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for TrapezeSettingsCard.xaml
    /// </summary>
    public partial class TrapezeSettingsCard : UserControl
    {
        /// <summary>
        /// Defaults to 0, so with TierPart at its default of 1 the whole width goes to the trapeze
        /// columns.
        /// </summary>
        public static readonly DependencyProperty SkipTierPartProperty = DependencyProperty
            .Register("SkipTierPart", typeof(double), typeof(TrapezeSettingsCard),
                new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    tierPartChangedCallback));

        public static readonly DependencyProperty TierPartProperty = DependencyProperty
            .Register("TierPart", typeof(double), typeof(TrapezeSettingsCard),
                new FrameworkPropertyMetadata((double)1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    tierPartChangedCallback));


        /// <summary>
        /// Static, so the dictionary is fetched once and then reused by every card instance.
        /// </summary>
        public static ResourceDictionary BimProResources { get; private set; }

        /// <summary>
        /// skip tier part for position height scaling
        /// </summary>
        public double SkipTierPart
        {
            get => (double)GetValue(SkipTierPartProperty);
            set => SetValue(SkipTierPartProperty, value);
        }

        /// <summary>
        /// tier part for position height scaling
        /// </summary>
        public double TierPart
        {
            get => (double)GetValue(TierPartProperty);
            set => SetValue(TierPartProperty, value);
        }

        public TrapezeSettingsCard()
        {
            // The descriptor is bound to Window.Content, yet it is attached to this card. It can
            // come back null, which the subscription helper skips.
            var dpd = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(Window));
            this.AddValueChangedWhileLoaded(dpd, OnWindowContentChanged);
            InitializeComponent();
        }

        void OnWindowContentChanged(object sender, EventArgs e)
        {
            AddBradeliaResourceDictionary();
        }

        private void AddBradeliaResourceDictionary()
        {
            if (BimProResources == null)
            {
                BimProResources = WPFExtensions.GetBradeLiaResourceDictionary();
            }
            // Runs on each content change and adds the cached dictionary to this card's own merged
            // dictionaries.
            Resources?.MergedDictionaries?.Add(BimProResources);
        }

        private static void tierPartChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (!(dependencyObject is TrapezeSettingsCard settingsCard))
            {
                return;
            }

            // setup preview with visual feedback

            var skipTierPart = settingsCard.SkipTierPart * 100;
            // Negative fractions are clamped to zero so no star width drops below zero.
            skipTierPart = skipTierPart >= 0 ? skipTierPart : 0;

            var tierPart = settingsCard.TierPart * 100;
            tierPart = tierPart >= 0 ? tierPart : 0;
            
            // Worked example: SkipTierPart 0.2 and TierPart 0.5 give 20, 50 and a rest of 30; if
            // the two sum past 1, such as 0.7 and 0.6, rest is -30 and is clamped to 0 further
            // down.
            var rest = 100 - (skipTierPart + tierPart);

            settingsCard.DashedTrapeze_Col_Before.Width = new GridLength(skipTierPart, GridUnitType.Star);

            // The strut and type before-blocks copy the dashed before-column width only while a
            // tier part exists; with TierPart 0 they collapse to zero.
            var width = tierPart > 0
                ? settingsCard.DashedTrapeze_Col_Before.Width
                : new GridLength(0, GridUnitType.Star);

            settingsCard.Trapeze_StrutBlock_Before.Width =
                settingsCard.Trapeze_TypeBlock_Before.Width = width;

            width = new GridLength(tierPart, GridUnitType.Star);

            settingsCard.Trapeze_Col.Width =
                settingsCard.Trapeze_StrutBlock_Content.Width =
                    settingsCard.Trapeze_TypeBlock_Content.Width = width;

            width = new GridLength(rest >= 0 ? rest : 0, GridUnitType.Star);

            settingsCard.DashedTrapeze_Col_After.Width =
                settingsCard.Trapeze_StrutBlock_After.Width =
                    settingsCard.Trapeze_TypeBlock_After.Width = width;

            // With a nonzero tier part the rectangle reaches 10 past its cell on each side; with
            // none it sits flush.
            settingsCard.Trapeze_Rect.Margin = tierPart == 0
                ? new Thickness(0, 0, 0, 0)
                : new Thickness(-10, 0, -10, 0);
        }
    }
}
