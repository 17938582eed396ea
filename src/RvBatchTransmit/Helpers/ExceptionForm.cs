using System;
using System.IO;
using Autodesk.Revit.UI;
using RvBatchTransmit.DataModels;

namespace RvBatchTransmit.Helpers
{
    /// <summary>
    ///     Writes the add-in's exceptions to its error log, and shows them when asked.
    /// </summary>
    public class ExceptionForm
    {
        /// <summary>
        /// The lock object is static, so every ExceptionForm instance shares one lock and two
        /// threads never interleave their appends to the same log.
        /// </summary>
        private static readonly object _sync = new object();
        private readonly BatchUtilities _session;

        public ExceptionForm(BatchUtilities session)
        {
            _session = session;
        }

        public void Catch(Exception ex, string information, bool show)
        {
            // AppendAllText creates the log on first use. Each entry is a local time stamp, the
            // information line, the full exception text and a blank line.
            lock (_sync)
            {
                File.AppendAllText(Path.Combine(_session.ConfigFolder, _session.ExeName + ".log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {information}\n{ex}\n\n");
            }

            // The dialog is shown outside the lock, so a modal dialog left open never blocks other
            // threads from logging.
            if (show) TaskDialog.Show(_session.ExeName, ex.Message + "\n" + information);
        }
    }
}
