using System.ComponentModel;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Settings;

namespace MPO_Editor.Model.Home
{
    /// <summary>
    /// A folder in the Home window's favourite lists. The last entry of the list is the unique add
    /// icon item.
    /// </summary>
    public class FavoriteFolder : INotifyPropertyChanged
    {
        public FavoriteFolder(string fullName, bool isUniqueAddIcon)
        {
            FullName = fullName;
            IsUniqueAddIcon = isUniqueAddIcon;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string FullName { get; private set; }

        public bool IsUniqueAddIcon { get; private set; }

        // Read from the settings on every access, so the item templates can bind it.
        public bool ShowReference
        {
            get { return ServiceManager.Resolve<ISettingsService>().Settings.AdvancedSettings.ShowReference; }
        }

        /// <summary>
        /// Makes the templates read ShowReference again after the setting changed.
        /// </summary>
        public void RaiseShowReferenceChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowReference)));
        }
    }
}
