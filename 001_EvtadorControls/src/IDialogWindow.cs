/*
 * Contract for showing alerts, loading indicators and confirmation prompts. The overloads differ
 * by whether they take a title, a root object, a size or a close callback, and some carry a Wnd
 * suffix. The confirmation overloads hand the outcome to the supplied Confirmed delegate. Loading
 * indicators are shown and hidden through separate calls.
 */
using System;
using System.Windows;
namespace Evtador.Controls
{
	public interface IDialogWindow
	{
		void Alert(string msg);
		void Alert(string title, string msg);
		void AlertWnd(string msg);
		void AlertWnd(string title, string msg);
		void Alert(object root, string title, string msg);
		void Alert(object root, string title, string msg, Action closeEvent);
		void Alert(object root, string title, string msg, Size size, Action closeEvent);
		void HideLoading();
		void HideLoadingWnd();
		void HideLoading(object root);
		void ShowLoading(string message);
		void ShowLoadingWnd(string message);
		void ShowLoadingWnd(Loading loading);
		void ShowLoading(object root, string message);
		void ShowLoading(object root, string message, Size size);
		void Confirm(string msg, Confirmed confirmedEvent);
		void ConfirmWnd(string msg, Confirmed confirmedEvent);
		void ConfirmWnd(string title, string msg, Confirmed confirmedEvent);
		void Confirm(object root, string msg, Confirmed confirmedEvent);
		void Confirm(string title, string msg, Confirmed confirmedEvent);
	}
}
