/*
 * Gives derived rows a Set helper that stores a property's new value and raises PropertyChanged
 * under the caller's name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace HDD_Tools
{
    /// <summary>
    /// Raises PropertyChanged for the properties that the lists show while threads change them.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values, by T's default comparer, change nothing and raise no event.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            // The handler is read into a local once, so an unsubscribe between the check and the
            // call cannot leave a null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
