/*
 * Base class that lets subclasses raise PropertyChanged for a named property; OnPropertyChanged
 * does nothing when no handler is attached.
 */
using System.ComponentModel;

namespace Alnofen.Helper
{
    public class ObservableProperty : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
