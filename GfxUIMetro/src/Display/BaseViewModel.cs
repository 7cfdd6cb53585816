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
        /// <param name="imagesource">Image Source</param>
        protected virtual void NotifyPropertyChanged(string imagesource)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(imagesource));
            }
        }
    }
}
