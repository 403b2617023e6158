/*
 * A user control that hosts itself in a popup window of type TWindow by wrapping a PopupViewImpl
 * created with this control as its content. Show, ShowDialog and Close forward to that wrapper.
 * The explicitly implemented IPopupView members also forward to it, except DataContext, which acts
 * on the control itself. The Title dependency property pushes each new value into the wrapper
 * through its change callback, so binding or setting Title retitles the window. The non-generic
 * PopupView fixes the window type to MyPopWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Evtador.Controls
{
	public class PopupView<TWindow> : UserControl, IPopupView where TWindow : Window, new()
	{
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(PopupView<TWindow>), new PropertyMetadata(new PropertyChangedCallback(PopupView<TWindow>.TitleChangedCallback)));
		private IPopupView popupView;
		public string Title
		{
			get
			{
				return (string)base.GetValue(PopupView<TWindow>.TitleProperty);
			}
			set
			{
				base.SetValue(PopupView<TWindow>.TitleProperty, value);
			}
		}
		public PopupView()
		{
			this.popupView = new PopupViewImpl<TWindow>(null, this);
		}
		/// <summary>
		/// This sets the window title directly and leaves the Title dependency property untouched,
		/// so Title still reads null afterward.
		/// </summary>
		public PopupView(string title) : this()
		{
			this.popupView.Title = title;
		}
		private static void TitleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PopupView<TWindow> popupView = d as PopupView<TWindow>;
			if (popupView != null)
			{
				popupView.popupView.Title = (string)e.NewValue;
			}
		}
		public Nullable<bool> ShowDialog()
		{
			return this.popupView.ShowDialog();
		}
		public void Show()
		{
			this.popupView.Show();
		}
		public void Close()
		{
			this.popupView.Close();
		}
		object IPopupView.Content
		{
			set
			{
				this.popupView.Content = value;
			}
		}
		/// <summary>
		/// The cast holds because the constructor always assigns a PopupViewImpl. The value becomes
		/// null once the window has closed.
		/// </summary>
		protected TWindow ContainerWindow
		{
			get
			{
				return ((PopupViewImpl<TWindow>)this.popupView).ContainerWindow;
			}
		}
		event EventHandler IPopupView.Closed
		{
			add
			{
				this.popupView.Closed += value;
			}
			remove
			{
				this.popupView.Closed -= value;
			}
		}
		WindowStartupLocation IPopupView.WindowStartupLocation
		{
			get
			{
				return this.popupView.WindowStartupLocation;
			}
			set
			{
				this.popupView.WindowStartupLocation = value;
			}
		}
		Window IPopupView.Owner
		{
			get
			{
				return this.popupView.Owner;
			}
			set
			{
				this.popupView.Owner = value;
			}
		}
		double IPopupView.Top
		{
			get
			{
				return this.popupView.Top;
			}
			set
			{
				this.popupView.Top = value;
			}
		}
		double IPopupView.Left
		{
			get
			{
				return this.popupView.Left;
			}
			set
			{
				this.popupView.Left = value;
			}
		}
		object IPopupView.DataContext
		{
			get
			{
				return base.DataContext;
			}
			set
			{
				base.DataContext = value;
			}
		}
	}
	public class PopupView : PopupView<MyPopWindow>, IPopupView
	{
		public PopupView()
		{
		}
		object IPopupView.DataContext
		{
			get
			{
				return base.DataContext;
			}
			set
			{
				base.DataContext = value;
			}
		}
	}
}
