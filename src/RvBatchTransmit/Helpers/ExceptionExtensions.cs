/*
 * Adds extension methods that pass an exception to the session's exception form, tagged with the
 * running assembly's version and optional extra text, either at once or on a thread-pool task.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace RvBatchTransmit.Helpers
{
    public static class ExceptionExtensions
    {
        public static void LogException(this Exception ex, bool showMessageBox = true, string information = null)
        {
            var ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // With information given, the tag reads "<version>\nInformation : <information>";
            // otherwise it is the version alone.
            if (information != null) ver += $"\nInformation : {information}";
            App.Session.ExceptionForm.Catch(ex, ver, showMessageBox);
        }

        public static void LogExceptionInBackground(this Exception ex, bool showMessageBox = true, string information = null)
        {
            // The task is discarded, so the caller never waits, and the empty catch drops anything
            // the logging itself throws.
            _ = Task.Run(() =>
            {
                try
                {
                    ex.LogException(showMessageBox, information);
                }
                catch
                {

                }
            });
        }
    }
}
