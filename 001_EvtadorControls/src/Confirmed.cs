/*
 * Callback signature that receives the outcome of a confirmation.
 */
namespace Evtador.Controls
{
	public delegate void Confirmed(ConfirmStatus status);
}
