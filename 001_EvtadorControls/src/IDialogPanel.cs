/*
 * Contract for a panel whose title and content can be read and set.
 */
namespace Evtador.Controls
{
	public interface IDialogPanel
	{
		string Title
		{
			get;
			set;
		}
		object Content
		{
			get;
			set;
		}
	}
}
