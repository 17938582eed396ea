/*
 * Holds one model file's name, local, cloud and temp paths, size and project and model identifiers
 * as a bindable item, with change notification for its selection and check state.
 */
using System.Reflection;

namespace RvBatchTransmit.DataModels
{
    [Obfuscation(Exclude = true)]
    public class FileItem : ObservableItemBase
    {
        private bool _isSelected;
        private bool _isChecked;
        public string Name { get; set; }
        public string LocalPath { get; set; }
        public string CloudPath { get; set; }
        public bool IsCloudModel { get; set; }
        public bool IsSiteFile { get; set; }
        public string TempPath { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Size and SizeInMB are separate auto-properties, and nothing here derives one from the
        /// other, so whoever fills the item sets both.
        /// </summary>
        public double SizeInMB { get; set; }

        public string ProjectGuid { get; set; }
        public string ModelGuid { get; set; }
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
        public bool IsChecked
        {
            get => _isChecked;
            // Unlike IsSelected, this setter raises PropertyChanged on every assignment, even when
            // the value is unchanged.
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }
    }
}
