// Stand-in for Revit's API (RevitAPI.dll): the enumerations RvBatchTransmit uses.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        /// <summary>
        /// Only some of Revit's categories are listed here. The values count up from INVALID =
        /// -2000000, so OST_Areas is -1999999 and OST_Walls is -1999984. Because of this, casts to
        /// or from int do not give Revit's numbers.
        /// </summary>
        INVALID = -2000000, OST_Areas, OST_AreaSchemeLines, OST_DetailComponents, OST_Entourage, OST_Levels, OST_Grids,
        OST_MEPSpaceSeparationLines, OST_Mass, OST_Planting, OST_RoomSeparationLines, OST_Rooms, OST_ShaftOpening,
        OST_TitleBlocks, OST_Topography, OST_Viewports, OST_Walls, OST_Doors, OST_GenericModel
    }

    public enum BuiltInParameter
    {
        /// <summary>
        /// Only some of Revit's parameters are listed, numbered up from zero, so their int values
        /// differ from Revit's.
        /// </summary>
        INVALID, ELEM_PARTITION_PARAM, ELEM_TYPE_PARAM, IMPORT_SYMBOL_NAME, ROOM_AREA, SHEET_VIEWPORT,
        VIEWER_SHEET_NAME, VIEWER_SHEET_NUMBER, VIEW_PHASE, VIEW_PHASE_FILTER
    }

    public enum ViewType
    {
        Undefined, FloorPlan, EngineeringPlan, AreaPlan, CeilingPlan, Elevation, Section, Detail, ThreeD, Schedule,
        DraftingView, DrawingSheet, Legend, Report, ProjectBrowser, SystemBrowser, CostReport, LoadsReport,
        PresureLossReport, ColumnSchedule, PanelSchedule, Walkthrough, Rendering, Internal
    }

    public enum ViewFamily { Invalid, ThreeDimensional, FloorPlan, CeilingPlan, Section, Elevation, Drafting, Sheet, Schedule, Legend }

    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public enum WorksetKind { OtherWorkset, UserWorkset, FamilyWorkset, StandardWorkset, ViewWorkset }

    public enum WorksetConfigurationOption { OpenAllWorksets, CloseAllWorksets, OpenLastViewed }

    public enum DetachFromCentralOption { DoNotDetach, DetachAndPreserveWorksets, DetachAndDiscardWorksets, ClearTransmittedSaveAsNewCentral }

    public enum PathType { Relative, Absolute, Server, Cloud }

    public enum ExternalFileReferenceType { CADLink, DWFMarkup, Decal, RevitLink, KeynoteTable, AssemblyCodeTable, PointCloud }

    public enum ElementOnPhaseStatus { None, Past, Existing, Demolished, New, Future, Temporary }

    public enum PhaseStatusPresentation { DontShow, ShowByCategory, ShowOverriden }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error }

    public enum UnitSystem { Imperial, Metric }

    public enum FamilySource { Family, Project }

    public enum OpenConflictScenario { Rollback, Relinquished, OutOfDate, VersionArchived }

    public enum OpenConflictResult { KeepLocalChanges, DiscardLocalChangesAndOpenLatestVersion, DetachFromCentral, Cancel }

    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public enum FailureProcessingResult { Continue, ProceedWithRollBack, ProceedWithCommit, WaitForUserInput }

    public enum NavisworksParameters { All, Elements, None }

    public enum NavisworksCoordinates { Internal, Shared }

    public enum NavisworksExportScope { Model, View, SelectedElements }

    public enum IFCVersion { Default, IFC2x2, IFC2x3, IFC2x3CV2, IFC2007, IFC2x3BFM, IFC2x3FM, IFC2x3TC1, IFC2012CV, IFC4, IFC4RV }

    public enum ExportColorMode { IndexColors, TrueColor, TrueColorPerView }

    public enum SolidGeometry { Polymesh, ACIS }

    public enum ACADVersion { Default, R2000, R2004, R2007, R2010, R2013, R2018 }

    public enum LineScaling { ModelSpace, Viewport, PaperSpace }

    public enum PropOverrideMode { ByEntity, ByLayer, NewLayer }

    public enum ExportUnit { Default, Inch, Foot, Millimeter, Centimeter, Meter }
}
