/*
 * Shows loading indicators, alerts and confirmation prompts in a WPF application, either as
 * overlays added to the panel that forms a window's content or as separate windows. The static
 * constructor and CheckInit add three shared overlays to the main window's root panel: a dialog
 * grid, an alert grid and a hidden Loading control. Methods without a root argument use those
 * overlays, while overloads taking a root object work on any ContentControl whose Content is a
 * Panel. Most visual changes are queued with BeginInvoke on the element's dispatcher, so a call
 * returns before its effect appears. Overlay alerts and confirms remove themselves from their
 * panel when their Closed event fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Evtador.Controls
{
    public class DialogWindow : IDialogWindow
    {
        /// <summary>
        /// Shared page-wide loading overlay, created hidden by Init; ShowLoading(string) and
        /// HideLoading only toggle its visibility and text.
        /// </summary>
        static Loading loading;

        /// <summary>
        /// Host for alerts from Alert(title, msg); it is cleared before each one, so at most one
        /// such alert is shown at a time.
        /// </summary>
        static Grid alertGrid;
        /// <summary>
        /// Host for Confirm prompts without a root argument, cleared the same way before each new
        /// prompt.
        /// </summary>
        static Grid dialogGrid;
        /// <summary>
        /// Becomes true once Init succeeds. While the main window is missing or its Content is not
        /// a Panel it stays false, so each later CheckInit tries again.
        /// </summary>
        static bool isAvailable = false;
        static readonly object lockobj = new object();

        /// <summary>
        /// Per-instance, so each DialogWindow tracks only the loading window it opened itself; it
        /// is read and written only inside dispatcher callbacks.
        /// </summary>
        private Window showLoadingWnd;

        /// <summary>
        /// Runs on first use of the type; if no usable main window exists yet, isAvailable stays
        /// false and CheckInit retries later.
        /// </summary>
        static DialogWindow()
        {
            var root = System.Windows.Application.Current.MainWindow;
            isAvailable = Init(root);
        }

        public void HideLoadingWnd()
        {
            // Always queued, so a window still queued by a pending ShowLoadingWnd is created
            // first and then closed by this call.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Checked on the dispatcher, where the window is created and the field is set.
                if (showLoadingWnd != null)
                {
                    showLoadingWnd.Close();
                    showLoadingWnd = null;
                }
            }));
        }

        /// <summary>
        /// Wraps the message in a new Loading control; this local is separate from the shared
        /// static overlay of the same name.
        /// </summary>
        public void ShowLoadingWnd(string message)
        {
            var loading = new Loading()
            {
                Text = message
            };
            ShowLoadingWnd(loading);
        }

        public void ShowLoadingWnd(Loading loading)
        {
            // A null control leaves any open loading window untouched, because the hide below is
            // never queued.
            if (loading == null)
                return;

            // Queued before the new window is created; both run in order on the dispatcher, so the
            // old window is closed first, even one whose creation was still queued.
            HideLoadingWnd();

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The window is transparent, borderless and owned by the main window, and it takes
                // the main window's current ActualWidth and ActualHeight, so the Loading content
                // covers it; that size is read once and does not follow later resizing.
                showLoadingWnd = new Window()
                {
                    ShowInTaskbar = false,
                    AllowsTransparency = true,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    WindowState = WindowState.Normal,
                    SizeToContent = SizeToContent.Manual,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    Owner = System.Windows.Application.Current.MainWindow,
                    Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent),
                    Width = System.Windows.Application.Current.MainWindow.ActualWidth,
                    Height = System.Windows.Application.Current.MainWindow.ActualHeight,
                    Topmost = true
                };
                showLoadingWnd.Content = loading;
                showLoadingWnd.Show();
            }));
        }

        /// <summary>
        /// Returns false when root is null or its Content is not a Panel. Each overlay is added
        /// only while its field is still null, so repeated calls add no duplicates. In a panel that
        /// overlaps its children, such as a Grid, later children render above earlier ones, so
        /// loading covers alerts and alerts cover confirms.
        /// </summary>
        static bool Init(Window root)
        {
            if (root == null)
                return false;
            Panel mainPanel = root.Content as Panel;
            if (mainPanel == null)
                return false;

            if (dialogGrid == null)
            {
                dialogGrid = new Grid();
                mainPanel.Children.Add(dialogGrid);
            }

            if (alertGrid == null)
            {
                alertGrid = new Grid();
                mainPanel.Children.Add(alertGrid);
            }

            if (loading == null)
            {
                loading = new Loading();
                loading.Visibility = Visibility.Hidden;
                mainPanel.Children.Add(loading);
            }

            return true;
        }

        /// <summary>
        /// Double-checked: the outer test skips the lock once setup has succeeded, and the inner
        /// test stops two callers that both saw false from both running Init. A false result makes
        /// the calling method do nothing at all.
        /// </summary>
        static bool CheckInit()
        {
            if (!isAvailable)
            {
                lock (lockobj)
                {
                    if (!isAvailable)
                    {
                        var root = System.Windows.Application.Current.MainWindow;
                        isAvailable = Init(root);
                    }
                }
            }

            return isAvailable;
        }

        #region Loading

        /// <summary>
        /// 显示全局Loading
        /// </summary>
        public void ShowLoading(string message)
        {
            // When setup has not succeeded, the message is dropped without any error.
            if (CheckInit())
            {
                loading.Dispatcher.BeginInvoke(new Action(() =>
                {
                    loading.Visibility = Visibility.Visible;
                    loading.Text = message;
                }));
            }
        }

        /// <summary>
        /// 隐藏全局Loading
        /// </summary>
        public void HideLoading()
        {
            if (CheckInit())
            {
                loading.Dispatcher.BeginInvoke(new Action(() =>
                {
                    loading.Visibility = Visibility.Hidden;
                }));
            }
        }

        /// <summary>
        /// Size.Empty here means the Loading control keeps its current size.
        /// </summary>
        public void ShowLoading(object root, string message)
        {
            ShowLoading(root, message, Size.Empty);
        }

        /// <summary>
        /// Does nothing unless root is a ContentControl whose Content is a Panel. The first Loading
        /// child found is reused and one is created only when none exists, so repeated calls update
        /// a single overlay per panel.
        /// </summary>
        public void ShowLoading(object root, string message, Size size)
        {
            var contentRoot = root as ContentControl;
            if (contentRoot != null)
            {
                contentRoot.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var mainPanel = contentRoot.Content as Panel;
                    if (mainPanel != null)
                    {
                        var loading = GetLoading(mainPanel);
                        if (loading == null)
                        {
                            loading = new Loading();
                            mainPanel.Children.Add(loading);
                        }

                        if (size != Size.Empty)
                        {
                            loading.SetSize(size);
                        }

                        loading.Visibility = Visibility.Visible;
                        loading.Text = message;
                    }
                }));
            }
        }

        /// <summary>
        /// Only hides the control and leaves it in the panel, so the next ShowLoading on the same
        /// root reuses it.
        /// </summary>
        public void HideLoading(object root)
        {
            var contentRoot = root as ContentControl;
            if (contentRoot != null)
            {
                contentRoot.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var mainPanel = contentRoot.Content as Panel;
                    if (mainPanel != null)
                    {
                        var loading = GetLoading(mainPanel);
                        if (loading != null)
                        {
                            loading.Visibility = Visibility.Hidden;
                        }
                    }
                }));
            }
        }
        #endregion

        #region Alert
        public void Alert(string msg)
        {
            Alert(null, msg);
        }

        /// <summary>
        /// Clearing alertGrid first removes any alert still shown, so the new one replaces it; no
        /// close callback is passed.
        /// </summary>
        public void Alert(string title, string msg)
        {
            if (CheckInit())
            {
                alertGrid.Dispatcher.BeginInvoke(new Action(() =>
                {
                    alertGrid.Children.Clear();

                    Alert(alertGrid, title, msg, Size.Empty, null);
                }));
            }
        }

        /// <summary>
        /// Show is non-modal and returns at once; the titled overload below instead blocks in
        /// ShowDialog and keeps the window topmost.
        /// </summary>
        public void AlertWnd(string msg)
        {
            var alert = new AlertWnd(msg);
            alert.Show();
        }

        public void AlertWnd(string title, string msg)
        {
            var alert = new AlertWnd(title, msg);
            alert.Topmost = true;
            alert.ShowDialog();
        }
        #endregion

        #region Alert(Normal)

        public void Alert(object root, string title, string msg)
        {
            Alert(root, title, msg, null);
        }

        public void Alert(object root, string title, string msg, Action closeEvent)
        {
            Alert(root, title, msg, Size.Empty, closeEvent);
        }

        /// <summary>
        /// Unlike the global Alert, this does not clear the panel, so several alerts can stack
        /// inside the same root.
        /// </summary>
        public void Alert(object root, string title, string msg, Size size, Action closeEvent)
        {
            var contentRoot = root as ContentControl;
            if (contentRoot != null)
            {
                contentRoot.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var mainPanel = contentRoot.Content as Panel;
                    if (mainPanel != null)
                    {
                        Alert(mainPanel, title, msg, size, closeEvent);
                    }
                }));
            }
        }

        /// <summary>
        /// The Closed handler captures rootPanel, so the alert is removed from the same panel it
        /// was added to, and closeEvent runs only after that removal.
        /// </summary>
        static void Alert(Panel rootPanel, string title, string msg, Size size, Action closeEvent)
        {
            var alert = new Alert(title, msg, size);
            alert.Visibility = Visibility.Visible;
            alert.Closed += (sender, e) =>
            {
                alert.Visibility = Visibility.Hidden;
                rootPanel.Children.Remove(alert);

                if (closeEvent != null)
                    closeEvent();
            };
            rootPanel.Children.Add(alert);
        }
        #endregion

        #region Confirm
        /// <summary>
        /// Same pattern as the global Alert: any open prompt in dialogGrid is removed before the
        /// new one is added, with no title.
        /// </summary>
        public void Confirm(string msg, Confirmed confirmedEvent)
        {
            
            if (CheckInit())
            {
                dialogGrid.Dispatcher.BeginInvoke(new Action(() =>
                {
                    dialogGrid.Children.Clear();

                    Confirm(dialogGrid, null, msg, confirmedEvent);
                }));
            }
        }

        /// <summary>
        /// 弹出是否提示框
        /// </summary>
        public void Confirm(object root, string msg, Confirmed confirmedEvent)
        {
            var contentRoot = root as ContentControl;
            if (contentRoot != null)
            {
                contentRoot.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var mainPanel = contentRoot.Content as Panel;
                    if (mainPanel != null)
                    {
                        Confirm(mainPanel, null, msg, confirmedEvent);
                    }
                }));
            }
        }

        /// <summary>
        /// 弹出是否提示框
        /// </summary>
        public void Confirm(string title, string msg, Confirmed confirmedEvent)
        {

            if (CheckInit())
            {
                dialogGrid.Dispatcher.BeginInvoke(new Action(() =>
                {
                    dialogGrid.Children.Clear();

                    Confirm(dialogGrid, title, msg, confirmedEvent);
                }));
            }
        }

        /// <summary>
        /// confirmedEvent is attached directly to Confirmed and may be null. The panel removal is
        /// tied to Closed, so it happens however the prompt is dismissed.
        /// </summary>
        static void Confirm(Panel rootPanel, string title, string msg, Confirmed confirmedEvent)
        {
            var cfm = new Confirm()
            {
                Message = msg,
                Title = title
            };
            cfm.Confirmed += confirmedEvent;
            cfm.Closed += (s, e) =>
            {
                cfm.Visibility = Visibility.Hidden;
                rootPanel.Children.Remove(cfm);
            };

            rootPanel.Children.Add(cfm);
        }

        /// <summary>
        /// Blocks until the window closes; confirmedEvent is subscribed before ShowDialog, so it
        /// can fire while the modal loop runs.
        /// </summary>
        public void ConfirmWnd(string msg, Confirmed confirmedEvent)
        {
            ConfirmWnd cfm = new ConfirmWnd(msg);
            cfm.Confirmed += confirmedEvent;
            cfm.Topmost = true;
            cfm.ShowDialog();
        }

        public void ConfirmWnd(string title, string msg, Confirmed confirmedEvent)
        {
            var cfm = new ConfirmWnd(msg);
            cfm.Title = title;
            cfm.Confirmed += confirmedEvent;
            cfm.Topmost = true;
            cfm.ShowDialog();
        }
        #endregion


        /// <summary>
        /// Scans only direct children and returns the first Loading found, or null, so a Loading
        /// nested deeper in the panel is not found.
        /// </summary>
        Loading GetLoading(Panel rootPanel)
        {
            Loading loading = null;
            foreach (UIElement child in rootPanel.Children)
            {
                if (child is Loading)
                {
                    loading = child as Loading;
                    break;
                }
            }

            return loading;
        }
    }
}
