/*
 * Backs the view-keeping settings: a flag for keeping views placed on sheets, a text of view
 * names, and a list of view types shown through a collection view sorted by name. BindToView
 * stores the list and builds the sorted view over it. The data constructor calls BindToView, while
 * the parameterless one leaves the list and view null. TypeView is marked XmlIgnore, so
 * XmlSerializer neither writes nor restores it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Data;
using System.Xml.Serialization;
using RvBatchTransmit.DataModels;

namespace RvBatchTransmit.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class ViewsToKeepViewModel : ViewModelBase
    {
        private bool _keepViewsOnSheets;
        private string _viewNamesToKeep;

        private ObservableCollection<ViewTypeItem> _vTypeCollection;
        private ViewTypeItem _selectedType;
        private ICollectionView _typeView;

        public bool KeepViewsOnSheets
        {
            get => _keepViewsOnSheets;
            set
            {
                if (value != _keepViewsOnSheets)
                {
                    _keepViewsOnSheets = value;
                    OnPropertyChanged(nameof(KeepViewsOnSheets));
                }
            }
        }
        public string ViewNamesToKeep
        {
            get => _viewNamesToKeep;
            set
            {
                _viewNamesToKeep = value;
                OnPropertyChanged(nameof(ViewNamesToKeep));
            }
        }

        public ObservableCollection<ViewTypeItem> ViewTypeCollection
        {
            get => _vTypeCollection;
            set
            {
                if (value != _vTypeCollection)
                {
                    _vTypeCollection = value;
                    OnPropertyChanged(nameof(ViewTypeCollection));
                }
            }
        }
        public ViewTypeItem SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                OnPropertyChanged(nameof(SelectedType));
            }
        }

        [XmlIgnore]
        public ICollectionView TypeView
        {
            get => _typeView;
            set
            {
                if (value != _typeView)
                {
                    _typeView = value;
                    OnPropertyChanged(nameof(TypeView));
                }
            }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. This one leaves
        /// ViewTypeCollection and TypeView null until BindToView runs.
        /// </summary>
        public ViewsToKeepViewModel()
        {
        }
        public ViewsToKeepViewModel(ObservableCollection<ViewTypeItem> _data)
        {
            BindToView(_data);
        }

        public void BindToView(ObservableCollection<ViewTypeItem> _data)
        {
            // This assignment goes through the property, so bound controls are told about the new
            // list. The _typeView field below is set directly and raises no TypeView notification.
            ViewTypeCollection = _data;

            // GetDefaultView returns the shared default view for this collection. Sorting that
            // view ascending by Name reorders what bound list controls display without reordering
            // the collection itself. Each call adds one more sort description to that shared view.
            _typeView = CollectionViewSource.GetDefaultView(_data);
            _typeView.SortDescriptions.Add(new SortDescription(nameof(ViewTypeItem.Name), ListSortDirection.Ascending));
        }
    }
}
