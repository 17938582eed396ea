/*
 * Holds every option of the batch transmit dialog: failure handling, the RVT clean-up and save
 * settings, and separate NWC, IFC and DWG export groups, each with its own folder, prefix, suffix,
 * separator, view choice and name-field count. Each property stores into a private field and calls
 * the base class's OnPropertyChanged, and the constructor sets all defaults through those setters.
 * A list choice is split into an XmlIgnore collection, built by the constructor from an enum or a
 * static table, and an int index into it. The IFC version default needs GetIfcVersions to run
 * before its static index is read.
 */
using Autodesk.Revit.DB;
using RvBatchTransmit.Components;
using RvBatchTransmit.Components.Enums;
using RvBatchTransmit.DataModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace RvBatchTransmit.ViewModels
{
    /// <summary>
    /// Options model for the batch dialog. Apart from the setters, its logic sits in the
    /// constructor and the four static list builders at the end. To add an option, add a field and
    /// a notifying property, plus a constructor line if the option must start at something other
    /// than false, 0 or null. When XmlSerializer reads this type, it first runs the public
    /// parameterless constructor, so options missing from the XML keep the constructor defaults.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Position of IFC2007 in the list that GetIfcVersions builds. The field is static and
        /// written only as a side effect of that method, so it is correct only after GetIfcVersions
        /// has run. If IFC2007 never reaches the list, the field keeps its previous value, which
        /// starts at 0. All instances share it.
        /// </summary>
        private static int ifcVersionIndex;
        /// <summary>
        /// Failure-handling options. The constructor turns on only _dismissWarnings; _dismissErrors
        /// and _allowDeletion keep the bool default false, and _failureSuppressionMessage stays
        /// null until something assigns it.
        /// </summary>
        private bool _dismissWarnings;
        private bool _dismissErrors;
        private string _failureSuppressionMessage;
        private bool _allowDeletion;
        /// <summary>
        /// Starts at 10 from the constructor; the setter stores any int, zero or negative included,
        /// with no range check.
        /// </summary>
        private int _maxErrorCount;
        /// <summary>
        /// The constructor sets _rvtRequired to true unconditionally, so RVT output is on for a new
        /// instance. IFC and DWG output start off, and NWC output depends on the exporter check.
        /// </summary>
        private bool _rvtRequired;
        private bool _overwriteRvtFile;
        /// <summary>
        /// Purge and delete flags for the RVT output. The constructor sets all fifteen fields from
        /// purgeUnplacedRooms through purgeWipViews to true, so a new instance starts with every
        /// one switched on.
        /// </summary>
        private bool purgeUnplacedRooms;
        private bool purgeUnplacedAreas;
        private bool purgeHiddenElems;
        private bool deleteSecondaryOptions;
        private bool purgeScopeboxes;
        private bool clearHiddenWorksets;
        private bool purgeAreaPlans;
        private bool purgeViewTemplates;
        private bool purgeViewFilters;
        private bool purgeEmptyDraftingViews;
        private bool purgeDraftingViews;
        private bool purgeSectionViews;
        private bool purgeCopiedViews;
        private bool purge3dViews;
        private bool purgeWipViews;
        /// <summary>
        /// rvtPhaseName has no default and starts null. rvtViewName and coordViewName get their
        /// text from two different PropertyKeys calls in the constructor.
        /// </summary>
        private string rvtPhaseName;
        private string rvtViewName;
        private string coordViewName;
        /// <summary>
        /// setStartingView and rvtClearIsTransmitted are never assigned by the constructor and
        /// start false, while createCoordView is set true.
        /// </summary>
        private bool setStartingView;
        private bool createCoordView;
        private bool rvtClearIsTransmitted;
        /// <summary>
        /// Parts of the RVT output name and location. Only the folder and separator get constructor
        /// defaults; _rvtPrefix and _rvtSuffix stay null, so any code that joins them into a file
        /// name receives null unless the user fills them in.
        /// </summary>
        private string _rvtFolder;
        private string _rvtPrefix;
        private string _rvtSuffix;
        private string _rvtSeparator;
        /// <summary>
        /// Of the three don't-load flags, the constructor sets the RVT-link and CAD-link ones to
        /// true and leaves _rvtDontLoadWorksets false.
        /// </summary>
        private bool _rvtDontLoadWorksets;
        private bool _rvtDontLoadRvtLinks;
        private bool _rvtDontLoadCadLinks;
        /// <summary>
        /// _rvtNameFieldCount starts at 100, the same value the constructor gives the NWC, IFC and
        /// DWG counts, and _rvtBackUpCount starts at 3.
        /// </summary>
        private int _rvtNameFieldCount;
        private int _rvtBackUpCount;
        /// <summary>
        /// The constructor sets point cloud, 2D CAD, RVT link and CAD link deletion all true, and
        /// leaves _rvtDisableWorksets false.
        /// </summary>
        private bool _rvtDisableWorksets;
        private bool _rvtDeletePointCloud;
        private bool _rvtDelete2dCad;
        private bool _rvtDeleteRvtLinks;
        private bool _rvtDeleteCadLinks;
        /// <summary>
        /// purgeInvisibleCad and ensureRvtLinkTypeWorkset start true and commonCadWorkset starts
        /// false. The two enum fields that follow are set explicitly to NoChange.
        /// </summary>
        private bool purgeInvisibleCad;
        private bool commonCadWorkset;
        private bool ensureRvtLinkTypeWorkset;
        private RvtRefType rvtLinkType;
        private RvtLinkWorkset rvtLinkWorkset;
        /// <summary>
        /// explodeArrays and commonLevelsGridsWorkset are never set by the constructor and start
        /// false; pinDatumElems starts true.
        /// </summary>
        private bool explodeArrays;
        private bool pinDatumElems;
        private bool commonLevelsGridsWorkset;
        /// <summary>
        /// _rvtCheckFileSize starts true with _rvtMaxFileSize at 350. The limit is a plain int,
        /// with no unit or range applied in this class.
        /// </summary>
        private bool _rvtCheckFileSize;
        private int _rvtMaxFileSize;
        /// <summary>
        /// Compact, purge, view deletion and sheet deletion all start true, with _purgeTimesCount
        /// at 3.
        /// </summary>
        private bool _rvtCompactFile;
        private bool _rvtPurge;
        private int _purgeTimesCount;
        private bool _rvtDeleteViews;
        private bool _rvtDeleteSheets;
        /// <summary>
        /// The open and close methods start as Detached and NoSave, and _forceCloudWorksharing
        /// starts true.
        /// </summary>
        private RvtOpenMethod _rvtOpenMethod;
        private RvtCloseMethod _rvtCloseMethod;
        private bool _forceCloudWorksharing;
        /// <summary>
        /// Navisworks output options. _nwcRequired is not a fixed default: the constructor asks the
        /// Revit API whether the Navisworks exporter is available. _nwcExtraOptions is true only
        /// when the session reports a Revit version above 2019.
        /// </summary>
        private bool _overwriteNwcFile;
        private bool _nwcExtraOptions;
        private bool _nwcRequired;
        /// <summary>
        /// Only the folder and separator get NWC defaults. Prefix, suffix, view name and search
        /// string start null, and the view selection mode and file name type hold the value 0 of
        /// their enums.
        /// </summary>
        private string _nwcFolder;
        private string _nwcPrefix;
        private string _nwcSuffix;
        private string _nwcSeparator;
        private string _nwcViewName;
        private ViewSelectionMode _nwcViewSelectionMode;
        private FileNameType _nwcFileNameType;
        private string _nwcViewSearchString;
        /// <summary>
        /// For NWC, case-sensitive view matching and abort-if-not-found both start false, and
        /// _nwcNameFieldCount starts at 100.
        /// </summary>
        private bool _nwcCaseSensitiveViewName;
        private bool _nwcAbortIfViewNotFound;
        private int _nwcNameFieldCount;
        /// <summary>
        /// Of the conversion flags, only _nwcConvertIDs and _nwcConvertProps are turned on by the
        /// constructor; parts, lights, CAD, links and rooms start false.
        /// </summary>
        private bool _nwcConvertParts;
        private bool _nwcConvertIDs;
        /// <summary>
        /// Each list option is a pair: an ObservableCollection of choices and the int index field
        /// after it. XmlSerializer sees only the index, and the constructor rebuilds the collection
        /// from the enum on every construction.
        /// </summary>
        private ObservableCollection<NavisworksParameters> _nwcParamOptions;
        private int _nwcParamSelectedIndex;
        private bool _nwcConvertProps;
        private bool _nwcConvertLights;
        private bool _nwcConvertCAD;
        private bool _nwcConvertLinks;
        private bool _nwcConvertRooms;
        private ObservableCollection<NavisworksCoordinates> _nwcCoordinates;
        private int _nwcCoordinatesSelectedIndex;
        /// <summary>
        /// _nwcDivideIntoLevels, _nwcExportRooms and _nwcFindMaterials start false, and
        /// _nwcFacetingFactor starts at 1.
        /// </summary>
        private bool _nwcDivideIntoLevels;
        private ObservableCollection<NavisworksExportScope> _nwcScopes;
        private int _nwcScopeSelectedIndex;
        private bool _nwcExportRooms;
        private double _nwcFacetingFactor;
        private bool _nwcFindMaterials;
        /// <summary>
        /// IFC output options. The constructor never sets _ifcRequired, so IFC export starts off,
        /// while _overwriteIfcFile starts true.
        /// </summary>
        private bool _overwriteIfcFile;
        private bool _ifcRequired;
        private string _ifcFolder;
        private string _ifcPrefix;
        private string _ifcSuffix;
        private string _ifcSeparator;
        /// <summary>
        /// As with NWC, the IFC view name and search string start null. Unlike NWC and DWG,
        /// _ifcCaseSensitiveViewName is set true by the constructor.
        /// </summary>
        private string _ifcViewName;
        private ViewSelectionMode _ifcViewSelectionMode;
        private FileNameType _ifcFileNameType;
        private string _ifcViewSearchString;
        private bool _ifcCaseSensitiveViewName;
        private bool _ifcAbortIfViewNotFound;
        private int _ifcNameFieldCount;
        /// <summary>
        /// The version, space boundary, coordinate base and detail level lists come from the static
        /// helpers at the end of the class. Each index is a position in the list its helper
        /// returns, not an enum value.
        /// </summary>
        private ObservableCollection<IfcVersionItem> _ifcVersions;
        private int _ifcVersionSelectedIndex;
        private string _ifPhaseName;
        private ObservableCollection<IfcSpaceBoundLevelItem> _ifcSpaceBoundariesLevels;
        private int _ifSpaceLevelSelectedIndex;
        private ObservableCollection<IfcCoordBaseItem> _ifcCoordBaseTypes;
        private int _ifCoordBaseSelectedIndex;
        /// <summary>
        /// Of the IFC bool options, the constructor turns on only the Revit and common property
        /// sets and family and type name referencing. Every other flag in this group starts false.
        /// </summary>
        private bool _ifcSplitByLevel;
        private bool _ifcIncludeSteelElems;
        private bool _ifcExport2DPlanElems;
        private bool _ifcLinksToSeparateFiles;
        private bool _ifcExportOnlyVisibleElems;
        private bool _ifcExportRoomsIn3DViews;
        private bool _ifcExportRevitPropSets;
        private bool _ifcExportCommonPropSets;
        private bool _ifcExportBaseQuantities;
        private bool _ifcExportSchedulesAsPropSets;
        private bool _ifcFilterSchedulesByName;
        private bool _ifcExportUserPropSets;
        /// <summary>
        /// The property set file path and the mapping table file path start null; this class stores
        /// them as given and never checks that the files exist.
        /// </summary>
        private string _ifcPropSetsFilePath;
        private bool _ifcExportParamMappingTable;
        private string _ifcMappingTableFilePath;
        private ObservableCollection<IfcDetailLevelItem> _ifcDetailLevel;
        private int _ifcDetailLevelSelectedIndex;
        private bool _ifcExportParts;
        private bool _ifcAllowSolidModel;
        private bool _ifcUseActiveViewForGeometry;
        private bool _ifcReferenceFamAndTypeNames;
        private bool _ifcUse2dRoomBoundaries;
        private bool _ifcIncludeIfcSite;
        private bool _ifcStoreGuid;
        private bool _ifcExportBoundingBox;
        private bool _ifcKeepTriangulation;
        private bool _ifcUseTypeNameForIfcType;
        private bool _ifcUseRevitNameAsIfcEntityName;
        /// <summary>
        /// DWG output options. The constructor sets _dwgRequired to false explicitly and
        /// _overwriteDwgFile to true.
        /// </summary>
        private bool _dwgRequired;
        private bool _overwriteDwgFile;
        /// <summary>
        /// Each DWG collection holds every value of its enum in Enum.GetValues order, paired with
        /// the int field after it. In declaration order, the indices start at 0, 0, 4, 1, 1, 0 and
        /// 0.
        /// </summary>
        private ObservableCollection<ExportColorMode> _dwgColourMode;
        private int _dwgColourModeSelectedIndex;
        private bool _dwgExportAreas;
        private ObservableCollection<SolidGeometry> _dwgSolidMode;
        private int _DwgSolidModeSelectedIndex;
        private ObservableCollection<ACADVersion> _dwgFileVersion;
        private int _DwgFileVersionSelectedIndex;
        private ObservableCollection<DwgLayerStandards> _DwgLayerStandards;
        private int _DwgLayerStandardsSelectedIndex;
        private ObservableCollection<LineScaling> _DwgLineScaling;
        private int _DwgLineScalingSelectedIndex;
        private ObservableCollection<PropOverrideMode> _DwgPropOverrideMode;
        private int _DwgPropOverrideModeSelectedIndex;
        private ObservableCollection<ExportUnit> _DwgTargetUnit;
        private int _DwgTargetUnitSelectedIndex;
        /// <summary>
        /// Hide reference plane, hide scope box and shared coordinates all start true.
        /// </summary>
        private bool _DwgHideReferencePlane;
        private bool _DwgHideScopeBox;
        private bool _DwgUseSharedCoordinates;
        /// <summary>
        /// For DWG, the folder, separator and view name get defaults; prefix, suffix and search
        /// string start null. Case-sensitive matching and abort-if-not-found start false.
        /// </summary>
        private string _dwgFolder;
        private string _dwgPrefix;
        private string _dwgSuffix;
        private string _dwgSeparator;
        private string _dwgViewName;
        private ViewSelectionMode _dwgViewSelectionMode;
        private FileNameType _dwgFileNameType;
        private string _dwgViewSearchString;
        private bool _dwgCaseSensitiveViewName;
        private bool _dwgAbortIfViewNotFound;
        private int _dwgNameFieldCount;

        /// <summary>
        /// Like every scalar property in this class, the setter stores the value and raises the
        /// notification on every assignment, even when the value is unchanged. This means the
        /// constructor's default assignments also notify.
        /// </summary>
        public bool DismissWarnings
        {
            get => _dismissWarnings;
            set
            {
                _dismissWarnings = value;
                OnPropertyChanged(nameof(DismissWarnings));
            }
        }
        /// <summary>
        /// TruE  - 抑制错误,FALSE - 不抑制
        /// </summary>
        public bool DismissErrors
        {
            get => _dismissErrors;
            set
            {
                _dismissErrors = value;
                OnPropertyChanged(nameof(DismissErrors));
            }
        }
        /// <summary>
        /// Free text with no default; nothing in this class reads it or builds it from
        /// DismissWarnings or DismissErrors.
        /// </summary>
        public string FailureSuppressionMessage
        {
            get => _failureSuppressionMessage;
            set
            {
                _failureSuppressionMessage = value;
                OnPropertyChanged(nameof(FailureSuppressionMessage));
            }
        }
        /// <summary> 
        /// 允许Revit删除导致掉线工作集的无效元素,正常是要勾选上的
        /// </summary>
        public bool AllowDeletion
        {
            get => _allowDeletion;
            set
            {
                _allowDeletion = value;
                OnPropertyChanged(nameof(AllowDeletion));
            }
        }
        /// <summary>
        /// 单个进程出现X个错误时退出执行
        /// </summary>
        public int MaxErrorCount
        {
            get => _maxErrorCount;
            set
            {
                _maxErrorCount = value;
                OnPropertyChanged(nameof(MaxErrorCount));
            }
        }
        /// <summary>
        /// Together with NwcRequired, IfcRequired and DwgRequired, this flag selects the outputs;
        /// it is the only one of the four that the constructor sets true unconditionally.
        /// </summary>
        public bool RvtRequired
        {
            get => _rvtRequired;
            set
            {
                _rvtRequired = value;
                OnPropertyChanged(nameof(RvtRequired));
            }
        }
        /// <summary>
        /// All four Overwrite…File flags start true, one for each output type.
        /// </summary>
        public bool OverwriteRvtFile
        {
            get => _overwriteRvtFile;
            set
            {
                _overwriteRvtFile = value;
                OnPropertyChanged(nameof(OverwriteRvtFile));
            }
        }
        public bool PurgeUnplacedRooms
        {
            get => purgeUnplacedRooms;
            set
            {
                purgeUnplacedRooms = value;
                OnPropertyChanged(nameof(PurgeUnplacedRooms));
            }
        }
        public bool PurgeUnplacedAreas
        {
            get => purgeUnplacedAreas;
            set
            {
                purgeUnplacedAreas = value;
                OnPropertyChanged(nameof(PurgeUnplacedAreas));
            }
        }
        public bool PurgeHiddenElems
        {
            get => purgeHiddenElems;
            set
            {
                purgeHiddenElems = value;
                OnPropertyChanged(nameof(PurgeHiddenElems));
            }
        }
        public bool DeleteSecondaryOptions
        {
            get => deleteSecondaryOptions;
            set
            {
                deleteSecondaryOptions = value;
                OnPropertyChanged(nameof(DeleteSecondaryOptions));
            }
        }
        public bool PurgeScopeboxes
        {
            get => purgeScopeboxes;
            set
            {
                purgeScopeboxes = value;
                OnPropertyChanged(nameof(PurgeScopeboxes));
            }
        }
        public bool ClearHiddenWorksets
        {
            get => clearHiddenWorksets;
            set
            {
                clearHiddenWorksets = value;
                OnPropertyChanged(nameof(ClearHiddenWorksets));
            }
        }
        public bool PurgeAreaPlans
        {
            get => purgeAreaPlans;
            set
            {
                purgeAreaPlans = value;
                OnPropertyChanged(nameof(PurgeAreaPlans));
            }
        }
        public bool PurgeViewTemplates
        {
            get => purgeViewTemplates;
            set
            {
                purgeViewTemplates = value;
                OnPropertyChanged(nameof(PurgeViewTemplates));
            }
        }
        public bool PurgeViewFilters
        {
            get => purgeViewFilters;
            set
            {
                purgeViewFilters = value;
                OnPropertyChanged(nameof(PurgeViewFilters));
            }
        }
        public bool PurgeEmptyDraftingViews
        {
            get => purgeEmptyDraftingViews;
            set
            {
                purgeEmptyDraftingViews = value;
                OnPropertyChanged(nameof(PurgeEmptyDraftingViews));
            }
        }
        public bool PurgeDraftingViews
        {
            get => purgeDraftingViews;
            set
            {
                purgeDraftingViews = value;
                OnPropertyChanged(nameof(PurgeDraftingViews));
            }
        }
        public bool PurgeSectionViews
        {
            get => purgeSectionViews;
            set
            {
                purgeSectionViews = value;
                OnPropertyChanged(nameof(PurgeSectionViews));
            }
        }
        public bool PurgeCopiedViews
        {
            get => purgeCopiedViews;
            set
            {
                purgeCopiedViews = value;
                OnPropertyChanged(nameof(PurgeCopiedViews));
            }
        }
        public bool Purge3dViews
        {
            get => purge3dViews;
            set
            {
                purge3dViews = value;
                OnPropertyChanged(nameof(Purge3dViews));
            }
        }
        public bool PurgeWipViews
        {
            get => purgeWipViews;
            set
            {
                purgeWipViews = value;
                OnPropertyChanged(nameof(PurgeWipViews));
            }
        }
        public string RvtPhaseName
        {
            get => rvtPhaseName;
            set
            {
                rvtPhaseName = value;
                OnPropertyChanged(nameof(RvtPhaseName));
            }
        }
        /// <summary>
        /// Defaults to the same PropertyKeys text as DwgViewName, while NwcViewName and IfcViewName
        /// start null.
        /// </summary>
        public string RvtViewName
        {
            get => rvtViewName;
            set
            {
                rvtViewName = value;
                OnPropertyChanged(nameof(RvtViewName));
            }
        }
        /// <summary>
        /// Filled from its own PropertyKeys entry and paired with CreateCoordView, which also
        /// starts true.
        /// </summary>
        public string CoordViewName
        {
            get => coordViewName;
            set
            {
                coordViewName = value;
                OnPropertyChanged(nameof(CoordViewName));
            }
        }
        public bool SetStartingView
        {
            get => setStartingView;
            set
            {
                setStartingView = value;
                OnPropertyChanged(nameof(SetStartingView));
            }
        }
        public bool CreateCoordView
        {
            get => createCoordView;
            set
            {
                createCoordView = value;
                OnPropertyChanged(nameof(CreateCoordView));
            }
        }
        public bool RvtClearIsTransmitted
        {
            get => rvtClearIsTransmitted;
            set
            {
                rvtClearIsTransmitted = value;
                OnPropertyChanged(nameof(RvtClearIsTransmitted));
            }
        }
        /// <summary>
        /// RvtFolder, NwcFolder, IfcFolder and DwgFolder all start with the same path string. Each
        /// property keeps its own reference, so assigning one folder later leaves the other three
        /// unchanged.
        /// </summary>
        public string RvtFolder
        {
            get => _rvtFolder;
            set
            {
                _rvtFolder = value;
                OnPropertyChanged(nameof(RvtFolder));
            }
        }
        public string RvtPrefix
        {
            get => _rvtPrefix;
            set
            {
                _rvtPrefix = value;
                OnPropertyChanged(nameof(RvtPrefix));
            }
        }
        public string RvtSuffix
        {
            get => _rvtSuffix;
            set
            {
                _rvtSuffix = value;
                OnPropertyChanged(nameof(RvtSuffix));
            }
        }
        /// <summary>
        /// Each output type has its own separator; all four are filled from the same PropertyKeys
        /// call, so they start equal but are changed independently.
        /// </summary>
        public string RvtSeparator
        {
            get => _rvtSeparator;
            set
            {
                _rvtSeparator = value;
                OnPropertyChanged(nameof(RvtSeparator));
            }
        }
        public bool RvtDontLoadWorksets
        {
            get => _rvtDontLoadWorksets;
            set
            {
                _rvtDontLoadWorksets = value;
                OnPropertyChanged(nameof(RvtDontLoadWorksets));
            }
        }
        public bool RvtDontLoadRvtLinks
        {
            get => _rvtDontLoadRvtLinks;
            set
            {
                _rvtDontLoadRvtLinks = value;
                OnPropertyChanged(nameof(RvtDontLoadRvtLinks));
            }
        }
        public bool RvtDontLoadCadLinks
        {
            get => _rvtDontLoadCadLinks;
            set
            {
                _rvtDontLoadCadLinks = value;
                OnPropertyChanged(nameof(RvtDontLoadCadLinks));
            }
        }
        /// <summary>
        /// No bound is applied on set. A value of zero or less is stored as given, just like any
        /// other int.
        /// </summary>
        public int RvtNameFieldCount
        {
            get => _rvtNameFieldCount;
            set
            {
                _rvtNameFieldCount = value;
                OnPropertyChanged(nameof(RvtNameFieldCount));
            }
        }
        /// <summary>
        /// Starts at 3; like the other int options, it accepts negative values without complaint.
        /// </summary>
        public int RvtBackUpCount
        {
            get => _rvtBackUpCount;
            set
            {
                _rvtBackUpCount = value;
                OnPropertyChanged(nameof(RvtBackUpCount));
            }
        }
        public bool RvtDisableWorksets
        {
            get => _rvtDisableWorksets;
            set
            {
                _rvtDisableWorksets = value;
                OnPropertyChanged(nameof(RvtDisableWorksets));
            }
        }
        public bool RvtDeletePointCloud
        {
            get => _rvtDeletePointCloud;
            set
            {
                _rvtDeletePointCloud = value;
                OnPropertyChanged(nameof(RvtDeletePointCloud));
            }
        }
        public bool RvtDelete2dCad
        {
            get => _rvtDelete2dCad;
            set
            {
                _rvtDelete2dCad = value;
                OnPropertyChanged(nameof(RvtDelete2dCad));
            }
        }
        public bool RvtDeleteRvtLinks
        {
            get => _rvtDeleteRvtLinks;
            set
            {
                _rvtDeleteRvtLinks = value;
                OnPropertyChanged(nameof(RvtDeleteRvtLinks));
            }
        }
        public bool RvtDeleteCadLinks
        {
            get => _rvtDeleteCadLinks;
            set
            {
                _rvtDeleteCadLinks = value;
                OnPropertyChanged(nameof(RvtDeleteCadLinks));
            }
        }
        public bool PurgeInvisibleCad
        {
            get => purgeInvisibleCad;
            set
            {
                purgeInvisibleCad = value;
                OnPropertyChanged(nameof(PurgeInvisibleCad));
            }
        }
        public bool CommonCadWorkset
        {
            get => commonCadWorkset;
            set
            {
                commonCadWorkset = value;
                OnPropertyChanged(nameof(CommonCadWorkset));
            }
        }
        public bool EnsureRvtLinkTypeWorkset
        {
            get => ensureRvtLinkTypeWorkset;
            set
            {
                ensureRvtLinkTypeWorkset = value;
                OnPropertyChanged(nameof(EnsureRvtLinkTypeWorkset));
            }
        }
        /// <summary>
        /// Both link enums start at NoChange, set explicitly by the constructor instead of relying
        /// on whatever member the enum has at 0.
        /// </summary>
        public RvtRefType RvtLinkType
        {
            get => rvtLinkType;
            set
            {
                rvtLinkType = value;
                OnPropertyChanged(nameof(RvtLinkType));
            }
        }
        public RvtLinkWorkset RvtLinkWorkset
        {
            get => rvtLinkWorkset;
            set
            {
                rvtLinkWorkset = value;
                OnPropertyChanged(nameof(RvtLinkWorkset));
            }
        }
        public bool ExplodeArrays
        {
            get => explodeArrays;
            set
            {
                explodeArrays = value;
                OnPropertyChanged(nameof(ExplodeArrays));
            }
        }
        public bool PinDatumElems
        {
            get => pinDatumElems;
            set
            {
                pinDatumElems = value;
                OnPropertyChanged(nameof(PinDatumElems));
            }
        }
        public bool CommonLevelsGridsWorkset
        {
            get => commonLevelsGridsWorkset;
            set
            {
                commonLevelsGridsWorkset = value;
                OnPropertyChanged(nameof(CommonLevelsGridsWorkset));
            }
        }
        public bool RvtCheckFileSize
        {
            get => _rvtCheckFileSize;
            set
            {
                _rvtCheckFileSize = value;
                OnPropertyChanged(nameof(RvtCheckFileSize));
            }
        }

        /// <summary>
        /// Read together with RvtCheckFileSize, which starts true. The setter accepts any int, so 0
        /// or a negative limit is stored as given.
        /// </summary>
        public int RvtMaxFileSize
        {
            get => _rvtMaxFileSize;
            set
            {
                _rvtMaxFileSize = value;
                OnPropertyChanged(nameof(RvtMaxFileSize));
            }
        }

        public bool RvtCompactFile
        {
            get => _rvtCompactFile;
            set
            {
                _rvtCompactFile = value;
                OnPropertyChanged(nameof(RvtCompactFile));
            }
        }

        public bool RvtPurge
        {
            get => _rvtPurge;
            set
            {
                _rvtPurge = value;
                OnPropertyChanged(nameof(RvtPurge));
            }
        }

        /// <summary>
        /// Starts at 3 alongside RvtPurge; the setter does not tie the count to the flag, so a
        /// count can be stored while purging is off.
        /// </summary>
        public int PurgeTimesCount
        {
            get => _purgeTimesCount;
            set
            {
                _purgeTimesCount = value;
                OnPropertyChanged(nameof(PurgeTimesCount));
            }
        }

        public bool RvtDeleteViews
        {
            get => _rvtDeleteViews;
            set
            {
                _rvtDeleteViews = value;
                OnPropertyChanged(nameof(RvtDeleteViews));
            }
        }

        public bool RvtDeleteSheets
        {
            get => _rvtDeleteSheets;
            set
            {
                _rvtDeleteSheets = value;
                OnPropertyChanged(nameof(RvtDeleteSheets));
            }
        }
        /// <summary>
        /// Starts as Detached; RvtCloseMethod below starts as NoSave.
        /// </summary>
        public RvtOpenMethod RvtOpenMethod
        {
            get => _rvtOpenMethod;
            set
            {
                _rvtOpenMethod = value;
                OnPropertyChanged(nameof(RvtOpenMethod));
            }
        }
        public RvtCloseMethod RvtCloseMethod
        {
            get => _rvtCloseMethod;
            set
            {
                _rvtCloseMethod = value;
                OnPropertyChanged(nameof(RvtCloseMethod));
            }
        }
        /// <summary>
        /// Starts true from the constructor, independent of the open method chosen.
        /// </summary>
        public bool ForceCloudWorksharing
        {
            get => _forceCloudWorksharing;
            set
            {
                _forceCloudWorksharing = value;
                OnPropertyChanged(nameof(ForceCloudWorksharing));
            }
        }
        public bool OverwriteNwcFile
        {
            get => _overwriteNwcFile;
            set
            {
                _overwriteNwcFile = value;
                OnPropertyChanged(nameof(OverwriteNwcFile));
            }
        }

        /// <summary>
        /// The constructor derives this from the running Revit version: 2020 gives true and 2019
        /// gives false. A later assignment replaces it without any version check.
        /// </summary>
        public bool NwcExtraOptions
        {
            get => _nwcExtraOptions;
            set
            {
                _nwcExtraOptions = value;
                OnPropertyChanged(nameof(NwcExtraOptions));
            }
        }

        /// <summary>
        /// The constructor sets this from the exporter availability check. Assigning true later is
        /// not checked against that availability.
        /// </summary>
        public bool NwcRequired
        {
            get => _nwcRequired;
            set
            {
                _nwcRequired = value;
                OnPropertyChanged(nameof(NwcRequired));
            }
        }
        /// <summary>
        /// Starts as the shared output path built in the constructor from the Documents folder.
        /// </summary>
        public string NwcFolder
        {
            get => _nwcFolder;
            set
            {
                _nwcFolder = value;
                OnPropertyChanged(nameof(NwcFolder));
            }
        }
        public string NwcPrefix
        {
            get => _nwcPrefix;
            set
            {
                _nwcPrefix = value;
                OnPropertyChanged(nameof(NwcPrefix));
            }
        }
        public string NwcSuffix
        {
            get => _nwcSuffix;
            set
            {
                _nwcSuffix = value;
                OnPropertyChanged(nameof(NwcSuffix));
            }
        }
        public string NwcSeparator
        {
            get => _nwcSeparator;
            set
            {
                _nwcSeparator = value;
                OnPropertyChanged(nameof(NwcSeparator));
            }
        }
        public string NwcViewName
        {
            get => _nwcViewName;
            set
            {
                _nwcViewName = value;
                OnPropertyChanged(nameof(NwcViewName));
            }
        }
        /// <summary>
        /// Never set by the constructor, so it holds the enum's value 0. The same holds for
        /// NwcFileNameType and for the matching IFC and DWG selection mode and file name type
        /// properties.
        /// </summary>
        public ViewSelectionMode NwcViewSelectionMode
        {
            get => _nwcViewSelectionMode;
            set
            {
                _nwcViewSelectionMode = value;
                OnPropertyChanged(nameof(NwcViewSelectionMode));
            }
        }
        public FileNameType NwcFileNameType
        {
            get => _nwcFileNameType;
            set
            {
                _nwcFileNameType = value;
                OnPropertyChanged(nameof(NwcFileNameType));
            }
        }
        public string NwcViewSearchString
        {
            get => _nwcViewSearchString;
            set
            {
                _nwcViewSearchString = value;
                OnPropertyChanged(nameof(NwcViewSearchString));
            }
        }
        public bool NwcCaseSensitiveViewName
        {
            get => _nwcCaseSensitiveViewName;
            set
            {
                _nwcCaseSensitiveViewName = value;
                OnPropertyChanged(nameof(NwcCaseSensitiveViewName));
            }
        }
        public bool NwcAbortIfViewNotFound
        {
            get => _nwcAbortIfViewNotFound;
            set
            {
                _nwcAbortIfViewNotFound = value;
                OnPropertyChanged(nameof(NwcAbortIfViewNotFound));
            }
        }
        public int NwcNameFieldCount
        {
            get => _nwcNameFieldCount;
            set
            {
                _nwcNameFieldCount = value;
                OnPropertyChanged(nameof(NwcNameFieldCount));
            }
        }

        /// <summary>
        /// Starts false; NwcConvertIDs and NwcConvertProps are the only conversion flags the
        /// constructor turns on.
        /// </summary>
        public bool NwcConvertParts
        {
            get => _nwcConvertParts;
            set
            {
                _nwcConvertParts = value;
                OnPropertyChanged(nameof(NwcConvertParts));
            }
        }

        public bool NwcConvertIDs
        {
            get => _nwcConvertIDs;
            set
            {
                _nwcConvertIDs = value;
                OnPropertyChanged(nameof(NwcConvertIDs));
            }
        }
        /// <summary>
        /// Skipped by XmlSerializer, so this list is never written to or read from XML.
        /// NwcParamSelectedIndex carries the saved choice and has to fall within the rebuilt list.
        /// </summary>
        [XmlIgnore]
        //在设置时需要注意,如果每次传入的值都是新构造的对象或集合,即使内容没变,引用比较也会认为是不同的值,导致触发属性更改通知,更改会被覆盖
        public ObservableCollection<NavisworksParameters> NwcParamOptions
        {
            get => _nwcParamOptions;
            set
            {
                // Assigning the same instance does nothing. Any other instance, including null,
                // replaces the field and notifies.
                if ( !ReferenceEquals(value ,  _nwcParamOptions))
                {
                    _nwcParamOptions = value;
                    OnPropertyChanged(nameof(NwcParamOptions));
                }
            }
        }
        /// <summary>
        /// Starts at 2, the third NavisworksParameters value in Enum.GetValues order. If the enum's
        /// numeric values changed order, index 2 would select a different value.
        /// </summary>
        public int NwcParamSelectedIndex
        {
            get => _nwcParamSelectedIndex;
            set
            {
                _nwcParamSelectedIndex = value;
                OnPropertyChanged(nameof(NwcParamSelectedIndex));
            }
        }

        public bool NwcConvertProps
        {
            get => _nwcConvertProps;
            set
            {
                _nwcConvertProps = value;
                OnPropertyChanged(nameof(NwcConvertProps));
            }
        }

        public bool NwcConvertLights
        {
            get => _nwcConvertLights;
            set
            {
                _nwcConvertLights = value;
                OnPropertyChanged(nameof(NwcConvertLights));
            }
        }

        public bool NwcConvertCAD
        {
            get => _nwcConvertCAD;
            set
            {
                _nwcConvertCAD = value;
                OnPropertyChanged(nameof(NwcConvertCAD));
            }
        }

        public bool NwcConvertLinks
        {
            get => _nwcConvertLinks;
            set
            {
                _nwcConvertLinks = value;
                OnPropertyChanged(nameof(NwcConvertLinks));
            }
        }

        public bool NwcConvertRooms
        {
            get => _nwcConvertRooms;
            set
            {
                _nwcConvertRooms = value;
                OnPropertyChanged(nameof(NwcConvertRooms));
            }
        }

        /// <summary>
        /// Uses the same reference-checked setter as NwcParamOptions; its index starts at 1, the
        /// second value in sorted order.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<NavisworksCoordinates> NwcCoordinates
        {
            get => _nwcCoordinates;
            set
            {
                if(!ReferenceEquals( value , _nwcCoordinates))
                {
                    _nwcCoordinates = value;
                    OnPropertyChanged(nameof(NwcCoordinates));
                }
            }
        }
        /// <summary>
        /// Stored without checking against NwcCoordinates.Count, so a saved index larger than the
        /// list is kept as is.
        /// </summary>
        public int NwcCoordinatesSelectedIndex
        {
            get => _nwcCoordinatesSelectedIndex;
            set
            {
                _nwcCoordinatesSelectedIndex = value;
                OnPropertyChanged(nameof(NwcCoordinatesSelectedIndex));
            }
        }

        public bool NwcDivideIntoLevels
        {
            get => _nwcDivideIntoLevels;
            set
            {
                _nwcDivideIntoLevels = value;
                OnPropertyChanged(nameof(NwcDivideIntoLevels));
            }
        }

        /// <summary>
        /// Built like the other Navisworks lists, except the constructor removes the last enum
        /// value afterwards. The saved index has to stay below the reduced Count.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<NavisworksExportScope> NwcScopes
        {
            get => _nwcScopes;
            set
            {
                if(!ReferenceEquals( value , _nwcScopes))
                {
                    _nwcScopes = value;
                    OnPropertyChanged(nameof(NwcScopes));
                }
            }
        }
        /// <summary>
        /// Starts at 1, which refers to the list after the removal.
        /// </summary>
        public int NwcScopeSelectedIndex
        {
            get => _nwcScopeSelectedIndex;
            set
            {
                _nwcScopeSelectedIndex = value;
                OnPropertyChanged(nameof(NwcScopeSelectedIndex));
            }
        }

        public bool NwcExportRooms
        {
            get => _nwcExportRooms;
            set
            {
                _nwcExportRooms = value;
                OnPropertyChanged(nameof(NwcExportRooms));
            }
        }

        /// <summary>
        /// A double; the constructor's int literal 1 is stored as 1.0.
        /// </summary>
        public double NwcFacetingFactor
        {
            get => _nwcFacetingFactor;
            set
            {
                _nwcFacetingFactor = value;
                OnPropertyChanged(nameof(NwcFacetingFactor));
            }
        }

        public bool NwcFindMaterials
        {
            get => _nwcFindMaterials;
            set
            {
                _nwcFindMaterials = value;
                OnPropertyChanged(nameof(NwcFindMaterials));
            }
        }

        public bool OverwriteIfcFile
        {
            get => _overwriteIfcFile;
            set
            {
                _overwriteIfcFile = value;
                OnPropertyChanged(nameof(OverwriteIfcFile));
            }
        }
        /// <summary>
        /// The constructor never assigns this, so IFC export starts off.
        /// </summary>
        public bool IfcRequired
        {
            get => _ifcRequired;
            set
            {
                _ifcRequired = value;
                OnPropertyChanged(nameof(IfcRequired));
            }
        }
        /// <summary>
        /// Starts as the shared output path, like the other three folders.
        /// </summary>
        public string IfcFolder
        {
            get => _ifcFolder;
            set
            {
                _ifcFolder = value;
                OnPropertyChanged(nameof(IfcFolder));
            }
        }
        public string IfcPrefix
        {
            get => _ifcPrefix;
            set
            {
                _ifcPrefix = value;
                OnPropertyChanged(nameof(IfcPrefix));
            }
        }
        public string IfcSuffix
        {
            get => _ifcSuffix;
            set
            {
                _ifcSuffix = value;
                OnPropertyChanged(nameof(IfcSuffix));
            }
        }
        public string IfcSeparator
        {
            get => _ifcSeparator;
            set
            {
                _ifcSeparator = value;
                OnPropertyChanged(nameof(IfcSeparator));
            }
        }
        public string IfcViewName
        {
            get => _ifcViewName;
            set
            {
                _ifcViewName = value;
                OnPropertyChanged(nameof(IfcViewName));
            }
        }
        public ViewSelectionMode IfcViewSelectionMode
        {
            get => _ifcViewSelectionMode;
            set
            {
                _ifcViewSelectionMode = value;
                OnPropertyChanged(nameof(IfcViewSelectionMode));
            }
        }
        public FileNameType IfcFileNameType
        {
            get => _ifcFileNameType;
            set
            {
                _ifcFileNameType = value;
                OnPropertyChanged(nameof(IfcFileNameType));
            }
        }
        public string IfcViewSearchString
        {
            get => _ifcViewSearchString;
            set
            {
                _ifcViewSearchString = value;
                OnPropertyChanged(nameof(IfcViewSearchString));
            }
        }
        /// <summary>
        /// Set true by the constructor; the NWC and DWG counterparts start false.
        /// </summary>
        public bool IfcCaseSensitiveViewName
        {
            get => _ifcCaseSensitiveViewName;
            set
            {
                _ifcCaseSensitiveViewName = value;
                OnPropertyChanged(nameof(IfcCaseSensitiveViewName));
            }
        }
        public bool IfcAbortIfViewNotFound
        {
            get => _ifcAbortIfViewNotFound;
            set
            {
                _ifcAbortIfViewNotFound = value;
                OnPropertyChanged(nameof(IfcAbortIfViewNotFound));
            }
        }
        /// <summary>
        /// Starts at 100, like the other three name field counts.
        /// </summary>
        public int IfcNameFieldCount
        {
            get => _ifcNameFieldCount;
            set
            {
                _ifcNameFieldCount = value;
                OnPropertyChanged(nameof(IfcNameFieldCount));
            }
        }
        /// <summary>
        /// Built by GetIfcVersions, so it lists only versions that have a name in
        /// IfcSchemeNameDict. Assigning a new list does not recompute ifcVersionIndex or adjust
        /// IfcVersionSelectedIndex.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<IfcVersionItem> IfcVersions
        {
            get => _ifcVersions;
            set
            {
                if(!ReferenceEquals( value , _ifcVersions))
                {
                    _ifcVersions = value;
                    OnPropertyChanged(nameof(IfcVersions));
                }
            }
        }

        /// <summary>
        /// Its default comes from the static ifcVersionIndex, which points at the IFC2007 entry
        /// once GetIfcVersions has run.
        /// </summary>
        public int IfcVersionSelectedIndex
        {
            get => _ifcVersionSelectedIndex;
            set
            {
                _ifcVersionSelectedIndex = value;
                OnPropertyChanged(nameof(IfcVersionSelectedIndex));
            }
        }

        /// <summary>
        /// Has no default and starts null.
        /// </summary>
        public string IfcPhaseName
        {
            get => _ifPhaseName;
            set
            {
                _ifPhaseName = value;
                OnPropertyChanged(nameof(IfcPhaseName));
            }
        }

        /// <summary>
        /// Unlike the reference-checked lists, this setter, IfcCoordBaseTypes and IfcDetailLevel
        /// notify on every assignment, even when given the same instance.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<IfcSpaceBoundLevelItem> IfcSpaceBoundariesLevels
        {
            get => _ifcSpaceBoundariesLevels;
            set
            {
                _ifcSpaceBoundariesLevels = value;
                OnPropertyChanged(nameof(IfcSpaceBoundariesLevels));
            }
        }

        /// <summary>
        /// Index 0 is the first entry. GetSpaceBoundLevels gives each item an Id equal to its
        /// position, so the index and the chosen item's Id are the same number.
        /// </summary>
        public int IfSpaceLevelSelectedIndex
        {
            get => _ifSpaceLevelSelectedIndex;
            set
            {
                _ifSpaceLevelSelectedIndex = value;
                OnPropertyChanged(nameof(IfSpaceLevelSelectedIndex));
            }
        }

        [XmlIgnore]
        public ObservableCollection<IfcCoordBaseItem> IfcCoordBaseTypes
        {
            get => _ifcCoordBaseTypes;
            set
            {
                _ifcCoordBaseTypes = value;
                OnPropertyChanged(nameof(IfcCoordBaseTypes));
            }
        }

        /// <summary>
        /// Index 0 picks the first of four entries. Ids 0 to 3 follow the list positions, so here
        /// too the index equals the Id.
        /// </summary>
        public int IfcCoordBaseSelectedIndex
        {
            get => _ifCoordBaseSelectedIndex;
            set
            {
                _ifCoordBaseSelectedIndex = value;
                OnPropertyChanged(nameof(IfcCoordBaseSelectedIndex));
            }
        }

        public bool IfcSplitByLevel
        {
            get => _ifcSplitByLevel;
            set
            {
                _ifcSplitByLevel = value;
                OnPropertyChanged(nameof(IfcSplitByLevel));
            }
        }

        public bool IfcIncludeSteelElems
        {
            get => _ifcIncludeSteelElems;
            set
            {
                _ifcIncludeSteelElems = value;
                OnPropertyChanged(nameof(IfcIncludeSteelElems));
            }
        }

        public bool IfcExport2DPlanElems
        {
            get => _ifcExport2DPlanElems;
            set
            {
                _ifcExport2DPlanElems = value;
                OnPropertyChanged(nameof(IfcExport2DPlanElems));
            }
        }

        public bool IfcLinksToSeparateFiles
        {
            get => _ifcLinksToSeparateFiles;
            set
            {
                _ifcLinksToSeparateFiles = value;
                OnPropertyChanged(nameof(IfcLinksToSeparateFiles));
            }
        }

        public bool IfcExportOnlyVisibleElems
        {
            get => _ifcExportOnlyVisibleElems;
            set
            {
                _ifcExportOnlyVisibleElems = value;
                OnPropertyChanged(nameof(IfcExportOnlyVisibleElems));
            }
        }

        public bool IfcExportRoomsIn3DViews
        {
            get => _ifcExportRoomsIn3DViews;
            set
            {
                _ifcExportRoomsIn3DViews = value;
                OnPropertyChanged(nameof(IfcExportRoomsIn3DViews));
            }
        }

        public bool IfcExportRevitPropSets
        {
            get => _ifcExportRevitPropSets;
            set
            {
                _ifcExportRevitPropSets = value;
                OnPropertyChanged(nameof(IfcExportRevitPropSets));
            }
        }

        public bool IfcExportCommonPropSets
        {
            get => _ifcExportCommonPropSets;
            set
            {
                _ifcExportCommonPropSets = value;
                OnPropertyChanged(nameof(IfcExportCommonPropSets));
            }
        }

        public bool IfcExportBaseQuantities
        {
            get => _ifcExportBaseQuantities;
            set
            {
                _ifcExportBaseQuantities = value;
                OnPropertyChanged(nameof(IfcExportBaseQuantities));
            }
        }

        public bool IfcExportSchedulesAsPropSets
        {
            get => _ifcExportSchedulesAsPropSets;
            set
            {
                _ifcExportSchedulesAsPropSets = value;
                OnPropertyChanged(nameof(IfcExportSchedulesAsPropSets));
            }
        }

        public bool IfcFilterSchedulesByName
        {
            get => _ifcFilterSchedulesByName;
            set
            {
                _ifcFilterSchedulesByName = value;
                OnPropertyChanged(nameof(IfcFilterSchedulesByName));
            }
        }

        public bool IfcExportUserPropSets
        {
            get => _ifcExportUserPropSets;
            set
            {
                _ifcExportUserPropSets = value;
                OnPropertyChanged(nameof(IfcExportUserPropSets));
            }
        }

        /// <summary>
        /// Stored as given; nothing in this class checks that the path exists or that
        /// IfcExportUserPropSets is on.
        /// </summary>
        public string IfcPropSetsFilePath
        {
            get => _ifcPropSetsFilePath;
            set
            {
                _ifcPropSetsFilePath = value;
                OnPropertyChanged(nameof(IfcPropSetsFilePath));
            }
        }

        public bool IfcExportParamMappingTable
        {
            get => _ifcExportParamMappingTable;
            set
            {
                _ifcExportParamMappingTable = value;
                OnPropertyChanged(nameof(IfcExportParamMappingTable));
            }
        }

        public string IfcMappingTableFilePath
        {
            get => _ifcMappingTableFilePath;
            set
            {
                _ifcMappingTableFilePath = value;
                OnPropertyChanged(nameof(IfcMappingTableFilePath));
            }
        }

        /// <summary>
        /// Each item's Value is a key from ifcDetailLevelDict, for example 0.25, and its Name is
        /// the matching display text. Index 0 picks the item that enumerates first.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<IfcDetailLevelItem> IfcDetailLevel
        {
            get => _ifcDetailLevel;
            set
            {
                _ifcDetailLevel = value;
                OnPropertyChanged(nameof(IfcDetailLevel));
            }
        }

        public int IfcDetailLevelSelectedIndex
        {
            get => _ifcDetailLevelSelectedIndex;
            set
            {
                _ifcDetailLevelSelectedIndex = value;
                OnPropertyChanged(nameof(IfcDetailLevelSelectedIndex));
            }
        }

        public bool IfcExportParts
        {
            get => _ifcExportParts;
            set
            {
                _ifcExportParts = value;
                OnPropertyChanged(nameof(IfcExportParts));
            }
        }

        public bool IfcAllowSolidModel
        {

            get => _ifcAllowSolidModel;
            set
            {
                _ifcAllowSolidModel = value;
                OnPropertyChanged(nameof(IfcAllowSolidModel));
            }
        }

        public bool IfcUseActiveViewForGeometry //Use Active View Geometry
        {
            get => _ifcUseActiveViewForGeometry;
            set
            {
                _ifcUseActiveViewForGeometry = value;
                OnPropertyChanged(nameof(IfcUseActiveViewForGeometry));
            }
        }

        public bool IfcReferenceFamAndTypeNames
        {
            get => _ifcReferenceFamAndTypeNames;
            set
            {
                _ifcReferenceFamAndTypeNames = value;
                OnPropertyChanged(nameof(IfcReferenceFamAndTypeNames));
            }
        }

        public bool IfcUse2dRoomBoundaries
        {
            get => _ifcUse2dRoomBoundaries;
            set
            {
                _ifcUse2dRoomBoundaries = value;
                OnPropertyChanged(nameof(IfcUse2dRoomBoundaries));
            }
        }

        public bool IfcIncludeIfcSite
        {
            get => _ifcIncludeIfcSite;
            set
            {
                _ifcIncludeIfcSite = value;
                OnPropertyChanged(nameof(IfcIncludeIfcSite));
            }
        }

        public bool IfcStoreGuid
        {
            get => _ifcStoreGuid;
            set
            {
                _ifcStoreGuid = value;
                OnPropertyChanged(nameof(IfcStoreGuid));
            }
        }

        public bool IfcExportBoundingBox
        {
            get => _ifcExportBoundingBox;
            set
            {
                _ifcExportBoundingBox = value;
                OnPropertyChanged(nameof(IfcExportBoundingBox));
            }
        }
        public bool IfcKeepTriangulation
        {
            get => _ifcKeepTriangulation;
            set
            {
                _ifcKeepTriangulation = value;
                OnPropertyChanged(nameof(IfcKeepTriangulation));
            }
        }
        /// <summary>
        /// Use Type may name for IfcType
        /// </summary>
        public bool IfcUseTypeNameForIfcType
        {
            get => _ifcUseTypeNameForIfcType;
            set
            {
                _ifcUseTypeNameForIfcType = value;
                OnPropertyChanged(nameof(IfcUseTypeNameForIfcType));
            }
        }
        /// <summary>
        /// 导出时将Revit内构件的实例参数IfcEntity的值改为Revit内构件类名
        /// </summary>
        public bool IfcUseRevitNameAsIfcEntityName
        {
            get => _ifcUseRevitNameAsIfcEntityName;
            set
            {
                _ifcUseRevitNameAsIfcEntityName = value;
                OnPropertyChanged(nameof(IfcUseRevitNameAsIfcEntityName));
            }
        }

        /// <summary>
        /// Set false explicitly in the constructor, so DWG export starts off.
        /// </summary>
        public bool DwgRequired
        {
            get => _dwgRequired;
            set
            {
                _dwgRequired = value;
                OnPropertyChanged(nameof(DwgRequired));
            }
        }

        public bool OverwriteDwgFile
        {
            get => _overwriteDwgFile;
            set
            {
                _overwriteDwgFile = value;
                OnPropertyChanged(nameof(OverwriteDwgFile));
            }
        }
        /// <summary>
        /// Skipped by XmlSerializer like the Navisworks lists. It holds every ExportColorMode value
        /// in sorted order, and index 0 is the default.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ExportColorMode> DwgColourMode
        {
            get => _dwgColourMode;
            set
            {
                if(!ReferenceEquals( value , _dwgColourMode))
                {
                    _dwgColourMode = value;
                    OnPropertyChanged(nameof(DwgColourMode));
                }
            }
        }

        public int DwgColourModeSelectedIndex
        {
            get => _dwgColourModeSelectedIndex;
            set
            {
                _dwgColourModeSelectedIndex = value;
                OnPropertyChanged(nameof(DwgColourModeSelectedIndex));
            }
        }

        public bool DwgExportAreas
        {
            get => _dwgExportAreas;
            set
            {
                _dwgExportAreas = value;
                OnPropertyChanged(nameof(DwgExportAreas));
            }
        }

        [XmlIgnore]
        public ObservableCollection<SolidGeometry> DwgSolidMode
        {
            get => _dwgSolidMode;
            set
            {
                if(!ReferenceEquals( value , _dwgSolidMode))
                {
                    _dwgSolidMode = value;
                    OnPropertyChanged(nameof(DwgSolidMode));
                }
            }
        }

        /// <summary>
        /// Starts at 0, the lowest SolidGeometry value in sorted order.
        /// </summary>
        public int DwgSolidModeSelectedIndex
        {
            get => _DwgSolidModeSelectedIndex;
            set
            {
                _DwgSolidModeSelectedIndex = value;
                OnPropertyChanged(nameof(DwgSolidModeSelectedIndex));
            }
        }

        /// <summary>
        /// Index 4 is the default: the fifth ACADVersion value in Enum.GetValues order.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ACADVersion> DwgFileVersion
        {
            get => _dwgFileVersion;
            set
            {
                if(!ReferenceEquals( value , _dwgFileVersion))
                {
                    _dwgFileVersion = value;
                    OnPropertyChanged(nameof(DwgFileVersion));
                }
            }
        }

        public int DwgFileVersionSelectedIndex
        {
            get => _DwgFileVersionSelectedIndex;
            set
            {
                _DwgFileVersionSelectedIndex = value;
                OnPropertyChanged(nameof(DwgFileVersionSelectedIndex));
            }
        }

        /// <summary>
        /// The property has the same name as its element type. Inside typeof and generic arguments
        /// the name still resolves to the type, so the constructor's Enum.GetValues call reads the
        /// enum and not this property.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<DwgLayerStandards> DwgLayerStandards
        {
            get => _DwgLayerStandards;
            set
            {
                if(!ReferenceEquals( value , _DwgLayerStandards))
                {
                    _DwgLayerStandards = value;
                    OnPropertyChanged(nameof(DwgLayerStandards));
                }
            }
        }

        public int DwgLayerStandardsSelectedIndex
        {
            get => _DwgLayerStandardsSelectedIndex;
            set
            {
                _DwgLayerStandardsSelectedIndex = value;
                OnPropertyChanged(nameof(DwgLayerStandardsSelectedIndex));
            }
        }

        /// <summary>
        /// Starts at index 1, the second LineScaling value in sorted order.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<LineScaling> DwgLineScaling
        {
            get => _DwgLineScaling;
            set
            {
                if(!ReferenceEquals( value , _DwgLineScaling))
                {
                    _DwgLineScaling = value;
                    OnPropertyChanged(nameof(DwgLineScaling));
                }
            }
        }

        public int DwgLineScalingSelectedIndex
        {
            get => _DwgLineScalingSelectedIndex;
            set
            {
                _DwgLineScalingSelectedIndex = value;
                OnPropertyChanged(nameof(DwgLineScalingSelectedIndex));
            }
        }

        [XmlIgnore]
        public ObservableCollection<PropOverrideMode> DwgPropOverrideMode
        {
            get => _DwgPropOverrideMode;
            set
            {
                if(!ReferenceEquals( value , _DwgPropOverrideMode))
                {
                    _DwgPropOverrideMode = value;
                    OnPropertyChanged(nameof(DwgPropOverrideMode));
                }
            }
        }

        public int DwgPropOverrideModeSelectedIndex
        {
            get => _DwgPropOverrideModeSelectedIndex;
            set
            {
                _DwgPropOverrideModeSelectedIndex = value;
                OnPropertyChanged(nameof(DwgPropOverrideModeSelectedIndex));
            }
        }

        [XmlIgnore]
        public ObservableCollection<ExportUnit> DwgTargetUnit
        {
            get => _DwgTargetUnit;
            set
            {
                if(!ReferenceEquals( value , _DwgTargetUnit))
                {
                    _DwgTargetUnit = value;
                    OnPropertyChanged(nameof(DwgTargetUnit));
                }
            }
        }

        /// <summary>
        /// Starts at 0; like every index here, it is not checked against the list's Count.
        /// </summary>
        public int DwgTargetUnitSelectedIndex
        {
            get => _DwgTargetUnitSelectedIndex;
            set
            {
                _DwgTargetUnitSelectedIndex = value;
                OnPropertyChanged(nameof(DwgTargetUnitSelectedIndex));
            }
        }

        /// <summary>
        /// The constructor sets all three DWG visibility and coordinate flags, starting here, to
        /// true.
        /// </summary>
        public bool DwgHideReferencePlane
        {
            get => _DwgHideReferencePlane;
            set
            {
                _DwgHideReferencePlane = value;
                OnPropertyChanged(nameof(DwgHideReferencePlane));
            }
        }

        public bool DwgHideScopeBox
        {
            get => _DwgHideScopeBox;
            set
            {
                _DwgHideScopeBox = value;
                OnPropertyChanged(nameof(DwgHideScopeBox));
            }
        }

        public bool DwgUseSharedCoordinates
        {
            get => _DwgUseSharedCoordinates;
            set
            {
                _DwgUseSharedCoordinates = value;
                OnPropertyChanged(nameof(DwgUseSharedCoordinates));
            }
        }
        public string DwgFolder
        {
            get => _dwgFolder;
            set
            {
                _dwgFolder = value;
                OnPropertyChanged(nameof(DwgFolder));
            }
        }

        public string DwgPrefix
        {
            get => _dwgPrefix;
            set
            {
                _dwgPrefix = value;
                OnPropertyChanged(nameof(DwgPrefix));
            }
        }

        public string DwgSuffix
        {
            get => _dwgSuffix;
            set
            {
                _dwgSuffix = value;
                OnPropertyChanged(nameof(DwgSuffix));
            }
        }
        /// <summary>
        /// Filled from the same PropertyKeys call as the other three separators.
        /// </summary>
        public string DwgSeparator
        {
            get => _dwgSeparator;
            set
            {
                _dwgSeparator = value;
                OnPropertyChanged(nameof(DwgSeparator));
            }
        }
        /// <summary>
        /// Starts with the same PropertyKeys text as RvtViewName.
        /// </summary>
        public string DwgViewName
        {
            get => _dwgViewName;
            set
            {
                _dwgViewName = value;
                OnPropertyChanged(nameof(DwgViewName));
            }
        }

        public ViewSelectionMode DwgViewSelectionMode
        {
            get => _dwgViewSelectionMode;
            set
            {
                _dwgViewSelectionMode = value;
                OnPropertyChanged(nameof(DwgViewSelectionMode));
            }
        }

        public FileNameType DwgFileNameType
        {
            get => _dwgFileNameType;
            set
            {
                _dwgFileNameType = value;
                OnPropertyChanged(nameof(DwgFileNameType));
            }
        }
        public string DwgViewSearchString
        {
            get => _dwgViewSearchString;
            set
            {
                _dwgViewSearchString = value;
                OnPropertyChanged(nameof(DwgViewSearchString));
            }
        }

        public bool DwgCaseSensitiveViewName
        {
            get => _dwgCaseSensitiveViewName;
            set
            {
                _dwgCaseSensitiveViewName = value;
                OnPropertyChanged(nameof(DwgCaseSensitiveViewName));
            }
        }

        public bool DwgAbortIfViewNotFound
        {
            get => _dwgAbortIfViewNotFound;
            set
            {
                _dwgAbortIfViewNotFound = value;
                OnPropertyChanged(nameof(DwgAbortIfViewNotFound));
            }
        }
        /// <summary>
        /// Starts at 100, the last of the four name field counts set in the constructor.
        /// </summary>
        public int DwgNameFieldCount
        {
            get => _dwgNameFieldCount;
            set
            {
                _dwgNameFieldCount = value;
                OnPropertyChanged(nameof(DwgNameFieldCount));
            }
        }

        /// <summary>
        /// Initialized from App.Session when the instance is created, before the constructor body
        /// runs. XmlIgnore keeps this session object out of XML. The constructor's version check
        /// reads App.Session directly rather than this property.
        /// </summary>
        [XmlIgnore]
        public BatchUtilities RvbUtils { get; set; } = App.Session;


        /// <summary>
        /// Sets every default that is not false, 0 or null through the public setters, so each
        /// assignment also fires OnPropertyChanged. The one order the code depends on is in the IFC
        /// block, where GetIfcVersions must run before ifcVersionIndex is read.
        /// </summary>
        public MainViewModel() : base()
        {
            // General and RVT defaults start here. Any option not assigned in this constructor
            // keeps the CLR default: false, 0, null or the enum's value 0.
            DismissWarnings = true;
            OverwriteRvtFile = true;
            OverwriteNwcFile = true;
            OverwriteIfcFile = true;
            OverwriteDwgFile = true;
            RvtRequired = true;
            RvtOpenMethod  =RvtOpenMethod.Detached;
            RvtCloseMethod = RvtCloseMethod.NoSave;
            ForceCloudWorksharing = true;
            RvtSeparator = PropertyKeys.Common_Separator(); //标题定义中间隔符
            RvtBackUpCount = 3;
            RvtDelete2dCad = true;
            RvtDeleteRvtLinks = true;
            RvtDeletePointCloud = true;
            RvtCheckFileSize = true;
            // Size checking is switched on by the line above; no unit is applied here.
            RvtMaxFileSize = 350;
            RvtViewName = PropertyKeys.Common_pre3d();
            RvtCompactFile = true;
            RvtPurge = true;
            PurgeTimesCount = 3;
            PurgeUnplacedRooms = true;
            PurgeUnplacedAreas = true;
            PurgeHiddenElems = true;
            DeleteSecondaryOptions = true;
            PurgeScopeboxes = true;
            PurgeAreaPlans = true;
            PurgeViewTemplates = true;
            PurgeViewFilters = true;
            ClearHiddenWorksets = true;
            RvtDeleteViews= true;
            RvtDeleteSheets = true;
            PurgeEmptyDraftingViews = true;
            PurgeDraftingViews = true;
            PurgeSectionViews= true;
            PurgeCopiedViews = true;
            Purge3dViews = true;
            PurgeWipViews = true;
            RvtDelete2dCad = true; //删除所有 2D CAD
            RvtDeleteCadLinks = true; //Revit内CAD链接
            PurgeInvisibleCad = true; //清除不可见的 CAD 几何图形
            RvtDeleteRvtLinks = true; //删除RVT链入
            EnsureRvtLinkTypeWorkset = true; //Set RVT Links as Overlay
            PinDatumElems = true;
            // Set explicitly instead of taking the enum's value 0, so the start value does not
            // depend on how the enum is numbered.
            RvtLinkType = RvtRefType.NoChange;
            RvtLinkWorkset = RvtLinkWorkset.NoChange;
            CreateCoordView = true;
            CoordViewName = PropertyKeys.Common_3dCoord();
            RvtDontLoadRvtLinks = true;
            RvtDontLoadCadLinks = true;
            // RevitVersionNumber is compared as a number: 2020 and later turn the extra Navisworks
            // options on, and 2019 and earlier leave them off.
            NwcExtraOptions = App.Session.RevitVersionNumber > 2019;
            // On an install where the Navisworks exporter is not available, NWC output starts off.
            NwcRequired = OptionalFunctionalityUtils.IsNavisworksExporterAvailable();
            NwcSeparator = PropertyKeys.Common_Separator();

            // Enum.GetValues returns values sorted by their numeric value. Each list's order, and
            // so the meaning of each default index, follows the enum's numbers rather than the
            // order the members are written in.
            NwcParamOptions = new ObservableCollection<NavisworksParameters>(
                Enum.GetValues(typeof(NavisworksParameters)).Cast<NavisworksParameters>());
            // Index 2 is the third value in that sorted order.
            NwcParamSelectedIndex = 2;

            // Index 1 below is the second NavisworksCoordinates value in sorted order.
            NwcCoordinates = new ObservableCollection<NavisworksCoordinates>(
                Enum.GetValues(typeof(NavisworksCoordinates)).Cast<NavisworksCoordinates>());
            NwcCoordinatesSelectedIndex = 1;

            NwcScopes = new ObservableCollection<NavisworksExportScope>(
                Enum.GetValues(typeof(NavisworksExportScope)).Cast<NavisworksExportScope>());
            // Removes the last value in sorted order so it is never offered. The list then has one
            // entry fewer, and index 1 picks the second remaining value.
            NwcScopes.RemoveAt(NwcScopes.Count - 1);
            NwcScopeSelectedIndex = 1;

            NwcConvertIDs = true;
            NwcConvertProps = true;
            NwcFacetingFactor = 1;

            IfcSeparator = PropertyKeys.Common_Separator();
            // GetIfcVersions sets the static ifcVersionIndex while it builds the list, so the next
            // line must stay after this one. Reading the index first would give the value left by
            // an earlier instance, or the initial 0.
            IfcVersions = GetIfcVersions();
            IfcVersionSelectedIndex = ifcVersionIndex; //默认为IFC2007

            // Ids and positions run 0, 1 and 2, and index 0 is the first of them.
            IfcSpaceBoundariesLevels = GetSpaceBoundLevels(); //None
            IfSpaceLevelSelectedIndex = 0;

            IfcCoordBaseTypes = GetCoorBaseItems(); //共享坐标(SharedCoords)
            IfcCoordBaseSelectedIndex = 0;
            IfcDetailLevel = GetDetailLevelItems(); //粗略(Coarse)
            IfcDetailLevelSelectedIndex = 0;
            // Only these three IFC flags and IfcCaseSensitiveViewName below are switched on; every
            // other IFC flag starts false.
            IfcExportRevitPropSets = true;
            IfcExportCommonPropSets = true;
            IfcReferenceFamAndTypeNames = true;

            // Each of the four name field counts starts at 100, so every output type begins with
            // the same limit.
            MaxErrorCount = 10;
            RvtNameFieldCount = 100;
            NwcNameFieldCount = 100;
            IfcNameFieldCount = 100;
            DwgNameFieldCount = 100;
            IfcCaseSensitiveViewName = true;

            // Path.Combine joins the user's Documents folder with the PropertyKeys folder name. If
            // that name were an absolute path, Combine would return it unchanged. The directory is
            // not created here.
            string desktopDir = System.IO.Path.Combine(
              System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
               PropertyKeys.Common_DesktopOutput());
            // All four output folders receive this same string.
            RvtFolder = desktopDir;
            NwcFolder = desktopDir; //导出NWCFile输出路径
            IfcFolder = desktopDir; //导出IFCFile输出路径
            DwgFolder =  desktopDir;
            DwgRequired = false;
            DwgSeparator = PropertyKeys.Common_Separator();
            DwgViewName = PropertyKeys.Common_pre3d();

            // Like the Navisworks lists, each DWG list holds every value of its enum in sorted
            // order.
            DwgColourMode = new ObservableCollection<ExportColorMode>(
                Enum.GetValues(typeof(ExportColorMode)).Cast<ExportColorMode>());
            DwgColourModeSelectedIndex = 0;

            DwgSolidMode = new ObservableCollection<SolidGeometry>(
                Enum.GetValues(typeof(SolidGeometry)).Cast<SolidGeometry>());
            DwgSolidModeSelectedIndex = 0;

            DwgFileVersion = new ObservableCollection<ACADVersion>(
                Enum.GetValues(typeof(ACADVersion)).Cast<ACADVersion>());
            // Index 4 is the fifth ACADVersion value in sorted order.
            DwgFileVersionSelectedIndex = 4;

            DwgLayerStandards = new ObservableCollection<DwgLayerStandards>(
                Enum.GetValues(typeof(DwgLayerStandards)).Cast<DwgLayerStandards>());
            // Layer standards and line scaling both start at index 1, the second value of their
            // enums.
            DwgLayerStandardsSelectedIndex = 1;

            DwgLineScaling = new ObservableCollection<LineScaling>(
                Enum.GetValues(typeof(LineScaling)).Cast<LineScaling>());
            DwgLineScalingSelectedIndex = 1;

            // Property override mode and target unit both start at index 0, the lowest value of
            // their enums.
            DwgPropOverrideMode = new ObservableCollection<PropOverrideMode>(
                Enum.GetValues(typeof(PropOverrideMode)).Cast<PropOverrideMode>());
            DwgPropOverrideModeSelectedIndex = 0;

            DwgTargetUnit = new ObservableCollection<ExportUnit>(
                Enum.GetValues(typeof(ExportUnit)).Cast<ExportUnit>());
            DwgTargetUnitSelectedIndex = 0;

            DwgHideReferencePlane = true;
            DwgHideScopeBox = true;
            DwgUseSharedCoordinates = true;
        }

        /// <summary>
        /// Builds the IFC version choices by walking IFCVersion values in Enum.GetValues order. It
        /// skips Default and any value without a display name in IfcSchemeNameDict, and records
        /// where IFC2007 lands. For example, if three mapped values come before IFC2007, Count is 3
        /// when IFC2007 is reached, so ifcVersionIndex becomes 3 and IFC2007 is added at position
        /// 3.
        /// </summary>
        private static ObservableCollection<IfcVersionItem> GetIfcVersions()
        {
            var ifcVersions = new ObservableCollection<IfcVersionItem>();

            foreach (Autodesk.Revit.DB.IFCVersion item in Enum.GetValues(typeof(Autodesk.Revit.DB.IFCVersion)))
            {

                // Default is excluded by this explicit check, so it stays out even if the
                // dictionary ever gains a name for it.
                if (item == IFCVersion.Default) continue;
                // ContainsKey guards the indexer on the next line, which would throw
                // KeyNotFoundException for an unmapped value; enum members without a name are left
                // out.
                if (!IfcSchemeNameDict.ContainsKey(item)) continue;
                var name = IfcSchemeNameDict[item];

                if (item == IFCVersion.IFC2007)
                {
                    // Count before the Add is the position the IFC2007 item is about to take.
                    ifcVersionIndex = ifcVersions.Count;
                }

                var ifcVersionItem = new IfcVersionItem()
                {
                    Version = item,
                    Name = name,
                };
                ifcVersions.Add(ifcVersionItem);
            }

            return ifcVersions;
        }
        /// <summary>
        /// Builds three items from PropertyKeys text in a fixed order. Each item gets an Id equal
        /// to its position, 0, 1 or 2, so an entry added to the list gets the next Id
        /// automatically.
        /// </summary>
        private static ObservableCollection<IfcSpaceBoundLevelItem> GetSpaceBoundLevels()
        {
            var ifcSpaceBoundlevels = new ObservableCollection<IfcSpaceBoundLevelItem>();

            var spaceBoundLevels = new List<String>() { PropertyKeys.Ifc_None(), PropertyKeys.Ifc_FirstLevel(), PropertyKeys.Ifc_SecondLevel() };
            for (int i = 0; i < spaceBoundLevels.Count; i++)
            {
                ifcSpaceBoundlevels.Add(new IfcSpaceBoundLevelItem() { Id = i, Name = spaceBoundLevels[i] });
            }
            return ifcSpaceBoundlevels;

        }
        /// <summary>
        /// Follows the same pattern with four coordinate base names. Ids 0 to 3 follow list order,
        /// so reordering the list changes the Id each name carries and what a saved index selects.
        /// </summary>
        private static ObservableCollection<IfcCoordBaseItem> GetCoorBaseItems()
        {
            var ifcCoordBaseItems = new ObservableCollection<IfcCoordBaseItem>();

            var ifcCoordBaseTypes = new List<string>() { PropertyKeys.Ifc_SharedCoords(), PropertyKeys.Ifc_InternalCoords(), PropertyKeys.Ifc_ProjectCoords(), PropertyKeys.Ifc_ProjectInternalCoords() };
            for (int i = 0; i < ifcCoordBaseTypes.Count; i++)
            {
                ifcCoordBaseItems.Add(new IfcCoordBaseItem() { Id = i, Name = ifcCoordBaseTypes[i] });
            }
            return ifcCoordBaseItems;
        }
        /// <summary>
        /// Turns ifcDetailLevelDict into items whose Value is the key and whose Name is the display
        /// text. The list follows the dictionary's enumeration order, so
        /// IfcDetailLevelSelectedIndex 0 picks whichever entry comes first there.
        /// </summary>
        private static ObservableCollection<IfcDetailLevelItem> GetDetailLevelItems()
        {
            var ifcDetailLevelItems = new ObservableCollection<IfcDetailLevelItem>();
            foreach (var item in ifcDetailLevelDict)
            {

                var ifcDetailLvevelItem = new IfcDetailLevelItem()
                {
                    Name = item.Value,
                    Value = item.Key,
                };
                ifcDetailLevelItems.Add(ifcDetailLvevelItem);
            }
            return ifcDetailLevelItems;
            
        }

        /// <summary>
        /// Display names for the IFC versions on offer; a version absent here never appears in
        /// IfcVersions. Because the dictionary is static, its PropertyKeys calls run once at type
        /// initialization, before any constructor, and all instances share the names.
        /// </summary>
        private static Dictionary<Autodesk.Revit.DB.IFCVersion, string> IfcSchemeNameDict = new Dictionary<IFCVersion, string>()
            {
                {IFCVersion.IFC2x2, PropertyKeys.Ifc_IFC2x2()},             
                {IFCVersion.IFC2x3, PropertyKeys.Ifc_IFC2x3()},            
                {IFCVersion.IFC2x3CV2, PropertyKeys.Ifc_IFC2x3cv2()},           
                {IFCVersion.IFC2007, PropertyKeys.Ifc_IFC2007x()},           
                {IFCVersion.IFC2x3BFM, PropertyKeys.Ifc_IFC2x3BFM()},           
                {IFCVersion.IFC2x3FM, PropertyKeys.Ifc_IFC2x3FM()},     
                {IFCVersion.IFC2x3TC1, PropertyKeys.Ifc_IFC2x3TC1()},           
                {IFCVersion.IFC2012CV, PropertyKeys.Ifc_IFC2012x()},           
                {IFCVersion.IFC4, PropertyKeys.Ifc_IFC4()},     
                {IFCVersion.IFC4RV, PropertyKeys.Ifc_IFC4RV()}
            };
        /// <summary>
        /// Maps each detail level fraction to its display name, and the literal 1 is stored as the
        /// double 1.0. Because 0.25, 0.5 and 0.75 are exact binary fractions, lookups by these keys
        /// compare exactly.
        /// </summary>
        private static Dictionary<double, string> ifcDetailLevelDict = new Dictionary<double, string>()
            {
                {0.25, PropertyKeys.Ifc_Coarse()},
                {0.5, PropertyKeys.Ifc_Medium()},
                {0.75, PropertyKeys.Ifc_Fine()},
                {1, PropertyKeys.Ifc_VeryFine()},
            };

    }
}
