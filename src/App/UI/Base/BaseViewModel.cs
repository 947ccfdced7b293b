/*
 * Base for view models: links back to a model, requires an InitializeViewModel step, and raises
 * PropertyChanged for a named property when there are subscribers.
 */
using System.ComponentModel;

namespace Plugin.App.UI.Base
{
    internal abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BaseModel Model { get; set; }

        public abstract void InitializeViewModel();

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
