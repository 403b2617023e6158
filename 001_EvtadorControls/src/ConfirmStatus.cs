/*
 * Outcomes a confirmation reports: closed, confirmed, or canceled.
 */
namespace Evtador.Controls
{
	public enum ConfirmStatus
	{
		Closed = 0,
		Confirmed = 1,
		Canceled = 2
	}
}
