namespace RvBatchTransmit.Components.Enums
{
    public enum RvtRefType { NoChange, Relative, Absolute }

    public enum RvtLinkWorkset { NoChange, Common, Separate }

    public enum RvtOpenMethod { Local, Detached }

    public enum RvtCloseMethod { NoSave, SaveChanges }

    public enum ViewSelectionMode { Single, Multiple }

    public enum FileNameType { SameFileName, AppendViewName }

    // The names are the file extensions of the exports.
    public enum FileExtension { NWC, IFC, DWG }
}

namespace RvBatchTransmit.Components
{
    // The layer standards that Revit's DWG export maps; the names are its LayerMapping values.
    public enum DwgLayerStandards { AIA, ISO13567, CP83, BS1192 }
}

namespace RvUtils.Components
{
    // Ok and Finish let the window open.
    public enum LicCheckResult { NotChecked, Ok, Finish, Refused, Expired, Error }
}
