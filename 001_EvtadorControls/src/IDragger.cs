/*
 * Contract with two BindMove overloads, one taking a trigger part and a move part.
 */
namespace Evtador.Controls
{
	public interface IDragger
	{
		void BindMove();
		void BindMove(object triggerPart, object movePart);
	}
}
