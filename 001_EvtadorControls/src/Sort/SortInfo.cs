/*
 * Holds the last sorted column header and its current adorner.
 */
using System.Windows.Controls;
namespace Evtador.Controls.Sort
{
	public class SortInfo
	{
		public GridViewColumnHeader LastSortColumn
		{
			get;
			set;
		}
		public UIElementAdorner CurrentAdorner
		{
			get;
			set;
		}
	}
}
