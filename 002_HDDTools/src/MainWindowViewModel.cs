using System.Collections.ObjectModel;

namespace HDD_Tools
{
    /// <summary>
    /// The main window's DataContext: the search results and the export queue.
    /// </summary>
    public class MainWindowViewModel : ObservableObject
    {
        private ObservableCollection<EvtItem> videoList = new ObservableCollection<EvtItem>();
        private ObservableCollection<ExportItem> exportList = new ObservableCollection<ExportItem>();
        private bool isVisiblity;

        public ObservableCollection<EvtItem> VideoList
        {
            get { return this.videoList; }
            set { this.Set(ref this.videoList, value); }
        }

        public ObservableCollection<ExportItem> ExportList
        {
            get { return this.exportList; }
            set { this.Set(ref this.exportList, value); }
        }

        /// <summary>
        /// True while a recorder disk is there and no export is running.
        /// </summary>
        public bool IsVisiblity
        {
            get { return this.isVisiblity; }
            set { this.Set(ref this.isVisiblity, value); }
        }
    }
}
