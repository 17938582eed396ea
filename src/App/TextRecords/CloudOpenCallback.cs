using Autodesk.Revit.DB;

namespace App.TextRecords
{
    /// <summary>
    ///     Answers Revit's question on opening a cloud model with local changes: the latest version is opened, so the batch never waits.
    /// </summary>
    internal class CloudOpenCallback : IOpenFromCloudCallback
    {
        public OpenConflictResult OnOpenConflict(OpenConflictScenario scenario) => OpenConflictResult.DiscardLocalChangesAndOpenLatestVersion;
    }
}
