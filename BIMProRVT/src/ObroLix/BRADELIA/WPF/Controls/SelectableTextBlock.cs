/*
 * A button that looks and acts like a selectable piece of text. On initialization it drops its
 * background and border and installs a code-built style whose template is a single centred
 * TextBlock showing the button's Content over its Background, and each click flips IsSelected.
 * Because the style is assigned in OnInitialized, after markup properties have been applied, any
 * Style given in markup is replaced.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ObroLix.BRADELIA.WPF.Controls
{
    class SelectableTextBlock : Button
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);

            Style = buildSelectableTextBlockStyle();
        }

        protected override void OnClick()
        {
            base.OnClick();
            // Toggled after base.OnClick, so Click handlers still see the previous value.
            IsSelected = !IsSelected;
        }

        public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.Register("IsSelected", typeof(bool), typeof(SelectableTextBlock), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return ((bool)GetValue(IsSelectedProperty)); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private Style buildSelectableTextBlockStyle()
        {
            // With only a TextBlock in the template, the usual button chrome and focus visuals are
            // not drawn; Background and Content reach it through TemplatedParent bindings.
            FrameworkElementFactory tbkfactory = new FrameworkElementFactory(typeof(TextBlock));
            tbkfactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            tbkfactory.SetBinding(TextBlock.BackgroundProperty, new System.Windows.Data.Binding("Background") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
            tbkfactory.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Content") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });

            ControlTemplate control = new ControlTemplate(typeof(Button))
            {
                VisualTree = tbkfactory,
            };

            return new Style(typeof(Button))
            {
                Setters = {
                    new Setter
                    {
                        // Stops the theme's default button style from being applied underneath
                        // this one.
                        Property = Button.OverridesDefaultStyleProperty,
                        Value = true
                    },
                    new Setter
                    {
                        Property = Button.TemplateProperty,
                        Value = control
                    },
                },
                Triggers = {
                    new Trigger
                    {
                        // Shows a hand cursor while the pointer is over the control.
                        Property = Button.IsMouseOverProperty,
                        Value = true,
                        Setters = {
                            new Setter {
                            Property = Button.CursorProperty,
                            Value = Cursors.Hand} }
                    }
                }
            };
        }

    }
}
