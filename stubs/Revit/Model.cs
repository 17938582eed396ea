// Stand-in for Revit's API (RevitAPI.dll): Revit, the host CAD system, cannot run here.
// A model file is a small XML file: a <RevitModel> root (Version, Workshared, CentralPath,
// Transmitted) and one child per element or workset, named by its class, whose attributes
// are its id, name, category, properties and parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class APIObject : IDisposable
    {
        internal Dictionary<string, string> Data = new Dictionary<string, string>();

        internal Document Doc;

        /// <summary>
        /// Always true in this stub. In Revit it becomes false once the object is deleted or its
        /// document is closed.
        /// </summary>
        public virtual bool IsValidObject => true;

        internal string Get(string key) => Data.TryGetValue(key, out var value) ? value : null;

        internal void Put(string key, object value) => Data[key] = Convert.ToString(value, CultureInfo.InvariantCulture);

        internal bool Flag(string key, bool fallback = false) => Get(key) is string v ? bool.Parse(v) : fallback;

        internal ElementId Ref(string key) => ElementId.Parse(Get(key));

        internal List<ElementId> Ids(string key) =>
            (Get(key) ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(ElementId.Parse).ToList();

        /// <summary>
        /// Empty in this stub, where Revit's Dispose releases the object it wraps.
        /// </summary>
        public void Dispose() { }
    }

    internal static class ModelFile
    {
        internal const string CurrentVersion = "2026";

        // Reads the root only, as Revit reads a file's basic information without opening it.
        internal static Dictionary<string, string> ReadRoot(string path)
        {
            using var reader = XmlReader.Create(path);
            reader.MoveToContent();
            if (reader.Name != "RevitModel") throw new InvalidDataException($"{path} is not a Revit model.");
            var root = new Dictionary<string, string>();
            while (reader.MoveToNextAttribute()) root[reader.Name] = reader.Value;
            return root;
        }

        internal static Document Load(string path)
        {
            ReadRoot(path);
            var document = new Document { Data = XDocument.Load(path).Root.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value) };
            foreach (var child in XDocument.Load(path).Root.Elements())
            {
                string name = child.Name.LocalName;
                var type = typeof(APIObject).Assembly.GetType("Autodesk.Revit.DB." + name)
                           ?? typeof(APIObject).Assembly.GetType("Autodesk.Revit.DB.Architecture." + name)
                           ?? throw new InvalidDataException($"Unknown element class {name} in {path}.");
                var item = (APIObject)Activator.CreateInstance(type, true);
                item.Doc = document;
                item.Data = child.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);
                if (item is Workset workset) document.Worksets.Add(workset);
                else document.Elements.Add((Element)item);
            }
            return document;
        }

        internal static void Write(Document document, string path)
        {
            static XElement Node(APIObject o) => new XElement(o.GetType().Name, o.Data.Select(kv => new XAttribute(kv.Key, kv.Value ?? "")));
            var root = new XElement("RevitModel", document.Data.Select(kv => new XAttribute(kv.Key, kv.Value ?? "")));
            root.Add(document.Worksets.Select(Node), document.Elements.Select(Node));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            new XDocument(root).Save(path);
        }

        // What an export writes: the format, the view, the elements it shows and the options used.
        internal static void Export(Document document, string folder, string name, string format, IEnumerable<View> views, object options, IEnumerable<string> extra = null)
        {
            var lines = new List<string> { $"Format: {format}", $"Model: {document.Title}" };
            foreach (var view in views)
            {
                lines.Add($"View: {view?.Name ?? "Model"}");
                lines.AddRange(document.Elements.Where(e => e.IsModelElement && (view == null || e.IsVisibleIn(view)))
                    .Select(e => $"Element: {e.Id} {e.GetType().Name} {e.Name}"));
            }
            lines.AddRange(options.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => $"Option: {p.Name}={Convert.ToString(p.GetValue(options), CultureInfo.InvariantCulture)}"));
            if (extra != null) lines.AddRange(extra);
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, name + "." + format.ToLowerInvariant()), lines);
        }
    }
}
