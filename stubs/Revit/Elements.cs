// Stand-in for Revit's API (RevitAPI.dll, Autodesk.Revit.DB elements): every property reads and
// writes the element's attributes as its model file holds them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public static ElementId InvalidElementId { get; } = new ElementId(-1L);

        public ElementId(long id) { Value = id; }

        public ElementId(BuiltInCategory category) : this((long)category) { }

        public long Value { get; }

        internal static ElementId Parse(string text) => string.IsNullOrEmpty(text) ? InvalidElementId : new ElementId(long.Parse(text));

        public bool Equals(ElementId other) => other is not null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class WorksetId
    {
        public WorksetId(int id) { IntegerValue = id; }

        public int IntegerValue { get; }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static XYZ Zero { get; } = new XYZ(0, 0, 0);

        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double DistanceTo(XYZ other) => Math.Sqrt(Math.Pow(X - other.X, 2) + Math.Pow(Y - other.Y, 2) + Math.Pow(Z - other.Z, 2));

        internal static XYZ Parse(string text)
        {
            var v = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(v[0], v[1], v[2]);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", X, Y, Z);
    }

    public class Transform
    {
        /// <summary>
        /// Every transform here is the identity: Inverse is the same object and OfPoint returns the
        /// point unchanged, unlike Revit, where a box's transform can move and rotate it.
        /// </summary>
        public Transform Inverse => this;

        public XYZ OfPoint(XYZ point) => point;
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }

        public Transform Transform { get; } = new Transform();
    }

    public class Location : APIObject { }

    public class LocationPoint : Location
    {
        public XYZ Point { get; internal set; }
    }

    public abstract class Curve : APIObject { }

    public class Line : Curve
    {
        public XYZ Start { get; private set; }

        public XYZ End { get; private set; }

        public static Line CreateBound(XYZ start, XYZ end) => new Line { Start = start, End = end };
    }

    public class Parameter : APIObject
    {
        private readonly Func<string> read;
        private readonly Action<string> write;

        internal Parameter(Func<string> read, Action<string> write) { this.read = read; this.write = write; }

        public bool IsReadOnly => write == null;

        public string AsString() => read();

        /// <summary>
        /// Gives the stored text as it is, where Revit formats the value with its units.
        /// </summary>
        public string AsValueString() => read();

        public double AsDouble() => double.Parse(read() ?? "0", CultureInfo.InvariantCulture);

        public ElementId AsElementId() => ElementId.Parse(read());

        /// <summary>
        /// No read-only check: a read-only parameter has no write action, so this throws
        /// NullReferenceException, where Revit throws InvalidOperationException.
        /// </summary>
        public bool Set(string value) { write(value); return true; }

        public bool Set(int value) => Set(value.ToString(CultureInfo.InvariantCulture));

        public bool Set(double value) => Set(value.ToString(CultureInfo.InvariantCulture));

        public bool Set(ElementId value) => Set(value.ToString());
    }

    public class Category : APIObject
    {
        private readonly BuiltInCategory category;

        internal Category(BuiltInCategory category) { this.category = category; }

        public ElementId Id => new ElementId(category);

        public string Name => category.ToString().Substring(4);

        public CategoryType CategoryType =>
            category is BuiltInCategory.OST_Viewports or BuiltInCategory.OST_AreaSchemeLines ? CategoryType.Annotation : CategoryType.Model;

        /// <summary>
        /// Always empty, and Parent always null, though Revit categories can have subcategories.
        /// </summary>
        public IEnumerable<Category> SubCategories => new List<Category>();

        public Category Parent => null;

        public bool get_AllowsVisibilityControl(View view) => true;

        public bool get_Visible(View view) => !view.GetCategoryHidden(Id);
    }

    public class Settings
    {
        public IEnumerable<Category> Categories =>
            Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Select(c => new Category(c));
    }

    public class Element : APIObject
    {
        public Document Document => Doc;

        public ElementId Id => Ref("Id");

        public virtual string Name { get => Get("Name") ?? ""; set => Put("Name", value); }

        public Category Category => Get("Category") is string c ? new Category(Enum.Parse<BuiltInCategory>(c)) : null;

        public bool Pinned { get => Flag("Pinned"); set => Put("Pinned", value); }

        public WorksetId WorksetId => new WorksetId(int.Parse(Get("WorksetId") ?? "0"));

        public ElementId GroupId => Ref("GroupId");

        public ElementId OwnerViewId => Ref("OwnerViewId");

        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;

        public ElementId CreatedPhaseId => Ref("CreatedPhaseId");

        public ElementId DemolishedPhaseId => Ref("DemolishedPhaseId");

        public Location Location => Get("Location") is string p ? new LocationPoint { Point = XYZ.Parse(p) } : null;

        public ElementId GetTypeId() => Ref("TypeId");

        public bool IsHidden(View view) => Ids("HiddenIn").Contains(view.Id);

        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => Ids(returnPaintMaterials ? "PaintMaterials" : "Materials");

        /// <summary>
        /// The view is ignored; Revit can give a box specific to the view.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (Get("BoundingBox") is not string box) return null;
            var v = box.Split(' ');
            return new BoundingBoxXYZ { Min = XYZ.Parse(string.Join(' ', v.Take(3))), Max = XYZ.Parse(string.Join(' ', v.Skip(3))) };
        }

        /// <summary>
        /// Always gives a parameter, even one the element lacks, where Revit gives null.
        /// </summary>
        public virtual Parameter get_Parameter(BuiltInParameter parameter)
        {
            string key = parameter == BuiltInParameter.ELEM_PARTITION_PARAM ? "WorksetId" : parameter.ToString();
            return new Parameter(() => Get(key), value => Put(key, value));
        }

        internal bool IsModelElement => Category != null && !ViewSpecific && this is not ElementType && this is not View;

        internal bool IsVisibleIn(View view) => !IsHidden(view) && !view.GetCategoryHidden(Category.Id);
    }

    public class ElementType : Element { }

    public class View : Element
    {
        public ViewType ViewType => Enum.Parse<ViewType>(Get("ViewType") ?? DefaultViewType.ToString());

        internal virtual ViewType DefaultViewType => ViewType.Undefined;

        public bool IsTemplate => Flag("IsTemplate");

        public bool CanBePrinted => !IsTemplate && HasDetailLevel() || ViewType == ViewType.DrawingSheet;

        public bool HasDetailLevel() => ViewType is not (ViewType.Schedule or ViewType.DrawingSheet or ViewType.ProjectBrowser
            or ViewType.SystemBrowser or ViewType.Internal or ViewType.Undefined or ViewType.Report or ViewType.ColumnSchedule
            or ViewType.PanelSchedule or ViewType.CostReport or ViewType.LoadsReport or ViewType.PresureLossReport);

        public bool AreGraphicsOverridesAllowed() => HasDetailLevel();

        public ElementId ViewTemplateId { get => Ref("ViewTemplateId"); set => Put("ViewTemplateId", value); }

        public ICollection<ElementId> GetFilters() => Ids("Filters");

        public bool ArePointCloudsHidden { get => Flag(nameof(ArePointCloudsHidden)); set => Put(nameof(ArePointCloudsHidden), value); }

        public bool AreImportCategoriesHidden { get => Flag(nameof(AreImportCategoriesHidden)); set => Put(nameof(AreImportCategoriesHidden), value); }

        public bool AreAnnotationCategoriesHidden { get => Flag(nameof(AreAnnotationCategoriesHidden)); set => Put(nameof(AreAnnotationCategoriesHidden), value); }

        public bool AreCoordinationModelHandlesHidden { get => Flag(nameof(AreCoordinationModelHandlesHidden)); set => Put(nameof(AreCoordinationModelHandlesHidden), value); }

        public bool AreAnalyticalModelCategoriesHidden { get => Flag(nameof(AreAnalyticalModelCategoriesHidden)); set => Put(nameof(AreAnalyticalModelCategoriesHidden), value); }

        public bool CanCategoryBeHidden(ElementId categoryId) => true;

        public bool GetCategoryHidden(ElementId categoryId) => Ids("HiddenCategories").Contains(categoryId);

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            var hidden = Ids("HiddenCategories").Where(id => id != categoryId).ToList();
            if (hide) hidden.Add(categoryId);
            Put("HiddenCategories", string.Join(' ', hidden));
        }

        public bool CropBoxActive => Flag(nameof(CropBoxActive));

        public BoundingBoxXYZ CropBox => get_BoundingBox(this) ?? new BoundingBoxXYZ { Min = XYZ.Zero, Max = XYZ.Zero };

        public override Parameter get_Parameter(BuiltInParameter parameter)
        {
            // Schedules and legends, which can stand on several sheets, have no sheet parameters.
            if (parameter is BuiltInParameter.VIEWER_SHEET_NUMBER or BuiltInParameter.VIEWER_SHEET_NAME && ViewType is ViewType.Schedule or ViewType.Legend) return null;
            var sheet = Doc?.Elements.OfType<ViewSheet>().FirstOrDefault(s => s.GetAllPlacedViews().Contains(Id));
            if (parameter == BuiltInParameter.VIEWER_SHEET_NUMBER) return new Parameter(() => sheet?.SheetNumber, null);
            if (parameter == BuiltInParameter.VIEWER_SHEET_NAME) return new Parameter(() => sheet?.Name, null);
            return base.get_Parameter(parameter);
        }
    }

    public class View3D : View
    {
        internal override ViewType DefaultViewType => ViewType.ThreeD;

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            var view = document.Add(new View3D());
            view.Name = "3D View " + view.Id;
            view.Put("TypeId", viewFamilyTypeId);
            return view;
        }
    }

    public class ViewPlan : View
    {
        internal override ViewType DefaultViewType => ViewType.FloorPlan;
    }

    public class ViewDrafting : View
    {
        internal override ViewType DefaultViewType => ViewType.DraftingView;
    }

    public class ViewSchedule : View
    {
        internal override ViewType DefaultViewType => ViewType.Schedule;

        public bool IsTitleblockRevisionSchedule => Flag(nameof(IsTitleblockRevisionSchedule));
    }

    public class ViewSheet : View
    {
        internal override ViewType DefaultViewType => ViewType.DrawingSheet;

        public string SheetNumber { get => Get("SheetNumber") ?? ""; set => Put("SheetNumber", value); }

        public ISet<ElementId> GetAllPlacedViews() => new HashSet<ElementId>(Ids("Views"));

        /// <summary>
        /// The title block type is ignored, so no title block is placed as Revit would place one.
        /// </summary>
        public static ViewSheet Create(Document document, ElementId titleBlockTypeId)
        {
            var sheet = document.Add(new ViewSheet());
            sheet.SheetNumber = "S" + sheet.Id;
            return sheet;
        }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily => Enum.Parse<ViewFamily>(Get("ViewFamily") ?? "Invalid");
    }

    public class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId => Ref("ScheduleId");
    }

    public class StartingViewSettings : Element
    {
        public ElementId ViewId { get => Ref("ViewId"); set => Put("ViewId", value); }
    }

    public class ImportInstance : Element { }

    public class CADLinkType : ElementType { }

    public class RevitLinkType : ElementType
    {
        public PathType PathType { get => Enum.Parse<PathType>(Get("PathType") ?? "Absolute"); set => Put("PathType", value); }

        public bool IsFromLocalPath() => !(Get("Path") ?? "").Contains("://");
    }

    public class RevitLinkInstance : Element { }

    public class PointCloudInstance : Element { }

    public class Level : Element { }

    public class Grid : Element { }

    public class MultiSegmentGrid : Element
    {
        public ISet<ElementId> GetGridIds() => new HashSet<ElementId>(Ids("Grids"));
    }

    public class Group : Element
    {
        public ICollection<ElementId> UngroupMembers()
        {
            var members = Doc.Elements.Where(e => e.GroupId == Id).ToList();
            members.ForEach(e => e.Data.Remove("GroupId"));
            Doc.Delete(Id);
            return members.Select(e => e.Id).ToList();
        }
    }

    public class BasePoint : Element
    {
        public bool IsShared => Flag(nameof(IsShared));

        public XYZ Position => XYZ.Parse(Get("Position") ?? "0 0 0");
    }

    public class Phase : Element { }

    public class PhaseArray : IEnumerable<Phase>, IDisposable
    {
        private readonly List<Phase> phases;

        internal PhaseArray(IEnumerable<Phase> phases) { this.phases = phases.ToList(); }

        public int Size => phases.Count;

        public Phase this[int index] => phases[index];

        public IEnumerator<Phase> GetEnumerator() => phases.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }

    public class PhaseFilter : Element
    {
        public static PhaseFilter Create(Document document, string name)
        {
            var filter = document.Add(new PhaseFilter());
            filter.Name = name;
            return filter;
        }

        public void SetPhaseStatusPresentation(ElementOnPhaseStatus status, PhaseStatusPresentation presentation) => Put(status.ToString(), presentation);
    }

    public class ParameterFilterElement : Element { }

    public class DesignOption : Element
    {
        public bool IsPrimary => Flag(nameof(IsPrimary));
    }

    public class Material : Element
    {
        public ElementId AppearanceAssetId => Ref(nameof(AppearanceAssetId));

        public ElementId StructuralAssetId => Ref(nameof(StructuralAssetId));

        public ElementId ThermalAssetId => Ref(nameof(ThermalAssetId));
    }

    public class AppearanceAssetElement : Element { }

    public class PropertySetElement : Element { }

    public class FamilyInstance : Element { }

    public class Family : Element
    {
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Ids("Symbols"));
    }

    public class Wall : Element
    {
        /// <summary>
        /// The curve and the structural flag are ignored, so the wall gets no location.
        /// </summary>
        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural)
        {
            var wall = document.Add(new Wall());
            wall.Put("Category", BuiltInCategory.OST_Walls);
            wall.Put("LevelId", levelId);
            return wall;
        }
    }

    public class Area : Element { }

    // Project information: holds any named value written to it.
    public class ProjectInfo : Element
    {
        public Parameter LookupParameter(string name) => new Parameter(() => Get(name), value => Put(name, value));
    }

    public class Workset : APIObject
    {
        public WorksetId Id => new WorksetId(int.Parse(Get("Id")));

        public string Name => Get("Name");

        public WorksetKind Kind => Enum.Parse<WorksetKind>(Get("Kind") ?? "UserWorkset");

        public bool IsOpen => Flag(nameof(IsOpen), true);

        public bool IsVisibleByDefault => Flag(nameof(IsVisibleByDefault), true);

        /// <summary>
        /// Neither a duplicate name nor a document that is not workshared is refused here, as Revit
        /// refuses them.
        /// </summary>
        public static Workset Create(Document document, string name)
        {
            var workset = new Workset { Doc = document };
            workset.Put("Id", document.Worksets.Select(w => w.Id.IntegerValue).DefaultIfEmpty(0).Max() + 1);
            workset.Put("Name", name);
            document.Worksets.Add(workset);
            return workset;
        }
    }

    public class WorksetTable
    {
        private readonly Document document;

        internal WorksetTable(Document document) { this.document = document; }

        public Workset GetWorkset(WorksetId id) => document.Worksets.FirstOrDefault(w => w.Id.IntegerValue == id.IntegerValue);
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : Element { }
}
