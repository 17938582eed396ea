using App.TextRecords;
using Autodesk.Revit.DB;

namespace RvBatchTransmit.DataModels
{
    /// <summary>
    ///     Deletes the warnings when warnings are dismissed and resolves the errors that have resolutions when errors are dismissed, so the batch never waits.
    /// </summary>
    public class FailuresProcessor : IFailuresProcessor
    {
        public void Dismiss(Document document)
        {
        }

        /// <summary>
        /// Called by Revit with the failures of a transaction. Warnings are deleted only while
        /// TransmitWorkflow.DismissWarnings is set. Errors are resolved only while DismissErrors is
        /// set and Revit offers a resolution. Any other failure is left as it is.
        /// </summary>
        public FailureProcessingResult ProcessFailures(FailuresAccessor data)
        {
            bool resolved = false;
            foreach (FailureMessageAccessor message in data.GetFailureMessages())
            {
                FailureSeverity severity = message.GetSeverity();
                if (severity == FailureSeverity.Warning && TransmitWorkflow.DismissWarnings) data.DeleteWarning(message);
                else if (severity == FailureSeverity.Error && TransmitWorkflow.DismissErrors && message.HasResolutions())
                {
                    // A resolved failure is not removed from the accessor, so Revit has to commit
                    // again to apply the resolution.
                    data.ResolveFailure(message);
                    resolved = true;
                }
            }

            // ProceedWithCommit asks Revit to recommit once at least one error has been resolved.
            // Deleting warnings alone returns Continue, which keeps the usual handling.
            return resolved ? FailureProcessingResult.ProceedWithCommit : FailureProcessingResult.Continue;
        }
    }
}
