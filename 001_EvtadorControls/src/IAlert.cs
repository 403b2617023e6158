/*
 * Contract for alerts that expose a routed Closed event.
 */
using System.Windows;
namespace Evtador.Controls
{
	public interface IAlert
	{
		event RoutedEventHandler Closed;
	}
}
