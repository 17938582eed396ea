// Stand-in for Revit's API (RevitAPI.dll, Autodesk.Revit.DB documents): a Document is the
// in-memory model of one model file; collectors and filters filter its elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class Document : APIObject
    {
        internal readonly List<Element> Elements = new List<Element>();

        internal readonly List<Workset> Worksets = new List<Workset>();

        internal Application Application;

        // Counts deletions: an element iterator cannot proceed past a change of the model.
        internal int Changes;

        private bool isValid = true;

        public override bool IsValidObject => isValid;

        public string PathName { get; internal set; } = "";

        public string Title => Path.GetFileNameWithoutExtension(PathName.Length > 0 ? PathName : Get("CentralPath") ?? "Project1");

        public bool IsWorkshared => Flag("Workshared");

        public bool IsModelInCloud { get; internal set; }

        public Guid WorksharingCentralGUID => Guid.Empty;

        public ModelPath GetWorksharingCentralModelPath() => IsWorkshared && Get("CentralPath") is string p && p.Length > 0 ? new FilePath(p) : null;

        public PhaseArray Phases => new PhaseArray(Elements.OfType<Phase>());

        public Settings Settings { get; } = new Settings();

        public ProjectInfo ProjectInformation => Elements.OfType<ProjectInfo>().FirstOrDefault() ?? Add(new ProjectInfo());

        public PrintManager PrintManager { get; } = new PrintManager();

        public Element GetElement(ElementId id) => id == null ? null : Elements.FirstOrDefault(e => e.Id == id);

        internal T Add<T>(T element) where T : Element
        {
            element.Doc = this;
            element.Put("Id", Elements.Select(e => e.Id.Value).DefaultIfEmpty(0).Max() + 1);
            Elements.Add(element);
            return element;
        }

        // Deleting an element deletes what depends on it: what its view owns and the instances of its type.
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var element = GetElement(elementId) ?? throw new ArgumentException($"Element {elementId} is not in the document.");
            var deleted = new List<ElementId>();
            void Remove(Element e)
            {
                if (!Elements.Remove(e)) return;
                Changes++;
                deleted.Add(e.Id);
                Elements.Where(d => d.OwnerViewId == e.Id || d.GetTypeId() == e.Id).ToList().ForEach(Remove);
            }
            Remove(element);
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.SelectMany(Delete).ToList();

        // Element types that no element uses.
        public ICollection<ElementId> GetUnusedElements(ISet<ElementId> categories) =>
            Elements.OfType<ElementType>().Where(t => !Elements.Any(e => e.GetTypeId() == t.Id)).Select(t => t.Id).ToList();

        public bool IsBackgroundCalculationInProgress() => false;

        public void Regenerate() { }

        public WorksetTable GetWorksetTable() => new WorksetTable(this);

        /// <summary>
        /// Closes any document, the active one included, which Revit refuses to close.
        /// </summary>
        public bool Close(bool saveModified)
        {
            if (saveModified) Save();
            isValid = false;
            Application?.OpenDocuments.Remove(this);
            return true;
        }

        public void Save() => ModelFile.Write(this, PathName);

        public void SaveCloudModel() => Save();

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (File.Exists(filepath) && !options.OverwriteExistingFile) throw new IOException($"{filepath} exists.");
            if (IsWorkshared && options.WorksharingOptions?.SaveAsCentral == true) Put("CentralPath", filepath);
            Put("Version", ModelFile.CurrentVersion);
            ModelFile.Write(this, filepath);
            PathName = filepath;
            IsModelInCloud = false;
        }

        public void SynchronizeWithCentral(TransactWithCentralOptions transactOptions, SynchronizeWithCentralOptions syncOptions)
        {
            if (GetWorksharingCentralModelPath() is not FilePath central) throw new InvalidOperationException("The document has no central model.");
            ModelFile.Write(this, central.Path);
        }

        public void EnableCloudWorksharing() => Put("Workshared", true);

        public bool Export(string folder, string name, NavisworksExportOptions options)
        {
            var view = options.ExportScope == NavisworksExportScope.View ? (View)GetElement(options.ViewId) : null;
            ModelFile.Export(this, folder, name, "NWC", new[] { view }, options);
            return true;
        }

        public bool Export(string folder, string name, IFCExportOptions options)
        {
            var extra = options.Options.Select(kv => $"Option: {kv.Key}={kv.Value}")
                .Concat(ProjectInformation.Data.Select(kv => $"ProjectInformation: {kv.Key}={kv.Value}"));
            ModelFile.Export(this, folder, name, "IFC", new[] { GetElement(options.FilterViewId) as View }, options, extra);
            return true;
        }

        public bool Export(string folder, string name, ICollection<ElementId> views, DWGExportOptions options)
        {
            ModelFile.Export(this, folder, name, "DWG", views.Select(id => (View)GetElement(id)), options);
            return true;
        }

        /// <summary>
        /// Never reads the file and ignores the load options: each call adds a new empty Family
        /// named after the file, unlike Revit, which loads it from the file.
        /// </summary>
        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            family = Add(new Family());
            family.Name = Path.GetFileNameWithoutExtension(filename);
            return true;
        }
    }

    public class DocumentSet : IEnumerable<Document>
    {
        internal readonly List<Document> Items = new List<Document>();

        public IEnumerator<Document> GetEnumerator() => Items.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document document;
        private IEnumerable<Element> elements;

        /// <summary>
        /// Revit refuses to iterate or extract from a collector with no filter applied; this stub
        /// allows it.
        /// </summary>
        public FilteredElementCollector(Document document) { this.document = document; elements = document.Elements.ToList(); }

        /// <summary>
        /// Revit's view collector takes the elements visible in the view; this one takes only those
        /// the view owns.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) { this.document = document; elements = document.Elements.Where(e => e.OwnerViewId == viewId).ToList(); }

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            elements = elements.Where(predicate).ToList();
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

        public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(e => e.Get("Category") == category.ToString());

        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => e is not ElementType);

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.Passes);

        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();

        public IList<Element> ToElements() => elements.ToList();

        public int GetElementCount() => elements.Count();

        public IEnumerator<Element> GetEnumerator()
        {
            int changes = document.Changes;
            foreach (var element in elements)
            {
                yield return element;
                if (document.Changes != changes) throw new InvalidOperationException("The iterator cannot proceed due to changes made to the Revit model.");
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }

    public abstract class ElementFilter : IDisposable
    {
        internal abstract bool Passes(Element element);

        public void Dispose() { }
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type) { this.type = type; }

        internal override bool Passes(Element element) => type.IsInstanceOfType(element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;
        private readonly bool inverted;

        public ElementCategoryFilter(BuiltInCategory category, bool inverted = false) { this.category = category; this.inverted = inverted; }

        internal override bool Passes(Element element) => (element.Get("Category") == category.ToString()) != inverted;
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly ICollection<ElementId> categoryIds;

        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) { this.categoryIds = categoryIds; }

        internal override bool Passes(Element element) => element.Category != null && categoryIds.Contains(element.Category.Id);
    }

    public class ElementWorksetFilter : ElementFilter
    {
        private readonly WorksetId worksetId;

        public ElementWorksetFilter(WorksetId worksetId) { this.worksetId = worksetId; }

        internal override bool Passes(Element element) => element.WorksetId.IntegerValue == worksetId.IntegerValue;
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly IList<ElementFilter> filters;

        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters; }

        public LogicalOrFilter(ElementFilter first, ElementFilter second) : this(new List<ElementFilter> { first, second }) { }

        internal override bool Passes(Element element) => filters.Any(f => f.Passes(element));
    }

    public class FilteredWorksetCollector : IEnumerable<Workset>
    {
        private IEnumerable<Workset> worksets;

        public FilteredWorksetCollector(Document document) { worksets = document.Worksets.ToList(); }

        public FilteredWorksetCollector OfKind(WorksetKind kind)
        {
            worksets = worksets.Where(w => w.Kind == kind).ToList();
            return this;
        }

        public IList<Workset> ToWorksets() => worksets.ToList();

        public IEnumerator<Workset> GetEnumerator() => worksets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Start and Commit always report success and Dispose does nothing, so unlike Revit an
    /// uncommitted transaction is never rolled back and changes outside a transaction are not
    /// refused.
    /// </summary>
    public class Transaction : IDisposable
    {
        public Transaction(Document document, string name = null) { }

        public TransactionStatus Start() => TransactionStatus.Started;

        public TransactionStatus Start(string name) => TransactionStatus.Started;

        public TransactionStatus Commit() => TransactionStatus.Committed;

        public void Dispose() { }
    }

    public class TransactionGroup : IDisposable
    {
        public TransactionGroup(Document document) { }

        public TransactionStatus Start(string name) => TransactionStatus.Started;

        public TransactionStatus Assimilate() => TransactionStatus.Committed;

        public void Dispose() { }
    }

    public static class WorksharingUtils
    {
        // An element that another user has borrowed (its Owner) cannot be checked out.
        public static ICollection<ElementId> CheckoutElements(Document document, ICollection<ElementId> elementIds) =>
            elementIds.Where(id => document.GetElement(id)?.Get("Owner") == null).ToList();

        public static void RelinquishOwnership(Document document, RelinquishOptions generalCategories, TransactWithCentralOptions options) { }
    }

    public static class OptionalFunctionalityUtils
    {
        /// <summary>
        /// Always true here; in Revit this depends on the Navisworks exporter being installed.
        /// </summary>
        public static bool IsNavisworksExporterAvailable() => true;
    }

    public class PrintManager : IDisposable
    {
        public PrintSetup PrintSetup { get; } = new PrintSetup();

        public void Dispose() { }
    }

    public class PrintSetup
    {
        public object InSession { get; } = "<In-Session>";

        public object CurrentPrintSetting { get; set; }
    }

    public class DefinitionFile
    {
        public string Filename { get; internal set; }
    }
}
