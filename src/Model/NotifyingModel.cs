/*
 * Gives models one Set helper that stores a property's new value and raises PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace zenlavio.Model
{
    /// <summary>
    /// Raises PropertyChanged for the properties the windows show.
    /// </summary>
    public abstract class NotifyingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so a setter passes
        /// only the field and value. The event fires even when the value is unchanged.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
