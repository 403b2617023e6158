/*
 * Holds one recording in the export queue. IsSelected and State go through ObservableObject.Set,
 * so their changes reach the list's bindings, while setting an equal value raises nothing.
 */
using System;

namespace HDD_Tools
{
    /// <summary>
    /// A row of the export queue; the export thread changes IsSelected and State.
    /// </summary>
    public class ExportItem : ObservableObject
    {
        private bool isSelected;
        private string state;

        public int ID { get; set; }
        public DateTime BeginTime { get; set; }
        public string Channel { get; set; }
        public string FileSize { get; set; }
        public string Type { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Where the recording lies on the disk, in the form a stream open asks for.
        /// </summary>
        public LocalInfo Info { get; set; }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.Set(ref this.isSelected, value); }
        }

        public string State
        {
            get { return this.state; }
            set { this.Set(ref this.state, value); }
        }
    }
}
