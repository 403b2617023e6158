/*
 * A user control that asks the user to confirm, reporting the outcome through the Confirmed event
 * and then raising Closed. The parameterless constructor sets a default title and message from
 * resources, and the other constructors replace them only when given non-empty text. Each of the
 * three exits (confirm button, cancel button, panel close) collapses the control, raises Confirmed
 * with its status, then raises Closed in a finally block, so Closed fires even if a Confirmed
 * handler throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Evtador.Controls
{
	public partial class Confirm : UserControl, IConfirm
	{
		public string Title
		{
			set
			{
				this.confirmPanel.Title = value;
			}
		}
		public string Message
		{
			set
			{
				this.msg.Text = value;
			}
		}
		public event Confirmed Confirmed;
		public event RoutedEventHandler Closed;
		public Confirm()
		{
			this.InitializeComponent();
			this.Title = Evtador.Controls.Resources.Resource.ConfirmTitle;
			this.Message = Evtador.Controls.Resources.Resource.ConfirmMsg;
			this.confirmPanel.Closed += new RoutedEventHandler(this.confirmPanel_Closed);
			this.btnConfirm.Click += new RoutedEventHandler(this.btnConfirm_Click);
			this.btnCancel.Click += new RoutedEventHandler(this.btnCancel_Click);
		}
		public Confirm(string msg) : this()
		{
			// Null or empty text keeps the default message from resources.
			if (msg != null && msg != "")
			{
				this.Message = msg;
			}
		}
		public Confirm(string title, string msg) : this()
		{
			if (!string.IsNullOrEmpty(msg))
			{
				this.Message = msg;
			}
			if (!string.IsNullOrEmpty(title))
			{
				this.Title = title;
			}
		}
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			base.Visibility = Visibility.Collapsed;
			try
			{
				this.onConfirm(ConfirmStatus.Canceled);
			}
			finally
			{
				this.close_Click(sender, e);
			}
		}
		private void confirmPanel_Closed(object sender, RoutedEventArgs e)
		{
			base.Visibility = Visibility.Collapsed;
			try
			{
				this.onConfirm(ConfirmStatus.Closed);
			}
			finally
			{
				this.close_Click(sender, e);
			}
		}
		private void btnConfirm_Click(object sender, RoutedEventArgs e)
		{
			base.Visibility = Visibility.Collapsed;
			try
			{
				this.onConfirm(ConfirmStatus.Confirmed);
			}
			finally
			{
				this.close_Click(sender, e);
			}
		}
		private void mask_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
		}
		private void close_Click(object sender, RoutedEventArgs e)
		{
			// Closed is forwarded with the original sender, which is the clicked button or the
			// panel, not this control.
			if (this.Closed != null)
			{
				this.Closed(sender, e);
			}
		}
		private void onConfirm(ConfirmStatus status)
		{
			if (this.Confirmed != null)
			{
				this.Confirmed(status);
			}
		}
	}
}
