using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
namespace Evtador.Controls
{
	/// <summary>
	/// An attached property that stops column headers being dragged narrower than a threshold.
	/// </summary>
	public class ListViewExt
	{
		public static readonly DependencyProperty HeaderMinWidthProperty = DependencyProperty.RegisterAttached("HeaderMinWidth", typeof(double), typeof(ListViewExt), new UIPropertyMetadata(new PropertyChangedCallback(ListViewExt.OnHeaderMinWidthPropertyChanged)));
		public static double GetHeaderMinWidth(DependencyObject obj)
		{
			return (double)obj.GetValue(ListViewExt.HeaderMinWidthProperty);
		}
		public static void SetHeaderMinWidth(DependencyObject obj, double value)
		{
			obj.SetValue(ListViewExt.HeaderMinWidthProperty, value);
		}
		private static void OnHeaderMinWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// The handler is hooked only when the property is set on a GridViewHeaderRowPresenter;
			// the handler reads the value from that presenter.
			GridViewHeaderRowPresenter gridViewHeaderRowPresenter = sender as GridViewHeaderRowPresenter;
			if (gridViewHeaderRowPresenter != null)
			{
				// Removing before adding keeps the handler attached once when the property changes
				// more than once.
				gridViewHeaderRowPresenter.PreviewMouseMove -= new MouseEventHandler(ListViewExt.Header_PreviewMouseMove);
				gridViewHeaderRowPresenter.PreviewMouseMove += new MouseEventHandler(ListViewExt.Header_PreviewMouseMove);
			}
		}
		private static void ListView_Loaded(object sender, RoutedEventArgs e)
		{
			ListView listView = (ListView)sender;
			listView.Loaded -= new RoutedEventHandler(ListViewExt.ListView_Loaded);
			GridViewHeaderRowPresenter gridViewHeaderRowPresenter = VisualHelper.FindVisualChild<GridViewHeaderRowPresenter>(listView);
			if (gridViewHeaderRowPresenter != null)
			{
				gridViewHeaderRowPresenter.PreviewMouseMove -= new MouseEventHandler(ListViewExt.Header_PreviewMouseMove);
				gridViewHeaderRowPresenter.PreviewMouseMove += new MouseEventHandler(ListViewExt.Header_PreviewMouseMove);
			}
		}
		private static void Header_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// This reacts only while the left button drags a header's resize thumb.
			if (e.LeftButton == MouseButtonState.Pressed && e.OriginalSource is Thumb)
			{
				Thumb thumb = (Thumb)e.OriginalSource;
				// The thumb's parent is the column header whose width is checked.
				FrameworkElement header = (FrameworkElement)thumb.Parent;
				Point position = e.GetPosition(header);
				Point lastPosition = default(Point);
				// Tag holds the last pointer position; on the first move it is (0,0).
				if (thumb.Tag != null)
				{
					lastPosition = (Point)thumb.Tag;
				}
				// At HeaderMinWidth pixels wide or less, moving left or staying put is blocked;
				// moving right is still allowed. For example, with 50, at width 48, a move from
				// X=40 to X=38 is swallowed.
				if (header.ActualWidth <= GetHeaderMinWidth((DependencyObject)sender) && position.X <= lastPosition.X)
				{
					e.Handled = true;
					return;
				}
				// The position is stored only when a move is allowed, so blocked moves are always
				// compared with the last allowed point.
				thumb.Tag = position;
			}
		}
	}
}
