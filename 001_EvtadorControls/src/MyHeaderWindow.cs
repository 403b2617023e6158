/*
 * A custom Window whose template supplies the title bar, the minimize, maximize/restore, close and
 * lock buttons, and the resize handles. When the template is applied, InitPart looks up each named
 * part, wires its events and skips any part the template lacks. Dragging the title moves the
 * window. Double-clicking the title content flips the maximize toggle, whose Checked and Unchecked
 * handlers set WindowState and hide or show the grip. The two rectangles and the grip capture the
 * mouse on press and, while the window is Normal, resize it on each move. The lock button opens a
 * modal LockWindow over this window, which UnLock closes and IsLock reads through.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace Evtador.Controls
{
    /// <summary>
    /// These attributes declare the parts a template may provide; their names match the constants
    /// below, which InitPart uses for lookup.
    /// </summary>
    [TemplatePart(Name = "grdTitle", Type = typeof(Grid))]
    [TemplatePart(Name = "btnLock", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "btnMin", Type = typeof(Button))]
    [TemplatePart(Name = "btnClose", Type = typeof(Button))]
    [TemplatePart(Name = "btnNormal", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "conctrTitle", Type = typeof(ContentControl))]
    [TemplatePart(Name = "rectWidth", Type = typeof(Rectangle))]
    [TemplatePart(Name = "rectHeight", Type = typeof(Rectangle))]
    [TemplatePart(Name = "windowResizeGrip", Type = typeof(ResizeGrip))]
    public class MyHeaderWindow : Window
    {
        #region Parts
        
        protected const string HeaderName = "grdTitle";
        protected const string LockName = "btnLock";
        protected const string MinName = "btnMin";
        protected const string CloseName = "btnClose";
        protected const string NormalName = "btnNormal";
        protected const string ContentTitleName = "conctrTitle";
        protected const string WidthResizeName = "rectWidth";
        protected const string HeightResizeName = "rectHeight";
        protected const string ResizeGripName = "windowResizeGrip";


        #endregion

        #region Fields

        /// <summary>
        /// Both properties are registered without metadata, so they default to null until set.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(MyHeaderWindow), null);
        public static readonly DependencyProperty HeaderTemplateProperty =
           DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(MyHeaderWindow), null);

        private ToggleButton btnLock;
        private Button btnClose;
        private ToggleButton btnNormal;
        private Button btnMin;
        private FrameworkElement feTitle;
        private ContentControl conctrTitle;
        private Rectangle rectWidth;
        private Rectangle rectHeight;
        private ResizeGrip windowResizeGrip;
        /// <summary>
        /// Non-null only while a lock overlay exists; IsLock and UnLock both test it before using
        /// it.
        /// </summary>
        private LockWindow lockWindow = null;
        #endregion

        static MyHeaderWindow()
        {
            // Makes the window take its style and template from the resource keyed by this type
            // instead of the plain Window style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyHeaderWindow), new FrameworkPropertyMetadata(typeof(MyHeaderWindow)));
        }
        public MyHeaderWindow()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Named parts exist only once the template is applied, so lookup and event wiring
            // happen here rather than in the constructor.
            InitPart();

        }
        private void InitPart()
        {
            // Each cast throws if the template gives a named element a different type than the one
            // expected here.
            conctrTitle = (ContentControl)this.Template.FindName(ContentTitleName, this);
            if (conctrTitle != null)
            {
                conctrTitle.MouseDoubleClick += conctrTitle_MouseDoubleClick;
            }
            feTitle = (FrameworkElement)this.Template.FindName(HeaderName, this);
            if (feTitle != null)
            {
                feTitle.MouseLeftButtonDown += feTitle_MouseLeftButtonDown;
            }
            btnLock = (ToggleButton)this.Template.FindName(LockName, this);
            if (btnLock != null)
            {
                btnLock.Checked += btnLock_Checked;
                // AllowLock is read only here, so changing it after the template is applied does
                // not change the button's visibility.
                if (AllowLock)
                {
                    btnLock.Visibility = Visibility.Visible;
                }
                else
                {
                    btnLock.Visibility = Visibility.Collapsed;
                }
            }
            btnClose = (Button)this.Template.FindName(CloseName, this);
            if (btnClose != null)
            {
                btnClose.Click += btnClose_Click;
            }
            btnMin = (Button)this.Template.FindName(MinName, this);
            if (btnMin != null)
            {
                btnMin.Click += btnMin_Click;
            }
            btnNormal = (ToggleButton)this.Template.FindName(NormalName, this);
            if (btnNormal != null)
            {
                // The toggle is synced to an already maximized window before its handlers are
                // attached, so this assignment does not re-run btnNormal_Checked.
                if (WindowState == System.Windows.WindowState.Maximized)
                {
                    btnNormal.IsChecked = true;
                }
                btnNormal.Checked += btnNormal_Checked;
                btnNormal.Unchecked += btnNormal_Unchecked;
            }
            rectWidth = (Rectangle)this.Template.FindName(WidthResizeName, this);
            if (rectWidth != null)
            {
                // The same three handlers serve both rectangles and the grip, and they tell the
                // parts apart by type and Name.
                rectWidth.MouseLeftButtonDown += FrameworkElement_MouseLeftButtonDown;
                rectWidth.MouseLeftButtonUp += FrameworkElement_MouseLeftButtonUp;
                rectWidth.MouseMove += FrameworkElement_MouseMove;
            }
            rectHeight = (Rectangle)this.Template.FindName(HeightResizeName, this);
            if (rectHeight != null)
            {
                rectHeight.MouseLeftButtonDown += FrameworkElement_MouseLeftButtonDown;
                rectHeight.MouseLeftButtonUp += FrameworkElement_MouseLeftButtonUp;
                rectHeight.MouseMove += FrameworkElement_MouseMove;
            }
            windowResizeGrip = (ResizeGrip)this.Template.FindName(ResizeGripName, this);
            if (windowResizeGrip != null)
            {
                windowResizeGrip.MouseLeftButtonDown += FrameworkElement_MouseLeftButtonDown;
                windowResizeGrip.MouseLeftButtonUp += FrameworkElement_MouseLeftButtonUp;
                windowResizeGrip.MouseMove += FrameworkElement_MouseMove;
            }
        }
        /// <summary>
        /// A move without the left button only sets the cursor; WindowResize changes the size only
        /// while the button is held, and nothing resizes unless the window is Normal.
        /// </summary>
        private void FrameworkElement_MouseMove(object sender, MouseEventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Normal)
            {
                if (sender is ResizeGrip)
                {
                    (sender as FrameworkElement).Cursor = Cursors.SizeNWSE;
                }
                else if (sender is Rectangle)
                {
                    Rectangle rect = (Rectangle)sender;
                    // The rectangles are matched by their Name against the constants, so template
                    // rectangles must keep those exact names.
                    if (rect.Name == HeightResizeName)
                    {
                        rect.Cursor = Cursors.SizeNS;
                    }
                    else if (rect.Name == WidthResizeName)
                    {
                        rect.Cursor = Cursors.SizeWE;
                    }
                }
                WindowResize(sender, e);
            }
            else
            {
                (sender as FrameworkElement).Cursor = Cursors.Arrow;
            }
        }

        private void FrameworkElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as FrameworkElement).Cursor = Cursors.Arrow;
            (sender as FrameworkElement).ReleaseMouseCapture();
        }
        /// <summary>
        /// Capturing the mouse keeps MouseMove arriving at the handle even when the pointer leaves
        /// its narrow area while dragging; the button-up handler releases it.
        /// </summary>
        private void FrameworkElement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Normal)
            {
                (sender as FrameworkElement).CaptureMouse();
            }
            else
            {
                (sender as FrameworkElement).Cursor = Cursors.Arrow;
            }
        }

        private void conctrTitle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (btnNormal != null)
            {
                // Flipping IsChecked raises the toggle's Checked or Unchecked event, so a
                // double-click maximizes or restores the window exactly as a click on the toggle
                // does.
                btnNormal.IsChecked = !btnNormal.IsChecked;
            }
        }

        void btnNormal_Unchecked(object sender, RoutedEventArgs e)
        {
            // The resize grip, where the template has one, is hidden while maximized and shown
            // again on restore.
            if (windowResizeGrip != null)
                windowResizeGrip.Visibility = Visibility.Visible;
            WindowState = System.Windows.WindowState.Normal;
        }

        void btnNormal_Checked(object sender, RoutedEventArgs e)
        {
            if (windowResizeGrip != null)
                windowResizeGrip.Visibility = Visibility.Collapsed;
            WindowState = System.Windows.WindowState.Maximized;
        }

        void btnLock_Checked(object sender, RoutedEventArgs e)
        {
            btnLock.Visibility = Visibility.Hidden;
            // Resetting the toggle inside its own Checked handler lets the next click raise
            // Checked again; no Unchecked handler is attached, so this reset does nothing else.
            btnLock.IsChecked = false;
            // The overlay copies the window's current rendered size so that it covers the window.
            lockWindow = new LockWindow()
            {
                Owner = this,
                Width = this.ActualWidth,
                Height = this.ActualHeight,
                WindowStyle = System.Windows.WindowStyle.None,
                AllowsTransparency = true,
            }; 
            if (WindowState == System.Windows.WindowState.Normal)
            {
                lockWindow.Left = this.Left;
                lockWindow.Top = this.Top;

            }
            else
            {
                // A maximized window has its own Left and Top values, so the overlay is placed at
                // the origin instead.
                lockWindow.Left = 0;
                lockWindow.Top = 0;
            }
            lockWindow.ShowInTaskbar = false;
            lockWindow.OpeningLock += new EventHandler(lockWindow_OnOpenLock);
            // This must follow the creation of lockWindow, because the setter forwards the value
            // only when an overlay exists.
            this.IsLock = true;
            OnLocked(this);
            // ShowDialog blocks until the overlay closes, so Locked is raised before the dialog
            // opens, and Focus runs only after the overlay closes.
            lockWindow.ShowDialog();
            this.Focus();

        }

        private void OnLocked(object obj)
        {
            if (Locked != null)
            {
                Locked(obj, new EventArgs());
            }
        }

        /// <summary>
        /// Relays the overlay's own OpeningLock event, so subscribers receive the lock window as
        /// sender.
        /// </summary>
        void lockWindow_OnOpenLock(object sender, EventArgs e)
        {
            OnOpeningLock(sender);
        }

        private void OnOpeningLock(object obj)
        {
            if (OpeningLock != null)
            {
                OpeningLock(obj, new EventArgs());
            }
        }



        /// <summary>
        /// Closing the overlay ends the ShowDialog call in btnLock_Checked and brings the lock
        /// button back; when no overlay is open, the call does nothing.
        /// </summary>
        public void UnLock()
        {
            if (lockWindow != null)
            {
                lockWindow.Close();
                lockWindow = null;
                this.btnLock.Visibility = Visibility.Visible;
            }
        }



        #region Public Fields
        public bool IsLock
        {
            // Reads false whenever no overlay is open, whatever value was last set.
            get { return this.lockWindow != null && this.lockWindow.IsLock; }
            set
            {
                if (this.lockWindow != null)
                {
                    this.lockWindow.IsLock = value;
                }
            }
        }

        public bool AllowLock { get; set; }



        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }
        #endregion

        #region Event
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void feTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove requires the left button to be down, which is why the button state is
                // checked first.
                this.DragMove();
            }
        }

        [Flags]
        enum ResizeType
        {
            Width = 0,
            Height = 1,
        }

        private void WindowResize(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender is ResizeGrip || (sender is Rectangle && (sender as Rectangle).Name.Equals(WidthResizeName)))
                {
                    Point pos = e.GetPosition(this);
                    // The pointer position is relative to this window, so dragging to X = 300 sets
                    // Width to 305; the extra 5 keeps the edge just past the pointer.
                    var width = pos.X + 5;
                    if (width > 0)
                    {
                        this.Width = width;
                    }
                }
                // The grip passes both tests, so it changes the width and the height on the same
                // move.
                if (sender is ResizeGrip || (sender is Rectangle && (sender as Rectangle).Name.Equals(HeightResizeName)))
                {
                    var height = e.GetPosition(this).Y + 5;
                    if (height > 0)
                    {
                        this.Height = height;
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// OpeningLock carries the lock window as sender, and Locked carries this window.
        /// </summary>
        public event EventHandler OpeningLock;
        public event EventHandler Locked;
    }
}
