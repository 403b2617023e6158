/*
 * Moves one element across its parent canvas while the user drags another element with the left
 * mouse button. BindMove attaches press, move and release handlers to the trigger element. A press
 * resolves the canvas, records where inside the moving element the pointer landed and captures the
 * mouse; each move sets Canvas.Left and Canvas.Top so that point stays under the pointer, and
 * release ends capture. Moving and Init are virtual so subclasses can constrain movement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Evtador.Controls 
{
    public class Dragger : IDragger
    {

        public Dragger()
        { }

        public Dragger(UIElement triggerPart, UIElement movePart)
        {
            this.triggerPart = triggerPart;
            this.movePart = movePart;
        }

        public void BindMove()
        {
            // With no trigger element nothing is attached and the dragger stays inert.
            if (this.triggerPart != null)
            {
                this.triggerPart.MouseLeftButtonDown += new MouseButtonEventHandler(this.triggerPart_MouseLeftButtonDown);
                this.triggerPart.MouseLeftButtonUp += new MouseButtonEventHandler(this.triggerPart_MouseLeftButtonUp);
                this.triggerPart.MouseMove += new MouseEventHandler(this.triggerPart_MouseMove);
            }
        }

        public void BindMove(object triggerPart, object movePart)
        {
            this.BindMove(triggerPart as UIElement, movePart as UIElement);
        }

        public void BindMove(UIElement triggerPart, UIElement movePart)
        {
            this.triggerPart = triggerPart;
            this.movePart = movePart;
            this.BindMove();
        }

        private void triggerPart_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.startMoving)
            {
                Point position = e.GetPosition(this.canvas);
                // Example: pressed at 30,10 inside the moving element, pointer now at 200,150 on
                // the canvas, so the element's left and top become 170,140.
                Vector dif = position - this.mouseOffsetForMovePart;
                Moving(dif);
            }
            e.Handled = true;
        }

        private void triggerPart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.startMoving)
            {
                this.triggerPart.ReleaseMouseCapture();
                this.startMoving = false;
            }
            e.Handled = true;
        }

        private void triggerPart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A second press during a drag is ignored so the recorded offset is not overwritten.
            if (this.startMoving)
                return;

            if (!this.Init())
            {
                // If the moving element's direct visual parent is not a Canvas, the press is left
                // unhandled and no drag starts.
                return;
            }
            this.startMoving = true;
            this.mouseOffsetForMovePart = e.GetPosition(this.movePart);
            // Capturing the trigger keeps move and release events coming even after the pointer
            // leaves it, which a fast drag would otherwise lose.
            this.triggerPart.CaptureMouse();
            e.Handled = true;
        }

        protected virtual void Moving(Vector dif)
        {
            this.movePart.SetValue(Canvas.LeftProperty, dif.X);
            this.movePart.SetValue(Canvas.TopProperty, dif.Y);
        }

        protected virtual bool Init()
        {
            if (this.canvas == null)
            {
                // The canvas is looked up once on the first press and reused; only the immediate
                // parent is checked.
                this.canvas = VisualTreeHelper.GetParent(movePart) as Canvas;
                if (this.canvas == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取父节点
        /// </summary>
        /// <param name="dep"></param>
        /// <param name="maxLoop"></param>
        /// <returns></returns>
        public static T GetParentFor<T>(DependencyObject dep, int? maxLoop)
           where T : UIElement
        {
            int max = maxLoop.HasValue ? maxLoop.Value : 10;
            int currentLoop = 0;
            T result = null;
            var node = dep;
            // The walk starts from the parent, not from dep itself, and stops at the first
            // ancestor of type T. With no maxLoop, up to 10 levels are tried, and null comes back
            // if none matches or the root is reached.
            while (result == null && currentLoop < max)
            {
                node = VisualTreeHelper.GetParent(node);
                result = node as T;
                if (node == null)
                {
                    break;
                }
                currentLoop++;
            }
            return result;
        }

        /// <summary>
        /// 获取父节点
        /// </summary>
        /// <param name="dep"></param>
        /// <param name="loop"></param>
        /// <returns></returns>
        public static DependencyObject GetParentFor(DependencyObject dep, int loop)
        {
            int currentLoop = 0;
            var node = dep;
            // Returns the ancestor exactly loop levels up; loop 0 returns dep, and null comes back
            // when the tree is shorter.
            while (currentLoop < loop)
            {
                node = VisualTreeHelper.GetParent(node);
                if (node == null)
                {
                    break;
                }
                currentLoop++;
            }
            return node;
        }

        protected Canvas Canvas
        {
            get { return canvas; }
            set { canvas = value; }
        }

        protected UIElement MovePart
        {
            get { return movePart; }
            set { movePart = value; }
        }


        #region 变量

        private Canvas canvas;
        private UIElement triggerPart;
        private UIElement movePart;
        private bool startMoving;
        private Point mouseOffsetForMovePart;

        #endregion
    }
}
