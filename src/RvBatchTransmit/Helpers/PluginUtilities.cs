using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;

namespace RvBatchTransmit.Helpers
{
    public static class PluginUtilities
    {
        private const double MillimetresPerFoot = 304.8;

        // The Revit version the add-in is built for, from the version of the RevitAPI it references (26 is 2026).
        public static string GetRevitMajorVersion(Assembly assembly)
        {
            Version revitApi = assembly.GetReferencedAssemblies().First(a => a.Name == "RevitAPI").Version;
            return (2000 + revitApi.Major).ToString();
        }

        // Writes the add-in's configuration file with its help topics, unless it exists and is kept.
        public static void Configure(bool overwrite, List<string> helpTopics)
        {
            if (overwrite || !File.Exists(App.Session.ConfigFile)) File.WriteAllLines(App.Session.ConfigFile, helpTopics);
        }

        // The time stamp that starts each log line.
        public static string x72ee37a008e328f1() => DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ");

        // Whether the parameter exists and can be set.
        public static bool x0e730fdab2671cbd(Parameter parameter) => parameter != null && !parameter.IsReadOnly;

        // An enum name as words: "FloorPlan" is "Floor Plan".
        public static string x65448c6d3d225631(string name, bool lowerCase)
        {
            string words = Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " ");
            return lowerCase ? words.ToLower() : words;
        }

        public static double x40c769b614b46c1c(double millimetres) => millimetres / MillimetresPerFoot;

        public static double x175a380799fcbcfb(double feet) => feet * MillimetresPerFoot;

        public static XYZ x7e10b87318d3047d(BasePoint basePoint) => basePoint.Position;

        // A view name made safe as a file or folder name.
        public static string xf8bc232305ac3ff8(string viewName) => Regex.Replace(viewName, @"[<>:""/\\|?*\x00-\x1F]", "_").Trim();
    }

    public static class ElementIdConverter
    {
        public static int x6d58bcd61c285530(ElementId id) => (int)id.Value;
    }
}
