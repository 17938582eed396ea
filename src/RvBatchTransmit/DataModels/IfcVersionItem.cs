/*
 * Pairs a display name with a Revit IFCVersion value, plus a selection flag that notifies bound
 * views only when its value actually changes.
 */
using Autodesk.Revit.DB;
using System.Reflection;

namespace RvBatchTransmit.DataModels
{
    [Obfuscation(Exclude = true)]
    public class IfcVersionItem : ObservableItemBase
    {
        private bool _isSelected;
        public string Name { get; set; }
        public IFCVersion Version { get; set; }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
    }
}
