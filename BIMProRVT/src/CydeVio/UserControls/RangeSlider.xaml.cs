/*
 * Draws a two-thumb slider on a Canvas and keeps Start and End between Minimum and Maximum. Value
 * changes go through OnValueChanged into UpdateVisuals, which coerces the values and turns them
 * into pixel offsets for the thumbs and the active track; resizes and orientation changes take the
 * same route. Dragging runs the reverse mapping in ProcessDrag, which snaps the pointer position
 * to Step and clamps it before assigning Start or End. The shared isDragging flag holds back
 * RangeChanged while a thumb moves, so listeners get one event when the drag ends and not one per
 * step.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BradeLia.UI.Extensions;

namespace CydeVio.UserControls
{
    public partial class RangeSlider : UserControl, INotifyPropertyChanged
    {
        // 1. DEPENDENCY PROPERTIES

        public static readonly DependencyProperty ThumbColorProperty =
            DependencyProperty.Register(nameof(ThumbColor), typeof(Brush), typeof(RangeSlider),
                new PropertyMetadata(new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1677FF"))));

        public static readonly DependencyProperty TrackActiveColorProperty =
            DependencyProperty.Register(nameof(TrackActiveColor), typeof(Brush), typeof(RangeSlider),
                new PropertyMetadata(new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1677FF"))));

        public static readonly DependencyProperty TrackBackgroundColorProperty =
            DependencyProperty.Register(nameof(TrackBackgroundColor), typeof(Brush), typeof(RangeSlider),
                new PropertyMetadata(new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#BFBFBF"))));

        /// <summary>
        /// The layout-only properties share OnValueChanged with the range values, so outside a
        /// drag, changing TrackThickness or ThumbSize also raises RangeChanged with Start and End
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty TrackThicknessProperty =
            DependencyProperty.Register(nameof(TrackThickness), typeof(double), typeof(RangeSlider),
                new PropertyMetadata(4.0, OnValueChanged));

        public static readonly DependencyProperty ThumbSizeProperty =
            DependencyProperty.Register(nameof(ThumbSize), typeof(double), typeof(RangeSlider),
                new PropertyMetadata(16.0, OnValueChanged));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(RangeSlider),
                new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(RangeSlider),
                new PropertyMetadata(0.0, OnValueChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(RangeSlider),
                new PropertyMetadata(100.0, OnValueChanged));

        public static readonly DependencyProperty StartProperty =
            DependencyProperty.Register(nameof(Start), typeof(double), typeof(RangeSlider),
                new PropertyMetadata(0.0, OnValueChanged));

        public static readonly DependencyProperty EndProperty =
            DependencyProperty.Register(nameof(End), typeof(double), typeof(RangeSlider),
                new PropertyMetadata(100.0, OnValueChanged));

        /// <summary>
        /// Has no change callback; it affects only later drags and the crossed-values correction in
        /// UpdateVisuals.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register(nameof(Step), typeof(double), typeof(RangeSlider),
                new PropertyMetadata(1.0));

        public static readonly RoutedEvent RangeChangedEvent = EventManager.RegisterRoutedEvent(
            name: nameof(RangeChanged),
            routingStrategy: RoutingStrategy.Bubble,
            handlerType: typeof(EventHandler<SliderRangeEventArgs>),
            ownerType: typeof(RangeSlider));

        /// <summary>
        /// True from a thumb's DragStarted to its DragCompleted. While it is set, OnValueChanged
        /// still redraws but doesn't raise RangeChanged. One flag covers both thumbs.
        /// </summary>
        private bool isDragging;

        public event PropertyChangedEventHandler PropertyChanged;

        // 2. CLR PROPERTY WRAPPERS

        public Brush ThumbColor
        {
            get => (Brush)GetValue(ThumbColorProperty);
            set => SetValue(ThumbColorProperty, value);
        }

        public Brush TrackActiveColor
        {
            get => (Brush)GetValue(TrackActiveColorProperty);
            set => SetValue(TrackActiveColorProperty, value);
        }

        public Brush TrackBackgroundColor
        {
            get => (Brush)GetValue(TrackBackgroundColorProperty);
            set => SetValue(TrackBackgroundColorProperty, value);
        }

        public double TrackThickness
        {
            get => (double)GetValue(TrackThicknessProperty);
            set => SetValue(TrackThicknessProperty, value);
        }

        public double ThumbSize
        {
            get => (double)GetValue(ThumbSizeProperty);
            set => SetValue(ThumbSizeProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Start
        {
            get => (double)GetValue(StartProperty);
            set => SetValue(StartProperty, value);
        }

        public double End
        {
            get => (double)GetValue(EndProperty);
            set => SetValue(EndProperty, value);
        }

        public double Step
        {
            get => (double)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        /// <summary>
        /// Custom routed event for the parent page's / control's event handler
        /// </summary>
        public event EventHandler<SliderRangeEventArgs> RangeChanged
        {
            add => AddHandler(RangeChangedEvent, value);
            remove => RemoveHandler(RangeChangedEvent, value);
        }

        // 3. CONSTRUCTOR & EVENT HANDLERS

        public RangeSlider()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();

            // If the canvas still has no size at Loaded, UpdateVisuals returns early and the first
            // SizeChanged does the layout.
            this.Loaded += RangeSlider_Loaded;
        }

        private void RangeSlider_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigureOrientation();
            UpdateVisuals();
        }

        private void SliderCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Positions are absolute pixel offsets, so every resize must recompute them.
            UpdateVisuals();
        }

        private static void OnValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Fires synchronously on each change, including the assignments that UpdateVisuals and
            // ProcessDrag make themselves. RangeChanged is raised even when UpdateVisuals returned
            // early, such as for values set before the canvas has a size.
            if (dependencyObject is RangeSlider slider)
            {
                slider.UpdateVisuals();
                if (!slider.isDragging)
                    slider.RaiseRangeResults();
            }
        }

        private static void OnOrientationChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is RangeSlider slider)
            {
                slider.ConfigureOrientation();
                slider.UpdateVisuals();
            }
        }

        // 4. CORE LOGIC

        private void ConfigureOrientation()
        {
            // Reads ThumbSize when called, and is called only from Loaded and
            // OnOrientationChanged. The canvas's cross dimension is fixed to one thumb, and the
            // control is kept at least two thumbs long, which is the space the layout methods
            // reserve for the thumbs.
            if (Orientation == Orientation.Horizontal)
            {
                SliderCanvas.HorizontalAlignment = HorizontalAlignment.Stretch;
                SliderCanvas.VerticalAlignment = VerticalAlignment.Center;

                // Let the canvas fill the available width, but lock the height to the thumb size
                SliderCanvas.Height = ThumbSize;
                SliderCanvas.Width = double.NaN;

                // Prevent the RangeSlider control from collapsing below the track/thumb size
                this.MinHeight = ThumbSize;
                this.MinWidth = ThumbSize * 2;
            }
            else
            {
                SliderCanvas.HorizontalAlignment = HorizontalAlignment.Center;
                SliderCanvas.VerticalAlignment = VerticalAlignment.Stretch;

                // Let the canvas fill the available height, but lock the width to the thumb size
                SliderCanvas.Width = ThumbSize;
                SliderCanvas.Height = double.NaN;

                // Prevent the RangeSlider control from collapsing below the track/thumb size
                this.MinWidth = ThumbSize;
                this.MinHeight = ThumbSize * 2;
            }
        }

        private void UpdateVisuals()
        {
            // Actual sizes are zero before the first layout; returning here also skips the
            // coercion below, so out-of-range values stay until the canvas has a size.
            if (SliderCanvas.ActualWidth == 0 || SliderCanvas.ActualHeight == 0) return;

            // Each assignment below re-enters OnValueChanged. That runs UpdateVisuals again and,
            // outside a drag, raises RangeChanged, so one correction can produce nested layouts
            // and several events.
            if (double.IsNaN(Start))
            {
                Start = Minimum;
            }

            if (double.IsNaN(End))
            {
                End = Maximum;
            }

            if (Start < Minimum)
            {
                Start = Minimum;
            }

            if (End > Maximum)
            {
                End = Maximum;
            }


            // Minimum 0, Step 5, Start 80 and End 60 give Start 55. Start never goes below
            // Minimum, so if End sits at or below Minimum, Start stays at Minimum.
            if (Start > End)
            {
                Start = Math.Max(Minimum, End - Step);
            }

            // Reached, for example, when End lies below Minimum and the step above held Start at
            // Minimum: with Minimum 0, Step 5 and End -3, Start stays 0 and End becomes 5.
            if (End < Start)
            {
                End = Start + Step;
            }

            double range = Maximum - Minimum;
            // Equal or inverted bounds would give a zero or negative scale, so layout is skipped;
            // the coercion above has still run.
            if (range <= 0) return;

            if (Orientation == Orientation.Horizontal)
            {
                UpdateHorizontal(range);
            }
            else
            {
                UpdateVertical(range);
            }
        }

        private void UpdateHorizontal(double range)
        {
            // The start thumb's left edge runs from 0 to trackWidth, and the end thumb's runs from
            // ThumbSize to trackWidth plus ThumbSize. So the end thumb reaches the canvas edge,
            // and the thumbs never overlap while Start is at most End. A canvas no wider than two
            // thumbs leaves no track, so nothing moves.
            double trackWidth = SliderCanvas.ActualWidth - (ThumbSize * 2);
            if (trackWidth <= 0) return;

            double trackY = SliderCanvas.ActualHeight / 2;
            double scale = trackWidth / range;

            // Example: a canvas width of 216, ThumbSize 16 and a range of 0 to 100 give trackWidth
            // 184 and scale 1.84. Start 25 puts the start thumb at 46, and End 75 puts the end
            // thumb at 154, so the active track begins at 46 with width 108.
            double startX = (Start - Minimum) * scale;
            double endX = (End - Minimum) * scale + ThumbSize; // Offset by thumb size to keep within bounds visually

            // Position Thumbs
            Canvas.SetLeft(ThumbStart, startX);
            Canvas.SetTop(ThumbStart, trackY - (ThumbSize / 2));

            Canvas.SetLeft(ThumbEnd, endX);
            Canvas.SetTop(ThumbEnd, trackY - (ThumbSize / 2));

            // Position & Size Tracks
            TrackBackground.Width = SliderCanvas.ActualWidth;
            TrackBackground.Height = TrackThickness;
            Canvas.SetLeft(TrackBackground, 0);
            Canvas.SetTop(TrackBackground, trackY - (TrackThickness / 2));

            // Spans from the start thumb's left edge to the end thumb's left edge, never negative.
            TrackActive.Width = Math.Max(0, endX - startX);
            TrackActive.Height = TrackThickness;
            Canvas.SetLeft(TrackActive, startX);
            Canvas.SetTop(TrackActive, trackY - (TrackThickness / 2));
        }

        private void UpdateVertical(double range)
        {
            double trackHeight = SliderCanvas.ActualHeight - (ThumbSize * 2);
            if (trackHeight <= 0) return;

            double trackX = SliderCanvas.ActualWidth / 2;
            // The ThumbSize offset goes on the lower, start thumb, so the end thumb's top can
            // reach 0 and the start thumb's bottom can reach the canvas bottom. With height 216,
            // ThumbSize 16 and range 100, End 75 gives endY 46, Start 25 gives startY 154, and the
            // active track is 108 tall.
            double scale = trackHeight / range;

            // For vertical sliders, Max is usually at the top (lower Y), Min at the bottom
            double startY = (Maximum - Start) * scale + ThumbSize;
            double endY = (Maximum - End) * scale;

            // Position Thumbs
            Canvas.SetLeft(ThumbStart, trackX - (ThumbSize / 2));
            Canvas.SetTop(ThumbStart, startY);


            Canvas.SetLeft(ThumbEnd, trackX - (ThumbSize / 2));
            Canvas.SetTop(ThumbEnd, endY);

            // Position & Size Tracks
            TrackBackground.Width = TrackThickness;
            TrackBackground.Height = SliderCanvas.ActualHeight;
            Canvas.SetLeft(TrackBackground, trackX - (TrackThickness / 2));
            Canvas.SetTop(TrackBackground, 0);

            TrackActive.Width = TrackThickness;
            // Runs from the end thumb's top edge down to the start thumb's top edge.
            TrackActive.Height = Math.Max(0, startY - endY);
            Canvas.SetLeft(TrackActive, trackX - (TrackThickness / 2));
            Canvas.SetTop(TrackActive, endY);
        }

        // 5. DRAGGING LOGIC

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            isDragging = true;
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            isDragging = false;
            // Sends the final range once, since OnValueChanged held the event back during the
            // drag.
            RaiseRangeResults();
        }

        private void ThumbStart_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ProcessDrag(isStartThumb: true, e);
        }

        private void ThumbEnd_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ProcessDrag(isStartThumb: false, e);
        }

        private void ProcessDrag(bool isStartThumb, DragDeltaEventArgs e)
        {
            // Inverts the placement math: the thumb's current offset plus the drag change is
            // turned back into a value, using the same ThumbSize offsets the layout methods add.
            double range = Maximum - Minimum;
            if (range <= 0) return;

            double rawProposedValue;
            double delta;
            double currentPos;
            double scale;
            var thumb = isStartThumb ? ThumbStart : ThumbEnd;

            // Calculate the proposed new value based on orientation
            if (Orientation == Orientation.Horizontal)
            {
                double trackWidth = SliderCanvas.ActualWidth - (ThumbSize * 2);
                if (trackWidth <= 0) return;

                delta = e.HorizontalChange;
                // GetLeft returns what UpdateHorizontal last set, which already reflects the
                // previous snapped value.
                currentPos = Canvas.GetLeft(thumb) + delta;
                // For example, with scale 1.84 and ThumbSize 16, an end thumb at left 154 gives
                // (154 - 16) / 1.84 = 75, the inverse of its placement.
                scale = trackWidth / range;

                // Calculate rough value
                if (isStartThumb)
                    rawProposedValue = (currentPos / scale) + Minimum;
                else
                    // Subtract thumb size to align with the actual center of the thumb
                    rawProposedValue = ((currentPos - ThumbSize) / scale) + Minimum;
            }
            else
            {
                double trackHeight = SliderCanvas.ActualHeight - (ThumbSize * 2);
                if (trackHeight <= 0) return;

                delta = e.VerticalChange;
                currentPos = Canvas.GetTop(thumb) + delta;
                // The start thumb removes the ThumbSize offset its placement added; the end thumb
                // has none.
                scale = trackHeight / range;

                // Calculate rough value
                if (isStartThumb)
                    rawProposedValue = Maximum - ((currentPos - ThumbSize) / scale);
                else
                    rawProposedValue = Maximum - (currentPos / scale);
            }

            // Snap to exact Step value
            double snappedValue = Math.Round(rawProposedValue / Step) * Step;

            // Apply strict bounds checking and assignment
            if (isStartThumb)
            {
                // Snapping rounds to multiples of Step counted from zero, not from Minimum, and
                // Math.Round sends halfway values to even, so Step 5 turns 7.4 into 5 and 12.5
                // into 10. The start value is then held between Minimum and the current End, so
                // the thumbs can meet but not cross.
                if (snappedValue < Minimum) snappedValue = Minimum;
                if (snappedValue > End) snappedValue = End;
                // Runs OnValueChanged, which redraws at once and raises no event while isDragging
                // is set.
                Start = snappedValue;
            }
            else
            {
                // Held between the current Start and Maximum.
                if (snappedValue > Maximum) snappedValue = Maximum;
                if (snappedValue < Start) snappedValue = Start;
                End = snappedValue;
            }
        }

        private void RaiseRangeResults()
        {
            // Carries the current Start and End as plain doubles.
            var args = new SliderRangeEventArgs(Start, End);
            args.RoutedEvent = RangeChangedEvent;
            RaiseEvent(args);
        }
    }
}
