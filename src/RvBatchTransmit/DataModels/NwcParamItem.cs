/*
 * Pairs an integer id and a name with a selection flag that notifies bound views when it changes.
 */
using System.Reflection;

namespace RvBatchTransmit.DataModels
{
    [Obfuscation(Exclude = true)]
    public class NwcParamItem : ObservableItemBase
    {
        /// <summary>
        /// This is a public field, so writing it directly skips the notification that IsSelected
        /// raises.
        /// </summary>
        public bool _isSelected;
        public int Id { get; set; }
        public string Name { get; set; }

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
