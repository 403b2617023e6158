using System.Windows;

namespace Evtador.Controls
{
    /// <summary>
    /// An alert in its own window: the message and an OK button that closes it.
    /// </summary>
    public partial class AlertWnd
    {
        public AlertWnd(string msg)
        {
            this.InitializeComponent();
            this.msg.Text = msg;
            // Owned by the main window only when it is visible, as ConfirmWnd is.
            Window win = Application.Current.MainWindow;
            if (win != null && win.IsVisible) this.Owner = win;
        }

        public AlertWnd(string title, string msg)
            : this(msg)
        {
            this.Title = title;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
