using System;
using System.Collections.Generic;

namespace RvBatchTransmit.DataModels
{
    /// <summary>
    ///     The progress log of a run: its title, its lines and how many files are done. The window shows it each time it
    ///     changes.
    /// </summary>
    public class LogWriter
    {
        private bool _cancelRequested;

        public List<string> Lines { get; } = new List<string>();
        public string Title { get; private set; }
        public int FileCount { get; private set; }
        public int FinishedCount { get; private set; }
        public string LogFile { get; private set; }
        public bool IsRunning { get; private set; }

        public event Action Changed;

        public void RegisterProcessingWindow(BatchUtilities session, string title, int fileCount, object owner, string folder, string logFile)
        {
            Lines.Clear();
            Title = title;
            FileCount = fileCount;
            FinishedCount = 0;
            LogFile = logFile;
            _cancelRequested = false;
            IsRunning = true;
            Changed?.Invoke();
        }

        // level: 1 a file is finished, 0 a message, -1 a file is set aside for the second pass
        public PromptResult UpdateMessage(int level, string title, string message)
        {
            if (title != null) Title = title;
            if (message != null) Lines.Add(message);
            if (level == 1) FinishedCount++;
            else if (level == -1) FileCount++;
            Changed?.Invoke();

            return _cancelRequested ? PromptResult.Cancelled : PromptResult.Ok;
        }

        public void Cancel() => _cancelRequested = true;

        public bool CheckIfCancelled() => _cancelRequested;

        public void CloseWindow()
        {
            IsRunning = false;
            Changed?.Invoke();
        }

        public void UnRegisterWindow()
        {
            IsRunning = false;
            _cancelRequested = false;
            Changed?.Invoke();
        }
    }
}
