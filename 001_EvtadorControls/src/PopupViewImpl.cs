/*
 * Owns a window of type TWindow and exposes it through IPopupView. Construction creates and
 * configures the window, then applies the title and content. When the window closes, Closed is
 * raised and, in a finally block, the window and content references are cleared. After that, Show,
 * ShowDialog and Close do nothing, the title, placement and owner setters are ignored, and the
 * getters return fallbacks. A closed instance cannot be reopened, so a new one is needed.
 */
using System;
using System.Windows;
namespace Evtador.Controls
{
	public class PopupViewImpl<TWindow> : IPopupView where TWindow : Window, new()
	{
		private TWindow containerWindow;
		private object content;
		public TWindow ContainerWindow
		{
			get
			{
				return this.containerWindow;
			}
		}
		/// <summary>
		/// Init must run first, because the Title and Content setters only touch the window when it
		/// exists. A null title leaves the window's title unchanged.
		/// </summary>
		public PopupViewImpl(string title, object content)
		{
			this.Init();
			((IPopupView)this).Title = title;
			((IPopupView)this).Content = content;
		}
		private void Init()
		{
			this.containerWindow = new TWindow();
			this.containerWindow.Closing += new System.ComponentModel.CancelEventHandler(this.containerWindow_Closing);
			this.containerWindow.Closed += new EventHandler(this.ContainerWindow_Closed);
			this.containerWindow.Owner = Application.Current.MainWindow;
			this.containerWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			this.containerWindow.SizeToContent = SizeToContent.WidthAndHeight;
			this.containerWindow.ShowInTaskbar = false;
		}
		private void containerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Activates the main window as this one closes, so focus moves back to it.
			Application.Current.MainWindow.Activate();
		}
		private void ContainerWindow_Closed(object sender, EventArgs e)
		{
			try
			{
				if (this.Closed != null)
				{
					this.Closed(sender, e);
				}
			}
			finally
			{
				this.containerWindow = default(TWindow);
				this.content = null;
			}
		}
		Nullable<bool> IPopupView.ShowDialog()
		{
			// Returns null once the window is gone; otherwise it returns the window's dialog
			// result.
			bool? result = default(bool?);
			if (this.containerWindow != null)
			{
				result = this.containerWindow.ShowDialog();
			}
			return result;
		}
		void IPopupView.Show()
		{
			if (this.containerWindow != null)
			{
				this.containerWindow.Show();
			}
		}
		void IPopupView.Close()
		{
			if (this.containerWindow != null)
			{
				this.containerWindow.Close();
			}
		}
		string IPopupView.Title
		{
			set
			{
				if (this.containerWindow != null && value != null)
				{
					this.containerWindow.Title = value;
				}
			}
		}
		object IPopupView.Content
		{
			set
			{
				// Content is stored even without a window, so DataContext can still read it.
				this.content = value;
				if (this.containerWindow != null)
				{
					this.containerWindow.Content = this.content;
				}
			}
		}
		object IPopupView.DataContext
		{
			get
			{
				// The data context lives on the content, not on the window. Content that is not a
				// FrameworkElement reads as null and ignores sets.
				FrameworkElement frameworkElement = this.content as FrameworkElement;
				if (frameworkElement != null)
				{
					return frameworkElement.DataContext;
				}
				return null;
			}
			set
			{
				FrameworkElement frameworkElement = this.content as FrameworkElement;
				if (frameworkElement != null)
				{
					frameworkElement.DataContext = value;
				}
			}
		}
		public event EventHandler Closed;
		WindowStartupLocation IPopupView.WindowStartupLocation
		{
			get
			{
				if (this.containerWindow != null)
				{
					return this.containerWindow.WindowStartupLocation;
				}
				// Fallbacks after close: CenterScreen here, the main window for Owner, and 0 for
				// Top and Left.
				return WindowStartupLocation.CenterScreen;
			}
			set
			{
				if (this.containerWindow != null)
				{
					this.containerWindow.WindowStartupLocation = value;
				}
			}
		}
		Window IPopupView.Owner
		{
			get
			{
				if (this.containerWindow != null)
				{
					return this.containerWindow.Owner;
				}
				return Application.Current.MainWindow;
			}
			set
			{
				if (this.containerWindow != null)
				{
					this.containerWindow.Owner = value;
				}
			}
		}
		double IPopupView.Top
		{
			get
			{
				if (this.containerWindow != null)
				{
					return this.containerWindow.Top;
				}
				return 0.0;
			}
			set
			{
				if (this.containerWindow != null)
				{
					this.containerWindow.Top = value;
				}
			}
		}
		double IPopupView.Left
		{
			get
			{
				if (this.containerWindow != null)
				{
					return this.containerWindow.Left;
				}
				return 0.0;
			}
			set
			{
				if (this.containerWindow != null)
				{
					this.containerWindow.Left = value;
				}
			}
		}
	}
}
