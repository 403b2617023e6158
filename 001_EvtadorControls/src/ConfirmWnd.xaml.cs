/*
 * Asks the user to confirm or cancel and reports the answer as a ConfirmStatus through the
 * Confirmed event. The two buttons raise Confirmed or Canceled and then close the window. Closing
 * by any other route raises Closed instead. The isClose flag carries that choice from the button
 * handlers to the Closed handler, so a completed button click is not reported a second time as
 * Closed.
 */
using System;
using System.Windows;

namespace Evtador.Controls
{
    public partial class ConfirmWnd : IPopupView, IConfirm
    {
        private bool isClose;
        /// <summary>
        /// 构造方法
        /// </summary>
        public ConfirmWnd()
        {
            this.InitializeComponent();
            // Starts true so that a close not caused by a button, such as from the title bar, is
            // reported as Closed.
            this.isClose = true;
            this.Message = Evtador.Controls.Resources.Resource.ConfirmMsg;
            this.btnConfirm.Click += this.btnConfirm_Click;
            this.btnCancel.Click += this.btnCancel_Click;
            this.Closed += this.ConfirmWnd_Closed;
            // Owner is set only when the main window exists and is visible, because WPF rejects an
            // owner window that has not been shown yet.
            Window win = Application.Current.MainWindow;
            if (win != null && win.IsVisible) this.Owner = win;
            
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ConfirmWnd(string msg)
            : this()
        {
            // A null or empty message keeps the default resource text set by the chained
            // constructor.
            if (!string.IsNullOrEmpty(msg))
            {
                this.Message = msg;
            }
        }
        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        private void ConfirmWnd_Closed(object sender, EventArgs e)
        {
            try
            {
                // Any exception thrown by a Confirmed handler while closing is swallowed here.
                if(this.isClose) this.onConfirm(ConfirmStatus.Closed);
            }
            catch
            {
            }
        }
        /// <summary>
        /// 取消按钮事件
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The status goes out before the window closes, and isClose is cleared only after
                // the handler returns. A throwing handler therefore leaves the close to be
                // reported as Closed as well.
                this.onConfirm(ConfirmStatus.Canceled);
                this.isClose = false;
            }
            finally
            {
                this.close_Click(sender, e);
            }
        }
        /// <summary>
        /// 确定按钮事件
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same order as the cancel path: report Confirmed, clear isClose, then close in
                // the finally block.
                this.onConfirm(ConfirmStatus.Confirmed);
                this.isClose = false;
            }
            finally
            {
                this.close_Click(sender, e);
            }
        }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message
        {
            set
            {
                // Write-only; the text goes straight into the msg element.
                this.msg.Text = value;

            }
        }

        /// <summary>
        /// 确认事件
        /// </summary>
        public event Confirmed Confirmed;

        /// <summary>
        /// 关闭事件处理函数
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from Close is swallowed here.
                this.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// 确认消息回调
        /// </summary>
        /// <param name="status"></param>
        private void onConfirm(ConfirmStatus status)
        {
            // Copying the delegate to a local before the null check means a handler removed in
            // between cannot leave a null to invoke.
            Confirmed confirmed = this.Confirmed;
            if (confirmed != null)
            {
                confirmed(status);
            }
        }
    }
}
