/*
 * Contract for confirmations: write-only title and message, plus the outcome event.
 */
namespace Evtador.Controls
{
	public interface IConfirm
	{
		string Title
		{
			set;
		}
		string Message
		{
			set;
		}
		event Confirmed Confirmed;
	}
}
