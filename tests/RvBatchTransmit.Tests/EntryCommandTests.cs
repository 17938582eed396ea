/*
 * Tests EntryCommand.Execute against a Host instead of Revit. Each test reads the returned Result,
 * the dialog text captured from the console and the session state left behind.
 */
using Autodesk.Revit.UI;
using RvUtils.Components;
using Xunit;

namespace RvBatchTransmit.Tests
{
    public class EntryCommandTests
    {
        /// <summary>
        /// Calls Execute as Revit would: an empty message and an empty ElementSet.
        /// </summary>
        private static Result Press(Host host)
        {
            string message = null;
            return new EntryCommand().Execute(new ExternalCommandData(host.UiApplication), ref message, new ElementSet());
        }

        [Fact]
        public void AnotherRevitVersionGetsTheMismatchDialogAndFails()
        {
            // The host reports version 2025, which the add-in does not match.
            using var host = new Host("2025");

            Assert.Equal(Result.Failed, Press(host));
            Assert.Contains("RvBatchTransmit: This version of RvBatchTransmit runs in Revit 2026 only.", host.Dialogs.ToString());
            // The licence check is never reached.
            Assert.Equal(LicCheckResult.NotChecked, App.Session.LicResult);
        }

        [Fact]
        public void WithoutLicenceTheServerRefusesAndNoWindowOpens()
        {
            using var host = new Host();

            // A refused licence still returns Succeeded, but App.Data stays null and the session
            // keeps the active document.
            Assert.Equal(Result.Succeeded, Press(host));
            Assert.Contains("the licence server refused the request", host.Dialogs.ToString());
            Assert.Equal(LicCheckResult.Refused, App.Session.LicResult);
            Assert.Null(App.Data);
            Assert.Same(host.UiApplication.ActiveUIDocument.Document, App.Session.Document);
        }
    }
}
