using System.ComponentModel;

namespace GfxUIMetro.Display
{
    /// <summary>
    /// Base class for INotifyPropertyChanged Support
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// The <see cref="PropertyChanged"/> event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the proper events signaling changes to properties
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
