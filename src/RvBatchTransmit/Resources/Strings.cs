namespace RvBatchTransmit.Resources
{
    /// <summary>
    ///     Messages of the batch processing.
    /// </summary>
    internal static class Strings
    {
        public static string AppWindow_Title_Error = "RvBatchTransmit - Error";
        public static string Processing_InvalidDestination = "Cannot find an output folder. Set the export folders first.";
        public static string Processing_Title = "Processing...";
        /// <summary>
        /// Running_Operation_Begin and Running_Operation_Begin_Grey enclose a file name: "Opening "
        /// + name + " file...".
        /// </summary>
        public static string Running_Operation_Begin = "Opening ";
        public static string Running_Operation_Begin_Grey = " file...";
        public static string Running_Operation_Initialize = "▶ Processing ";
        /// <summary>
        /// The_Input_File_1 and The_Input_File_2 enclose a path: "The input file " + path + " does
        /// not exist."
        /// </summary>
        public static string The_Input_File_1 = "The input file ";
        public static string The_Input_File_2 = " does not exist.";
        public static string Second_Chance = "The file information could not be read: the file is tried again at the end.";
        public static string Extract_Error = "This file cannot be exported.";
        public static string Processing_Separator = "--------------------------------------------------";
        public static string Operation_Open_Error = "The file could not be opened.";
        public static string Post_Check = "File closed.";
        public static string Done = "Done";
        public static string Processing_Done = "All files have been processed.";
        public static string Processing_Done_Title = "Batch Transmit";
    }
}
