using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;

namespace RvBatchTransmit.Helpers
{
    /// <summary>
    /// Stateless helpers. Configure reads App.Session.ConfigFile, so the session must exist before
    /// Configure is called.
    /// </summary>
    public static class PluginUtilities
    {
        /// <summary>
        /// One foot is exactly 304.8 mm. Revit works internally in feet, so 1000 mm becomes about
        /// 3.2808 ft.
        /// </summary>
        private const double MillimetresPerFoot = 304.8;

        // The Revit version the add-in is built for, from the version of the RevitAPI it references (26 is 2026).
        public static string GetRevitMajorVersion(Assembly assembly)
        {
            // First throws InvalidOperationException if the assembly has no "RevitAPI" reference.
            Version revitApi = assembly.GetReferencedAssemblies().First(a => a.Name == "RevitAPI").Version;
            return (2000 + revitApi.Major).ToString();
        }

        // Writes the add-in's configuration file with its help topics, unless it exists and is kept.
        public static void Configure(bool overwrite, List<string> helpTopics)
        {
            // The help topics are written one per line. An existing file is replaced only when
            // overwrite is true.
            if (overwrite || !File.Exists(App.Session.ConfigFile)) File.WriteAllLines(App.Session.ConfigFile, helpTopics);
        }

        // The time stamp that starts each log line.
        public static string LogTimestamp() => DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ");

        // Whether the parameter exists and can be set.
        public static bool IsSettable(Parameter parameter) => parameter != null && !parameter.IsReadOnly;

        // An enum name as words: "FloorPlan" is "Floor Plan".
        public static string ToWords(string name, bool lowerCase)
        {
            // A space goes between a lower-case letter or digit and the capital after it, so
            // "Purge3dViews" becomes "Purge3d Views". A run of capitals such as "IFC" is never
            // split.
            string words = Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " ");
            return lowerCase ? words.ToLower() : words;
        }

        public static double MillimetresToFeet(double millimetres) => millimetres / MillimetresPerFoot;

        public static double FeetToMillimetres(double feet) => feet * MillimetresPerFoot;

        public static XYZ GetPosition(BasePoint basePoint) => basePoint.Position;

        // A view name made safe as a file or folder name.
        public static string ToSafeFileName(string viewName) => Regex.Replace(viewName, @"[<>:""/\\|?*\x00-\x1F]", "_").Trim();
    }

    public static class ElementIdConverter
    {
        /// <summary>
        /// ElementId.Value is a 64-bit long, and this narrows it to int.
        /// </summary>
        public static int GetIntegerValue(ElementId id) => (int)id.Value;
    }
}
