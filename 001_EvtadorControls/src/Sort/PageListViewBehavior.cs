/*
 * Adds header-click sorting to a ListView through attached properties. Setting CanHeaderSort on a
 * ListView hooks or unhooks its bubbled button clicks. A click on a GridViewColumnHeader whose
 * column has a SortField and SortEnable true does three things: it picks the direction, puts a
 * ListSortDecorator adorner on that header, and asks the items source, if it is an IListSort, to
 * reorder by that field. The last sorted header and its adorner are kept per ListView in the
 * read-only SortInfo property, which carries that state from one click to the next.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using VirtualCollection;

namespace Evtador.Controls.Sort
{
    public class PageListViewBehavior
    {
        /// <summary>
        /// The dependency property for the SortEnable property.
        /// </summary>
        public static readonly DependencyProperty SortEnableProperty =
            DependencyProperty.RegisterAttached(
            "SortEnable",
            typeof(bool),
            typeof(PageListViewBehavior),
            new PropertyMetadata(true));

        /// <summary>
        /// SortEnable 属性
        /// </summary>
        public static bool GetSortEnable(DependencyObject obj)
        {
            // Read from the column, not the ListView. The default is true, so a column sorts as
            // soon as it has a SortField.
            return (bool)obj.GetValue(SortEnableProperty);
        }

        /// <summary>
        /// SortEnable 属性
        /// </summary>
        public static void SetSortEnable(DependencyObject obj, bool value)
        {
            obj.SetValue(SortEnableProperty, value);
        }

        /// <summary>
        /// The dependency property for the CanHeaderSort property.
        /// </summary>
        public static readonly DependencyProperty CanHeaderSortProperty =
            DependencyProperty.RegisterAttached(
            "CanHeaderSort",
            typeof(bool),
            typeof(PageListViewBehavior),
            new UIPropertyMetadata(OnCanHeaderSortPropertyChanged));

        /// <summary>
        /// CanHeaderSort 属性
        /// </summary>
        public static bool GetCanHeaderSort(DependencyObject obj)
        {
            // No default is given, so it reads false until set; only an actual change runs
            // OnCanHeaderSortPropertyChanged.
            return (bool)obj.GetValue(CanHeaderSortProperty);
        }

        /// <summary>
        /// CanHeaderSort 属性
        /// </summary>
        public static void SetCanHeaderSort(DependencyObject obj, bool value)
        {
            obj.SetValue(CanHeaderSortProperty, value);
        }

        /// <summary>
        /// The dependency property for the SortInfo property.
        /// </summary>
        internal static readonly DependencyPropertyKey SortInfoProperty =
            DependencyProperty.RegisterAttachedReadOnly(
            "SortInfo",
            typeof(SortInfo),
            typeof(PageListViewBehavior),
            new PropertyMetadata());

        /// <summary>
        /// SortInfo 属性
        /// </summary>
        public static SortInfo GetSortInfo(DependencyObject obj)
        {
            // The key is internal, so code outside this assembly can only read this value.
            return (SortInfo)obj.GetValue(SortInfoProperty.DependencyProperty);
        }

        internal static void SetSortInfo(DependencyObject obj, SortInfo value)
        {
            obj.SetValue(SortInfoProperty, value);
        }

        /// <summary>
        /// The dependency property for the SortField property.
        /// </summary>
        public static readonly DependencyProperty SortFieldProperty =
            DependencyProperty.RegisterAttached(
            "SortField",
            typeof(string),
            typeof(PageListViewBehavior));

        /// <summary>
        /// SortField 属性
        /// </summary>
        public static string GetSortField(DependencyObject obj)
        {
            // Set on each GridViewColumn. It is the name handed to OrderBy, and a column without
            // one never sorts.
            return (string)obj.GetValue(SortFieldProperty);
        }

        /// <summary>
        /// SortField 属性
        /// </summary>
        public static void SetSortField(DependencyObject obj, string value)
        {
            obj.SetValue(SortFieldProperty, value);
        }


        private static void OnCanHeaderSortPropertyChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var listview = sender as ListView;
            if (listview == null)
            {
                // The exception is thrown by the property change itself, so setting CanHeaderSort
                // on any other element fails at that point.
                throw new InvalidOperationException(
                    "CanHeaderSort Property can only be set on a ListView");
            }

            if ((bool)e.NewValue)
            {
                // Clicks are caught as they bubble up from the header buttons inside the ListView.
                listview.AddHandler(
                    ButtonBase.ClickEvent, new RoutedEventHandler(OnListViewHeaderClick));
            }
            else
            {
                // A new delegate to the same static method compares equal, so this removes the
                // handler added above.
                listview.RemoveHandler(
                    ButtonBase.ClickEvent, new RoutedEventHandler(OnListViewHeaderClick));
            }
        }

        private static void OnListViewHeaderClick(object sender, RoutedEventArgs e)
        {
            // Each check below returns without sorting. The items source must implement IListSort,
            // and the click must come from a column header that has a column. That column also
            // needs a SortField and SortEnable set to true.
            var listview = e.Source as ListView;
            if (listview == null)
            {
                return;
            }

            var coll = listview.ItemsSource as IListSort;
            if (coll == null)
            {
                return;
            }

            var clickedHeader = e.OriginalSource as GridViewColumnHeader;
            if (clickedHeader == null || clickedHeader.Column == null)
            {
                return;
            }

            string sortField = clickedHeader.Column.GetValue(SortFieldProperty) as string;
            if (string.IsNullOrEmpty(sortField))
            {
                return;
            }

            bool canSort = (bool)clickedHeader.Column.GetValue(SortEnableProperty);
            if (!canSort)
            {
                return;
            }

            // The previous adorner is taken off its header first. On the first sort no SortInfo
            // exists yet, so a new one is made.
            var info = listview.GetValue(SortInfoProperty.DependencyProperty) as SortInfo;
            if (info != null)
            {
                AdornerLayer.GetAdornerLayer(info.LastSortColumn)
                            .Remove(info.CurrentAdorner);
            }
            else
            {
                info = new SortInfo();
            }

            // Clicking the same header again flips the direction of the existing decorator, while
            // another header gets a new decorator. Example: clicking Name, Name, then Age gives a
            // new adorner on Name, that same adorner flipped, and then a new adorner on Age with
            // Name's removed.
            if (info.LastSortColumn == clickedHeader)
            {
                if (info.CurrentAdorner == null)
                {
                    return;
                }

                var sorted = info.CurrentAdorner.Child as ListSortDecorator;
                sorted.SortDirection =
                    sorted.SortDirection
                    == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }
            else
            {
                info.CurrentAdorner = new UIElementAdorner(
                    clickedHeader,
                    new ListSortDecorator());
                info.LastSortColumn = clickedHeader;
            }

            // Storing info matters on the first click, when it has just been created; on later
            // clicks it is the same object.
            listview.SetValue(SortInfoProperty, info);

            // The adorner is added back on the clicked header, which is how a flipped adorner
            // reappears after the removal above.
            AdornerLayer.GetAdornerLayer(clickedHeader)
                        .Add(info.CurrentAdorner);


            SortDescription description = new SortDescription
            {
                Direction = (info.CurrentAdorner.Child as ListSortDecorator).SortDirection,
                PropertyName = sortField
            };

            // Only the field name and a flag reach the collection: true for Ascending, false for
            // Descending.
            coll.OrderBy(description.PropertyName, description.Direction == ListSortDirection.Ascending);
        }
    }
}
