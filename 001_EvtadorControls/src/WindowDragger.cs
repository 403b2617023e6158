/*
 * Specializes the dragger so an element moves only while the pointer stays inside a container
 * panel found above the canvas; each axis is updated on its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evtador.Controls
{
    public class WindowDragger : Dragger
    {
        public WindowDragger() { }

        public WindowDragger(UIElement triggerPart, UIElement movePart)
            : base(triggerPart, movePart)
        { }

        private Size AvailableSize
        {
            get
            {
                var result = new Size(0, 0);
                var h = this.container.ActualHeight;
                // A container that has not been laid out yet reports zero, so the screen work area
                // stands in for its size.
                if (h == double.NaN || h == 0.00)
                {
                    result.Height = SystemParameters.WorkArea.Height;
                }
                else
                {
                    result.Height = h;
                }

                var w = this.container.ActualWidth;
                if (w == double.NaN || w == 0.00)
                {
                    result.Width = SystemParameters.WorkArea.Width;
                }
                else
                {
                    result.Width = w;
                }
                return result;
            }
        }

        protected override void Moving(System.Windows.Vector dif)
        {
            Point current = Mouse.GetPosition(this.container);
            // Each axis follows the pointer only while the pointer is strictly inside the
            // container on that axis, so dragging past the right edge freezes Left but still
            // updates Top.
            if (current.X > 0 && current.X < this.AvailableSize.Width)
            {
                this.MovePart.SetValue(Canvas.LeftProperty, dif.X);
            }
            if (current.Y > 0 && current.Y < this.AvailableSize.Height)
            {
                this.MovePart.SetValue(Canvas.TopProperty, dif.Y);
            }
        }

        protected override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }
            if (this.container == null)
            {
                // The search starts at the canvas's parent and tries at most three levels, so a
                // container further up makes Init fail and the drag never starts.
                this.container = GetParentFor<Panel>(this.Canvas, 3);
                if (this.container == null)
                {
                    return false;
                }
            }
            return true;
        }


        #region variables

        private FrameworkElement container;

        #endregion
    }
}
