/*
 * Holds the batch's local and cloud file lists for the window and keeps a live count of the
 * checked cloud models. The second constructor stores the caller's collections as given, so the
 * caller and the window work on the same lists. RegisterCloudFileCheckedStates has to be called
 * after CloudModels is set or refilled, because only the items hooked at that time report their
 * check changes. The parameterless constructor leaves both collections null, and
 * CheckedCloudModelCount needs CloudModels to be set before it is read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using RvBatchTransmit.DataModels;

namespace RvBatchTransmit.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class FileViewModel : ViewModelBase
    {
        private FileItem _selectedSiteFile;

        // The local models of the batch
        public ObservableCollection<FileItem> FileCollection { get; set; }

        // The cloud models found in the local cache
        public ObservableCollection<FileItem> CloudModels { get; set; }

        // The master site file, exported first
        public FileItem SelectedSiteFile
        {
            get => _selectedSiteFile;
            set
            {
                _selectedSiteFile = value;
                OnPropertyChanged(nameof(SelectedSiteFile));
            }
        }

        public int CheckedCloudModelCount => CloudModels.Count(x => x.IsChecked);

        public FileViewModel()
        {
        }
        public FileViewModel(ObservableCollection<FileItem> fileData, ObservableCollection<FileItem> cloudFilesData)
        {
            FileCollection = fileData;
            CloudModels = cloudFilesData;
        }

        public void RegisterCloudFileCheckedStates()
        {
            foreach (FileItem item in CloudModels)
            {
                // Unhooking first means a repeated call leaves one handler per item, not two, so
                // each check raises one count change.
                item.PropertyChanged -= OnCloudModelChanged;
                item.PropertyChanged += OnCloudModelChanged;
            }
            OnPropertyChanged(nameof(CheckedCloudModelCount));
        }

        private void OnCloudModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FileItem.IsChecked)) OnPropertyChanged(nameof(CheckedCloudModelCount));
        }
    }
}
