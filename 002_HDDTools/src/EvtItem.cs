/*
 * Holds one recording found by a search, as a row of the result list. Only IsSelected raises
 * PropertyChanged, through ObservableObject.Set, so bindings follow later changes to it alone.
 */
using System;

namespace HDD_Tools
{
    /// <summary>
    /// A row of the search result list.
    /// </summary>
    public class EvtItem : ObservableObject
    {
        private bool isSelected;

        public int ID { get; set; }
        public int FileNo { get; set; }
        public string Channel { get; set; }
        public string Resolution { get; set; }
        public string Type { get; set; }
        public DateTime BeginTime { get; set; }
        public string Period { get; set; }
        public string FileSize { get; set; }
        /// <summary>
        /// Where the recording lies on the disk, kept for opening its stream.
        /// </summary>
        public LocalInfo Info { get; set; }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.Set(ref this.isSelected, value); }
        }
    }
}
