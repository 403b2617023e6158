/*
 * A templated control that holds only a SortDirection dependency property, which a style keyed by
 * this type can use to draw the sort state; until it is set, it reads Ascending, the enum's
 * default.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
namespace Evtador.Controls.Sort
{
	public class ListSortDecorator : Control
	{
		public static readonly DependencyProperty SortDirectionProperty =
			DependencyProperty.Register("SortDirection", typeof(ListSortDirection), typeof(ListSortDecorator));
		static ListSortDecorator()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ListSortDecorator),
			                                                          new FrameworkPropertyMetadata(typeof(ListSortDecorator)));
		}
		public ListSortDirection SortDirection
		{
			get { return (ListSortDirection)GetValue(SortDirectionProperty); }
			set { SetValue(SortDirectionProperty, value); }
		}
	}
}
