/*
 * Base for the settings groups: it owns the PropertyChanged event and a helper that raises it with
 * a property name whenever a handler is attached.
 */
using System.ComponentModel;

namespace MPO_Editor.Model.Settings
{
    public abstract class BaseSettings : INotifyPropertyChanged
    {

        protected BaseSettings() { }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
