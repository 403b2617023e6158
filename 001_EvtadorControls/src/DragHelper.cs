/*
 * Extension methods that let a FrameworkElement be dragged with the left mouse button. Each Drag
 * variant keeps its pressed flag and last pointer position in locals captured by the handlers it
 * attaches, so every call sets up an independent set of handlers. A press records the pointer and
 * captures the mouse, each move applies the offset since the previous event, and release ends the
 * drag. DragByMatrix bakes offsets into a MatrixTransform, the parent-based Drag adds them to a
 * TranslateTransform obtained through ResolveTransform, and the dragObject variant moves a Popup
 * showing that object while the element itself stays put.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace Evtador.Controls
{
    public static class DragHelper
    {
        /// <summary>
        /// Positions are taken relative to the root element. Each move appends a translation by the
        /// pointer delta after the existing RenderTransform, so any earlier rotation or scale is
        /// kept and the shift happens in parent space. For example, a move from (100,50) to
        /// (104,47) appends a translation of (4,-3).
        /// </summary>
        public static void DragByMatrix(this FrameworkElement attachedElement)
        {
            var lastPosition = new Point(0, 0);
            var isDragging = false;

            attachedElement.MouseLeftButtonDown += (s, e) =>
            {
                isDragging = true;
                lastPosition = e.GetPosition(null);

                attachedElement.CaptureMouse();
            };

            attachedElement.MouseLeftButtonUp += (s, e) =>
            {
                isDragging = false;
                attachedElement.ReleaseMouseCapture();
            };

            attachedElement.MouseMove += (s, e) =>
            {
                if (!isDragging)
                    return;

                var position = e.GetPosition(null);
                var positionOffsetX = position.X - lastPosition.X;
                var positionOffsetY = position.Y - lastPosition.Y;

                lastPosition = position;

                var originalTransform = attachedElement.RenderTransform;
                var matrixTransform = new TransformGroup();
                var translateTransform = new TranslateTransform
                {
                    X = positionOffsetX,
                    Y = positionOffsetY
                };

                if (originalTransform != null)
                {
                    matrixTransform.Children.Add(originalTransform);
                }

                matrixTransform.Children.Add(translateTransform);

                // Flattening the group into one MatrixTransform keeps the transform from growing
                // by one child on every move.
                attachedElement.RenderTransform = new MatrixTransform
                {
                    Matrix = matrixTransform.Value
                };
            };
        }

        /// <summary>
        /// Positions are measured in parent coordinates.
        /// </summary>
        public static void Drag(this FrameworkElement attachedElement, FrameworkElement parent)
        {
            var lastPosition = new Point(0, 0);
            var isDragging = false;

            attachedElement.MouseLeftButtonDown += (s, e) =>
            {
                isDragging = true;
                lastPosition = e.GetPosition(parent);

                attachedElement.CaptureMouse();
            };

            attachedElement.MouseLeftButtonUp += (s, e) =>
            {
                isDragging = false;
                attachedElement.ReleaseMouseCapture();
            };

            attachedElement.MouseMove += (s, e) =>
            {
                if (!isDragging)
                    return;

                // Stops moving once the button is up, even if isDragging is still true because the
                // up event never reached this element.
                if (e.LeftButton == MouseButtonState.Released)
                    return;

                var position = e.GetPosition(parent);

                if (position != lastPosition)
                {
                    // The whole group is inverted, so the delta is in the element's untransformed
                    // space. With a ScaleTransform of 2 in the group, for example, a 10-pixel
                    // pointer move becomes a delta of 5. If the group cannot be inverted, such as
                    // with a zero scale, the raw point is used.
                    var transform = attachedElement.ResolveTransform<TransformGroup>();
                    Point inversePosition;

                    if (!transform.Inverse.TryTransform(position, out inversePosition))
                        inversePosition = position;

                    Point inverseLastPosition;

                    if (!transform.Inverse.TryTransform(lastPosition, out inverseLastPosition))
                        inverseLastPosition = lastPosition;

                    // Subtracting two mapped points cancels the group's own translation, so only
                    // the change is added.
                    var delta = inversePosition - inverseLastPosition;

                    var translateTransform = attachedElement.ResolveTransform<TranslateTransform>();

                    translateTransform.X += delta.X;
                    translateTransform.Y += delta.Y;

                    lastPosition = position;
                }
            };
        }

        /// <summary>
        /// If RenderTransform is not a TransformGroup, it is replaced by an empty group, so a plain
        /// transform set earlier is discarded. Asking for TransformGroup itself returns the group.
        /// Otherwise the first child of the requested type is returned, or a new one is appended at
        /// the end.
        /// </summary>
        public static TTransform ResolveTransform<TTransform>(this UIElement attachedElement) where TTransform : Transform, new()
        {
            var transformGroup = attachedElement.RenderTransform as TransformGroup;

            if (transformGroup == null)
            {
                transformGroup = new TransformGroup();
                attachedElement.RenderTransform = transformGroup;
            }

            if (transformGroup is TTransform)
                return transformGroup as TTransform;

            var transform = transformGroup.Children.OfType<TTransform>().FirstOrDefault();

            if (transform == null)
            {
                transform = new TTransform();
                transformGroup.Children.Add(transform);
            }

            return transform;
        }

        /// <summary>
        /// Same lookup and append as above, on a group the caller already holds.
        /// </summary>
        public static TTransform ResolveTransform<TTransform>(this TransformGroup transformGroup) where TTransform : Transform, new()
        {
            var transform = transformGroup.Children.OfType<TTransform>().FirstOrDefault();

            if (transform == null)
            {
                transform = new TTransform();
                transformGroup.Children.Add(transform);
            }

            return transform;
        }

        public static void Drag(this FrameworkElement attachedElement, object dragObject)
        {
            Drag(attachedElement, dragObject, null, null);
        }

        /// <summary>
        /// onMove receives every move while dragging and onDragCompleted receives the release; both
        /// get the popup content as sender, and either may be null.
        /// </summary>
        public static void Drag(this FrameworkElement attachedElement, object dragObject, MouseEventHandler onMove, MouseButtonEventHandler onDragCompleted)
        {
            var lastPosition = new Point(0, 0);
            var rootPopup = new Popup
            {
                IsOpen = false,
                // Offsets are measured from the window the element sits in.
                Placement = PlacementMode.Relative
            };
            var dragElement = new ContentControl
            {
                Content = dragObject
            };

            rootPopup.Child = dragElement;
            var isDragging = false;

            attachedElement.MouseLeftButtonDown += (s, e) =>
            {
                isDragging = true;
                // Subtracting the pointer's offset inside the element puts the popup's corner on
                // the element's corner. For example, a pointer at (200,120) that is (30,10) inside
                // the element gives offsets of (170,110).
                lastPosition = e.GetPosition(null);

                var offset = e.GetPosition(attachedElement);

                rootPopup.PlacementTarget = Window.GetWindow(attachedElement);
                rootPopup.IsOpen = true;
                // Capture goes to the popup's content, once it is open, so that its up and move
                // handlers get the mouse while the button stays down.
                dragElement.CaptureMouse();
                rootPopup.HorizontalOffset = lastPosition.X - offset.X;
                rootPopup.VerticalOffset = lastPosition.Y - offset.Y;
            };

            // Release goes to dragElement because it holds capture; the popup closes before the
            // callback runs.
            dragElement.MouseLeftButtonUp += (s, e) =>
            {
                isDragging = false;
                dragElement.ReleaseMouseCapture();

                rootPopup.IsOpen = false;

                if (onDragCompleted != null)
                    onDragCompleted(s, e);
            };

            dragElement.MouseMove += (s, e) =>
            {
                if (!isDragging)
                    return;

                // Measured against the window, as the press was, since the popup itself moves.
                var position = e.GetPosition(rootPopup.PlacementTarget);
                var positionOffsetX = position.X - lastPosition.X;
                var positionOffsetY = position.Y - lastPosition.Y;

                lastPosition = position;

                // The popup itself follows the pointer, so its content is never clipped.
                rootPopup.HorizontalOffset += positionOffsetX;
                rootPopup.VerticalOffset += positionOffsetY;

                if (onMove != null)
                    onMove(s, e);
            };
        }
    }
}
