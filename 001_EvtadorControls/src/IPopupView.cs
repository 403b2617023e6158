/*
 * Contract for a popup hosted in a window: title, content and data context, modal or modeless
 * showing, closing, and the window's placement and owner.
 */
using System;
using System.Windows;
namespace Evtador.Controls
{
	public interface IPopupView
	{
		object DataContext
		{
			get;
			set;
		}
		string Title
		{
			set;
		}
		object Content
		{
			set;
		}
		Nullable<bool> ShowDialog();
		void Show();
		void Close();
		event EventHandler Closed;
		WindowStartupLocation WindowStartupLocation
		{
			get;
			set;
		}
		Window Owner
		{
			get;
			set;
		}
		double Top
		{
			get;
			set;
		}
		double Left
		{
			get;
			set;
		}
	}
}
