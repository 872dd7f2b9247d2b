using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Custom ScrollViewer that enables left-click drag panning for horizontal scrolling.
    /// </summary>
    public class DraggableScrollViewer : ScrollViewer
    {
        private bool _isDragging;
        private bool _isDraggingThumb;
        private bool _hasDragged;
        private Point _startPoint;
        private double _startOffset;

        public DraggableScrollViewer()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled; // Only horizontal scrolling
            PanningMode = PanningMode.HorizontalOnly;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Check if clicking on the scrollbar thumb - allow normal scrollbar dragging
            if (e.OriginalSource is Border borderElement && borderElement.TemplatedParent is System.Windows.Controls.Primitives.Thumb)
            {
                _isDraggingThumb = true;
                base.OnPreviewMouseLeftButtonDown(e);
                return;
            }

            // Check if clicking on a Button's TextBlock (for symbol buttons)
            if (e.OriginalSource is TextBlock textBlock)
            {
                // Clicks landing on a button's text skip panning and capture entirely so the
                // button clicks as usual.
                var parentButton = textBlock.FindParent<Button>();
                if (parentButton != null)
                {
                    // Allow button to receive click event - reset flags and pass through
                    _hasDragged = false;
                    base.OnPreviewMouseLeftButtonDown(e);
                    return;
                }
            }

            // Start custom drag
            _isDragging = true;
            _hasDragged = false;
            _startPoint = e.GetPosition(this);
            _startOffset = HorizontalOffset;
            // Capture keeps move and up events coming here even when the pointer leaves the area
            // mid-drag.
            this.CaptureMouse();
            e.Handled = false; // Allow Button's commands to also execute

            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_isDraggingThumb)
                {
                    // Let the scrollbar thumb handle its own dragging
                    base.OnPreviewMouseMove(e);
                    return;
                }

                if (_isDragging)
                {
                    var currentPoint = e.GetPosition(this);
                    var delta = currentPoint.X - _startPoint.X;

                    // Only start dragging if mouse moved more than a few pixels
                    if (Math.Abs(delta) > 3)
                    {
                        _hasDragged = true; // Mark that actual dragging occurred
                        this.Cursor = Cursors.Hand;

                        // Scroll horizontally
                        ScrollToHorizontalOffset(_startOffset - delta);
                    }
                }
            }

            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // If we had actual dragging, mark the event as handled to prevent Button from clicking
            if (_isDragging && _hasDragged)
            {
                // Suppresses the button click only after a real pan; a plain click still reaches
                // the button.
                e.Handled = true;
            }

            _isDragging = false;
            _isDraggingThumb = false;
            _hasDragged = false; // Reset for next interaction
            this.ReleaseMouseCapture();
            this.Cursor = Cursors.Arrow;

            base.OnPreviewMouseLeftButtonUp(e);
        }

        // Override mouse wheel to scroll horizontally instead of vertically
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Scroll horizontally instead of vertically
            var scrollAmount = e.Delta * 0.5; // Adjust scroll speed
            ScrollToHorizontalOffset(HorizontalOffset - scrollAmount);
            // Handled so the vertical scroll, which is disabled here, never gets the wheel.
            e.Handled = true;

            base.OnPreviewMouseWheel(e);
        }

    }
}
