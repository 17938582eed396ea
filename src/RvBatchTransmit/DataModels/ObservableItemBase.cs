/*
 * Base for bindable items: a subclass calls OnPropertyChanged with a property's name after
 * changing it, so bound views read that property again.
 */
using System.ComponentModel;
using System.Reflection;

namespace RvBatchTransmit.DataModels
{
    [Obfuscation(Exclude = true)]
    public abstract class ObservableItemBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
