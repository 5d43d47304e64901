/*
 * Gives a StackPanel its own scrolling so that a surrounding ScrollViewer moves the content with a
 * half-second slide instead of a jump. Measuring records the viewport and the full content size.
 * Every IScrollInfo line, page and set call goes through appendOffset, which clamps the new offset
 * to the content and then requests a new arrange. ArrangeOverride then animates the panel's
 * TranslateTransform to the negative of the offsets and tells the ScrollViewer to read the offsets
 * and sizes again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SelvaVia
{
    public class AnimateScrollVier : StackPanel, IScrollInfo
    {
        #region IScrollInfo不可不看

        /// <summary>
        /// Shared by the constructor and ArrangeOverride; the slide is played on this transform and
        /// does not change where the children are arranged.
        /// </summary>
        private TranslateTransform _transForm;
        public AnimateScrollVier()
        {
            _transForm = new TranslateTransform();
            this.RenderTransform = _transForm;
        }

        Size _screenSize;
        Size _totalSize;
        const double _lineOffset = 200;
        const double _wheelOffset = 90;

        /// <summary>
        /// Keeps the given size as the viewport and measures the children with one axis unbounded,
        /// so the returned size is the whole content and becomes the extent.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _screenSize = availableSize;
            // Horizontal orientation leaves the height unbounded and vertical leaves the width
            // unbounded.
            if (Orientation == System.Windows.Controls.Orientation.Horizontal)
                availableSize = new Size(availableSize.Width, Double.PositiveInfinity);
            else
                availableSize = new Size(Double.PositiveInfinity, availableSize.Height);
            _totalSize = base.MeasureOverride(availableSize);
            return _totalSize;
        }

        #region Unused IScrollIngo

        public System.Windows.Controls.ScrollViewer ScrollOwner { get; set; }
        public bool CanHorizontallyScroll { get; set; }
        public bool CanVerticallyScroll { get; set; }

        public double ExtentHeight
        {
            get { return _totalSize.Height; }
        }

        public double ExtentWidth
        {
            get { return _totalSize.Width; }
        }

        public double HorizontalOffset
        {
            get; private set;
        }

        public double VerticalOffset
        {
            get; private set;
        }

        public double ViewportHeight
        {
            get { return _screenSize.Height; }
        }

        public double ViewportWidth
        {
            get { return _screenSize.Width; }
        }
        #endregion

        #region IScrollIngo New Offset

        /// <summary>
        /// Adds a delta to both offsets and clamps each one to between 0 and content minus
        /// viewport. For example, with content height 1000, viewport 400 and offset 500, LineDown
        /// asks for 700 and gets 600. When the content is smaller than the viewport, the upper
        /// bound is 0.
        /// </summary>
        private void appendOffset(double x, double y)
        {
            Vector newOffset = new Vector(HorizontalOffset + x, VerticalOffset + y);

            // height
            newOffset.Y = range(newOffset.Y, 0, Math.Max(0, _totalSize.Height - _screenSize.Height));
            // width
            newOffset.X = range(newOffset.X, 0, Math.Max(0, _totalSize.Width - _screenSize.Width));
            HorizontalOffset = newOffset.X;
            VerticalOffset = newOffset.Y;
            this.InvalidateArrange();
        }

        /// <summary>
        /// Resets both offsets to 0 without going through the clamp; zero is always inside the
        /// allowed range.
        /// </summary>
        public  void toStart()
        {
            Vector newOffset = new Vector(0, 0);
            HorizontalOffset = newOffset.X;
            VerticalOffset = newOffset.Y;
            this.InvalidateArrange();
        }

        /// <summary>
        /// Works whichever order the two bounds come in, because it takes their min and max first.
        /// </summary>
        private double range(double value, double value1, double value2)
        {
            double min = Math.Min(value1, value2);
            double max = Math.Max(value1, value2);
            value = Math.Max(value, min);
            value = Math.Min(value, max);
            return value;
        }

        public void LineDown()
        {
            appendOffset(0, _lineOffset);
        }

        public void LineUp()
        {
            appendOffset(0, -_lineOffset);
        }

        public void LineLeft()
        {
            appendOffset(-_lineOffset, 0);
        }

        public void LineLeft(double n)
        {
            appendOffset(-n, 0);
        }

        public void LineRight(double n)
        {
            appendOffset(n, 0);
        }

        public void LineRight()
        {
            appendOffset(_lineOffset, 0);
        }

        public void PageDown()
        {
            appendOffset(0, _screenSize.Height);
        }

        public void PageUp()
        {
            appendOffset(0, -_screenSize.Height);
        }

        public void PageLeft()
        {
            appendOffset(-_screenSize.Width, 0);
        }

        public void PageRight()
        {
            appendOffset(_screenSize.Width, 0);
        }

        /// <summary>
        /// Passes the difference to appendOffset so that the same clamp applies. For example, going
        /// from 100 to 350 passes 250, and anything past the end is cut back.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            appendOffset(0, offset - VerticalOffset);
            // InvalidateArrange() is called in the append method
        }

        public void SetHorizontalOffset(double offset)
        {
            appendOffset(offset - HorizontalOffset, 0);
            // InvalidateArrange() is called in the append method
        }

        #endregion

        #region  计算Y偏移量 并源码分析
        /// <summary>
        /// 虽然在这个方法中做了动画效果，但是源代码中的也要留着 因为最终定位整个对象的
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The base arrange places the children; the translation is then laid on top of them.
            base.ArrangeOverride(finalSize);

            // With no ScrollOwner no animation runs, so the offsets can change without anything
            // moving.
            if (ScrollOwner != null)
            {

                // 在方法里把平移变换做了动画。你也可以把它单独提出来   整列表向上偏移
                var yanim = new DoubleAnimation
                {
                    To = -VerticalOffset,
                    Duration = TimeSpan.FromSeconds(.5)
                };
                // BeginAnimation replaces any slide still running and starts from the current
                // animated value, so fast repeated scrolls chain smoothly.
                _transForm.BeginAnimation(TranslateTransform.YProperty, yanim);
                var xanim = new DoubleAnimation
                {
                    To = -HorizontalOffset,
                    Duration = TimeSpan.FromSeconds(.5)
                };
                _transForm.BeginAnimation(TranslateTransform.XProperty, xanim);
                // Makes the ScrollViewer read the offsets and extents again so its scrollbars
                // match.
                ScrollOwner.InvalidateScrollInfo();
            }
            // Returns the viewport size and not finalSize, so the panel takes up the visible area
            // while the content extends beyond it.
            return _screenSize;
        }

        #endregion
        #endregion

    }
}
