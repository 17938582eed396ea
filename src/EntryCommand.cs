/*
 * Ribbon command that stores the current Revit application and document in the shared session,
 * refuses to run when the add-in's Revit version differs from the running one, and opens the batch
 * window only once the license result is Ok or Finish.
 */
using System;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RvBatchTransmit.Helpers;
using RvUtils.Components;

namespace RvBatchTransmit;

[Transaction(TransactionMode.Manual)]
[Obfuscation(Exclude = true, ApplyToMembers = false)]
public class EntryCommand : IExternalCommand
{
    public virtual Result Execute(
        ExternalCommandData
            commandData,
        ref string? message,
        ElementSet elements
    )
    {
        try
        {
            var cmdApp = commandData.Application;

            App.Session.UiApplication = cmdApp;
            App.Session.Application = cmdApp.Application;
            App.Session.Document = cmdApp.ActiveUIDocument.Document;
            App.Session.UiDocument = new UIDocument(App.Session.Document);

            // VersionNumber is trimmed first, so surrounding whitespace does not cause a mismatch.
            if (App.Session.MajorRv != cmdApp.Application.VersionNumber.Trim())
            {
                TaskDialog.Show(PropertyKeys.VersionMismatchTitle(), PropertyKeys.VersionMismatchMessage());

                return Result.Failed;
            }

            // LicResult is read again after the license dialog, so the window opens only if that
            // dialog left the result at Ok or Finish; otherwise the command still returns
            // Succeeded.
            if (App.Session.LicResult is not (
                    LicCheckResult.Ok or LicCheckResult.Finish))
                App.Session.ShowLicUiEvent();

            if (App.Session.LicResult is LicCheckResult.Ok or LicCheckResult.Finish)
                App.ShowBatchWindow();

            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            ExceptionExtensions.LogException(ex, true, null);

            return Result.Failed;
        }
    }
}
