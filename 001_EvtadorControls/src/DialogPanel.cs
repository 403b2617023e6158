/*
 * Defines a templated, draggable dialog container. The static constructor points the default style
 * key at this type so a theme style supplies the template. OnApplyTemplate looks up the named
 * parts, records the root's canvas position, attaches a window dragger that moves the root when
 * the header is dragged, and wires the close button. Closing collapses the panel, raises Closed,
 * and then clears the subscribers, content and stored part references, so a panel instance closes
 * once. DragEnable is read only while the template is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Evtador.Controls
{
    /// <summary>
    /// Parts are looked up by these names in OnApplyTemplate; the close part is fetched as any
    /// ButtonBase, and a missing part disables only the feature that needs it.
    /// </summary>
    [TemplatePart(Name = CanvasName, Type = typeof(Canvas))]
    [TemplatePart(Name = DragPanelName, Type = typeof(ContentControl))]
    [TemplatePart(Name = HeaderName, Type = typeof(ContentControl))]
    [TemplatePart(Name = CloseName, Type = typeof(ImageButton))]
    [TemplatePart(Name = RootName, Type = typeof(Border))]
    public class DialogPanel : ContentControl, IDialogPanel
    {
        protected enum IconName
        {
            ico_max

            , ico_max_click

            , ico_max_hover

            , ico_normal

            , ico_normal_click

            , ico_normal_hover
        }
        /** template part const **/
        private const string CanvasName = "canvas";
        private const string DragPanelName = "dragPanel";
        private const string HeaderName = "header";
        private const string RootName = "root";
        private const string CloseName = "close";
        /** Dependency property **/
        /// <summary>
        /// Provide for Title property
        /// </summary> 
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title",
            typeof(string),
            typeof(DialogPanel), null);

        /// <summary>
        /// Provide for VerticalScrollBarVisibility property
        /// </summary> 
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility",
            typeof(ScrollBarVisibility),
            typeof(DialogPanel), null);

        /// <summary>
        /// Provide for HorizontalScrollBarVisibility property
        /// </summary> 
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register("HorizontalScrollBarVisibility",
            typeof(ScrollBarVisibility),
            typeof(DialogPanel), null);

        /// <summary> Constructor </summary>
        static DialogPanel()
        {
            //  Set default template
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogPanel),
                new FrameworkPropertyMetadata(typeof(DialogPanel)));
        }

        /// <summary> Constructor </summary>
        public DialogPanel()
        {
            // Dragging is on by default; changing it matters only before the template is applied,
            // because OnApplyTemplate is its sole reader.
            this.DragEnable = true;
            this.LayoutUpdated += this.DialogPanel_LayoutUpdated;
        }

        private void DialogPanel_LayoutUpdated(object sender, EventArgs e)
        {
            // The handler detaches itself on the first layout pass, so it runs at most once per
            // instance.
            this.LayoutUpdated -= this.DialogPanel_LayoutUpdated;
        }

        /// <summary>
        /// [Template method] Called when the control's
        /// template has been applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.TopPanel = this.GetTemplateChild(CanvasName) as FrameworkElement;
            this.Header = this.GetTemplateChild(HeaderName) as ContentControl;
            this.Root = this.GetTemplateChild(RootName) as FrameworkElement;
            // The original position is read only when the root part exists, since
            // GetRootOriginalPosition dereferences Root.
            if (Root != null)
            {
                GetRootOriginalPosition();
            }
            if (DragEnable && Root != null && Header != null)
            {
                // No field keeps the dragger; the handlers it attaches to the header hold it
                // alive. The header is the grip, and the root is what moves on the canvas.
                IDragger dragger = new WindowDragger(Header, Root);
                dragger.BindMove();
            }
            var btnClose = this.GetTemplateChild(CloseName) as ButtonBase;
            if (btnClose != null)
            {
                // Without a close part the panel can only be hidden from outside, and Closed never
                // fires.
                btnClose.Click += new RoutedEventHandler(Close_Click);
            }
        }

        /// <summary> title </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary> 垂直滚动条 </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary> 水平滚动条</summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }
        private RoutedEventHandler mClosed;
        /// <summary> closed event </summary>
        public event RoutedEventHandler Closed
        {
            add { this.mClosed += value; }
            remove { this.mClosed -= value; }
        }
        /// <summary>
        /// 是否启用拖动效果
        /// </summary>
        public bool DragEnable { get; set; }

        #region template parts

        protected FrameworkElement TopPanel
        {
            get { return topPanel; }
            private set { topPanel = value; }
        }


        protected FrameworkElement Root
        {
            get { return root; }
            private set { root = value; }
        }

        protected ContentControl Header
        {
            get { return header; }
            private set { header = value; }
        }

        protected FrameworkElement ContentControl1
        {
            get { return contentControl; }
            private set { contentControl = value; }
        }
        #endregion
    #region **************** Private Method  **************

        /// <summary>
        /// Closed 事件处理
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Hiding happens before Closed is raised, so handlers observe the panel already
            // collapsed.
            this.Visibility = Visibility.Collapsed;
            try
            {
                this.OnClosed(sender, e);
            }
            finally
            {
                // The finally block runs even if a Closed handler throws, dropping all
                // subscribers, the content and the part references; a second close click would
                // find no subscribers and null parts.
                this.mClosed = null;
                this.Content = null;
                this.topPanel = null;
                this.root = null;
                this.header = null;
                this.contentControl = null;
            }
        }

        private void OnClosed(object sender, RoutedEventArgs e)
        {
            // Copying the delegate to a local before the null check means the call uses the same
            // list that was checked, even if the field changes in between.
            var handler = this.mClosed;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void GetRootOriginalPosition()
        {
            // Canvas.Left and Canvas.Top default to NaN, so these values are NaN unless the
            // template or style positions the root explicitly.
            this.top = (double)Root.GetValue(Canvas.TopProperty);
            this.left = (double)Root.GetValue(Canvas.LeftProperty);
        }

    #endregion

        #region private vars
        /// <summary>
        /// root original position
        /// </summary>
        private double top, left;
        private FrameworkElement topPanel;
        private FrameworkElement root;
        private ContentControl header;
        private FrameworkElement contentControl;
        #endregion

    }
}
