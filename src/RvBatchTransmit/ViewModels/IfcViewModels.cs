/*
 * Three bindable holders of the data that goes into an IFC export: the file header, the address
 * and the classification. Each setter stores the value and then raises PropertyChanged with the
 * property's own name, so a bound form shows the new value. The header can take its application
 * fields from the running Revit application. The address keeps a list of purpose items together
 * with a WPF collection view over that list. The parameterless constructors leave every field
 * null, which lets XmlSerializer create these classes. XmlIgnore keeps the serializer away from
 * PurposeView, which is typed as an interface.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Xml.Serialization;
using Autodesk.Revit.ApplicationServices;
using RvBatchTransmit.DataModels;

namespace RvBatchTransmit.ViewModels
{
    // The IFC file header written into the model before an IFC export
    [Obfuscation(Exclude = true)]
    public class IfcHeaderViewModel : ViewModelBase
    {
        private string _fileDescription;
        private string _authorFirstName;
        private string _authorLastName;
        private string _organization;
        private string _authorization;
        private string _applicationName;
        private string _versionNumber;

        /// <summary>
        /// The setter raises a change notice on every assignment, even when the new value equals
        /// the old one.
        /// </summary>
        public string FileDescription { get => _fileDescription; set { _fileDescription = value; OnPropertyChanged(nameof(FileDescription)); } }
        public string AuthorFirstName { get => _authorFirstName; set { _authorFirstName = value; OnPropertyChanged(nameof(AuthorFirstName)); } }
        public string AuthorLastName { get => _authorLastName; set { _authorLastName = value; OnPropertyChanged(nameof(AuthorLastName)); } }
        public string Organization { get => _organization; set { _organization = value; OnPropertyChanged(nameof(Organization)); } }
        public string Authorization { get => _authorization; set { _authorization = value; OnPropertyChanged(nameof(Authorization)); } }
        public string ApplicationName { get => _applicationName; set { _applicationName = value; OnPropertyChanged(nameof(ApplicationName)); } }
        public string VersionNumber { get => _versionNumber; set { _versionNumber = value; OnPropertyChanged(nameof(VersionNumber)); } }

        public IfcHeaderViewModel()
        {
        }
        /// <summary>
        /// Only the two application fields are filled: ApplicationName comes from VersionName and
        /// VersionNumber from VersionBuild. The description, the author, the organization and the
        /// authorization stay null until they are set.
        /// </summary>
        public IfcHeaderViewModel(ControlledApplication controlledApp)
        {
            ApplicationName = controlledApp.VersionName;
            VersionNumber = controlledApp.VersionBuild;
        }
    }

    // The IFC address written into the model before an IFC export
    [Obfuscation(Exclude = true)]
    public class IfcAddressViewModel : ViewModelBase
    {
        private ObservableCollection<IfcPurposeItem> _purposeCollection;
        private ICollectionView _purposeView;
        private string _description;
        private string _addressLine1;
        private string _addressLine2;
        private string _townOrCity;
        private string _regionOrState;
        private string _postalCode;
        private string _country;

        public ObservableCollection<IfcPurposeItem> PurposeCollection { get => _purposeCollection; set { _purposeCollection = value; OnPropertyChanged(nameof(PurposeCollection)); } }
        /// <summary>
        /// Worked out on each read rather than stored: it gives the first item with IsSelected set,
        /// or null when no item is selected or PurposeCollection is null. Nothing in this class
        /// raises PropertyChanged for SelectedPurpose.
        /// </summary>
        public IfcPurposeItem SelectedPurpose => PurposeCollection?.FirstOrDefault(x => x.IsSelected);
        public string Description { get => _description; set { _description = value; OnPropertyChanged(nameof(Description)); } }
        public string AddressLine1 { get => _addressLine1; set { _addressLine1 = value; OnPropertyChanged(nameof(AddressLine1)); } }
        public string AddressLine2 { get => _addressLine2; set { _addressLine2 = value; OnPropertyChanged(nameof(AddressLine2)); } }
        public string TownOrCity { get => _townOrCity; set { _townOrCity = value; OnPropertyChanged(nameof(TownOrCity)); } }
        public string RegionOrState { get => _regionOrState; set { _regionOrState = value; OnPropertyChanged(nameof(RegionOrState)); } }
        public string PostalCode { get => _postalCode; set { _postalCode = value; OnPropertyChanged(nameof(PostalCode)); } }
        public string Country { get => _country; set { _country = value; OnPropertyChanged(nameof(Country)); } }

        [XmlIgnore]
        public ICollectionView PurposeView { get => _purposeView; set { _purposeView = value; OnPropertyChanged(nameof(PurposeView)); } }

        public IfcAddressViewModel()
        {
        }
        public IfcAddressViewModel(ObservableCollection<IfcPurposeItem> _data)
        {
            BindToView(_data);
        }

        /// <summary>
        /// Stores the list, then takes WPF's default view of that same list. Any other binding to
        /// this list gets the same view, so sorting, filtering or a current-item move made through
        /// PurposeView affects those bindings too.
        /// </summary>
        public void BindToView(ObservableCollection<IfcPurposeItem> _data)
        {
            PurposeCollection = _data;

            // This writes the backing field directly, so no change notice for PurposeView is
            // raised here, unlike the PurposeCollection assignment above.
            _purposeView = CollectionViewSource.GetDefaultView(_data);
        }
    }

    // The IFC classification written into the model before an IFC export
    [Obfuscation(Exclude = true)]
    public class IfcClassificationViewModel : ViewModelBase
    {
        /// <summary>
        /// Plain bindable values with no constructor logic. EditionDate is held as a string, so no
        /// date format is checked.
        /// </summary>
        private string _name;
        private string _source;
        private string _edition;
        private string _editionDate;
        private string _location;

        public string Name { get => _name; set { _name = value; OnPropertyChanged(nameof(Name)); } }
        public string Source { get => _source; set { _source = value; OnPropertyChanged(nameof(Source)); } }
        public string Edition { get => _edition; set { _edition = value; OnPropertyChanged(nameof(Edition)); } }
        public string EditionDate { get => _editionDate; set { _editionDate = value; OnPropertyChanged(nameof(EditionDate)); } }
        public string Location { get => _location; set { _location = value; OnPropertyChanged(nameof(Location)); } }
    }
}
