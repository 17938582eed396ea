/*
 * Pairs a display name with a Revit ViewType and a checked flag. The flag raises PropertyChanged
 * only when the new value differs, so setting the same value again notifies no one.
 */
using Autodesk.Revit.DB;
using System.Reflection;

namespace RvBatchTransmit.DataModels
{
    [Obfuscation(Exclude = true)]
    public class ViewTypeItem: ObservableItemBase
    {
        private bool _isChecked;
        public string Name { get; set; }
        public ViewType Type { get; set; }
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }
    }
}
