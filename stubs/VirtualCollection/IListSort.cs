// Stand-in for the VirtualCollection library: only the sort contract that
// Evtador.Controls.Sort.PageListViewBehavior calls on a ListView's ItemsSource.
// The caller of Evtador.Controls hands in the collection that implements it.
namespace VirtualCollection
{
    public interface IListSort
    {
        void OrderBy(string propertyName, bool ascending);
    }
}
