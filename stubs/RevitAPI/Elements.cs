// Stand-in for Revit's API (not Revit): an in-memory document with the elements, parameters and
// transactions that the add-in calls, so that its commands run outside Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1, OST_StructuralFraming = -2001320, OST_StructuralColumns = -2001330,
        OST_StructuralFramingOther = -2009000, OST_StructuralFramingOpening = -2009001,
        OST_StructConnections = -2009030, OST_StructConnectionPlates = -2009031,
        OST_StructConnectionProfiles = -2009032, OST_StructConnectionWelds = -2009033,
        OST_StructConnectionBolts = -2009034, OST_Assemblies = -2000267, OST_Views = -2000279
    }

    public enum BuiltInParameter { INVALID = -1, ALL_MODEL_MARK = -1001203, ELEM_FAMILY_PARAM = -1002052 }
    public enum BuiltInParameterGroup { INVALID = -1, PG_DATA, PG_GEOMETRY, PG_IDENTITY_DATA, PG_CONSTRUCTION, PG_TEXT }
    public enum StorageType { None, Integer, Double, String, ElementId }
    public enum ViewType { Undefined, FloorPlan, Elevation, ThreeD }

    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public int IntegerValue { get; }
        public override bool Equals(object obj) { return obj is ElementId other && other.IntegerValue == IntegerValue; }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(); }
        public static bool operator ==(ElementId a, ElementId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    public class Category
    {
        public Category(BuiltInCategory category) { Id = new ElementId(category); Name = category.ToString().Replace("OST_", ""); }
        public ElementId Id { get; }
        public string Name { get; }
        public static Category GetCategory(Document doc, BuiltInCategory category) { return new Category(category); }
    }

    public class Parameter
    {
        internal object value;
        public Parameter(Definition definition, StorageType storageType, object value = null, bool isReadOnly = false)
        {
            Definition = definition; StorageType = storageType; this.value = value; IsReadOnly = isReadOnly;
        }
        public Definition Definition { get; }
        public Guid GUID { get; set; }
        public BuiltInParameter BuiltIn { get; internal set; } = BuiltInParameter.INVALID;
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; }
        public bool HasValue { get { return value != null; } }
        internal Element Owner { get; set; }
        public string AsString() { return value as string; }
        public int AsInteger() { return value is int i ? i : 0; }
        public double AsDouble() { return value is double d ? d : 0; }
        /// <summary>
        /// This gives the raw value's ToString without the unit formatting Revit applies to
        /// numbers, and it is null while the parameter has no value.
        /// </summary>
        public string AsValueString() { return value?.ToString(); }
        public bool Set(string v) { return Store(StorageType.String, v); }
        public bool Set(int v) { return Store(StorageType.Integer, v); }
        public bool Set(double v) { return Store(StorageType.Double, v); }
        private bool Store(StorageType type, object v)
        {
            Owner?.Document?.CheckModifiable();
            if (IsReadOnly || type != StorageType) return false;
            value = v;
            return true;
        }
    }

    public class Element
    {
        internal readonly List<Parameter> parameters = new List<Parameter>();
        internal Guid fabricationGuid;
        public Element(BuiltInCategory category, string name)
        {
            Category = category == BuiltInCategory.INVALID ? null : new Category(category);
            Name = name;
            // Every UniqueId ends in "-0000" here, whereas Revit's ends in the element's id
            // written in hex, so no id can be read from this suffix.
            UniqueId = Guid.NewGuid().ToString() + "-0000";
            AddParameter(new Parameter(new Definition("Mark"), StorageType.String) { BuiltIn = BuiltInParameter.ALL_MODEL_MARK });
        }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; }
        public Category Category { get; }
        public string Name { get; set; }
        public Document Document { get; internal set; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public IEnumerable<Parameter> Parameters { get { return parameters; } }
        public ElementId GetTypeId() { return TypeId; }
        public Parameter get_Parameter(Guid guid) { return parameters.FirstOrDefault(p => p.GUID == guid && guid != Guid.Empty); }
        public Parameter get_Parameter(BuiltInParameter bip) { return parameters.FirstOrDefault(p => p.BuiltIn == bip); }
        public Parameter AddParameter(Parameter p) { p.Owner = this; parameters.Add(p); return p; }
        public override string ToString() { return Name + " [" + Id + "]"; }
    }

    public class ElementType : Element { public ElementType(BuiltInCategory c, string name) : base(c, name) { } }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(BuiltInCategory c, string familyName, string name) : base(c, name) { FamilyName = familyName; }
        public string FamilyName { get; }
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance(FamilySymbol symbol, string name) : base((BuiltInCategory)symbol.Category.Id.IntegerValue, name ?? symbol.Name)
        {
            Symbol = symbol; TypeId = symbol.Id;
            AddParameter(new Parameter(new Definition("Family"), StorageType.String, symbol.FamilyName, true) { BuiltIn = BuiltInParameter.ELEM_FAMILY_PARAM });
        }
        public FamilySymbol Symbol { get; }
    }

    public class AssemblyInstance : Element
    {
        private readonly List<ElementId> members;
        public AssemblyInstance(string name, IEnumerable<ElementId> memberIds) : base(BuiltInCategory.OST_Assemblies, name) { members = memberIds.ToList(); }
        public ICollection<ElementId> GetMemberIds() { return members.ToList(); }
    }

    public class FillPattern { public bool IsSolidFill { get; set; } }

    public class FillPatternElement : Element
    {
        private readonly FillPattern pattern;
        public FillPatternElement(string name, bool solid) : base(BuiltInCategory.INVALID, name) { pattern = new FillPattern { IsSolidFill = solid }; }
        public FillPattern GetFillPattern() { return pattern; }
    }

    public class ElementSet : IEnumerable<Element>
    {
        private readonly List<Element> items = new List<Element>();
        /// <summary>
        /// Insert keeps duplicates and returns nothing, whereas Revit's ElementSet ignores a second
        /// copy of an element and reports whether it was added.
        /// </summary>
        public void Insert(Element e) { items.Add(e); }
        public IEnumerator<Element> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> items;
        /// <summary>
        /// The collector starts with every element and can be enumerated with no filter applied,
        /// whereas Revit throws when a collector without a filter is iterated.
        /// </summary>
        public FilteredElementCollector(Document doc) { items = doc.AllElements; }
        public FilteredElementCollector OfCategory(BuiltInCategory c) { items = items.Where(e => e.Category != null && e.Category.Id.IntegerValue == (int)c).ToList(); return this; }
        public FilteredElementCollector OfClass(Type t) { items = items.Where(t.IsInstanceOfType).ToList(); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { items = items.Where(e => !(e is ElementType)).ToList(); return this; }
        public FilteredElementCollector WhereElementIsElementType() { items = items.Where(e => e is ElementType).ToList(); return this; }
        public IEnumerator<Element> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }

    /// <summary>Changes to the document are taken only while one transaction is started.</summary>
    public class Transaction : IDisposable
    {
        private readonly Document doc;
        private string name;
        public Transaction(Document doc) { this.doc = doc; }
        public Transaction(Document doc, string name) { this.doc = doc; this.name = name; }
        /// <summary>
        /// When no name was given to the constructor, Start still succeeds with a null name,
        /// whereas Revit requires a transaction name before it will start.
        /// </summary>
        public TransactionStatus Start() { return Start(name); }
        public TransactionStatus Start(string transactionName)
        {
            if (doc.OpenTransaction != null) throw new InvalidOperationException("Another transaction is already started: " + doc.OpenTransaction.name);
            name = transactionName; doc.OpenTransaction = this; Status = TransactionStatus.Started;
            return Status;
        }
        public TransactionStatus Status { get; private set; }
        public TransactionStatus Commit() { End(TransactionStatus.Committed); return Status; }
        /// <summary>
        /// Rolling back here only ends the transaction: changes made while it was open stay in the
        /// document, and so does everything under a transaction ended by Dispose, whereas Revit
        /// undoes them.
        /// </summary>
        public TransactionStatus RollBack() { End(TransactionStatus.RolledBack); return Status; }
        private void End(TransactionStatus status)
        {
            if (doc.OpenTransaction != this) throw new InvalidOperationException("The transaction is not started.");
            doc.OpenTransaction = null; Status = status;
        }
        public void Dispose() { if (doc.OpenTransaction == this) RollBack(); }
    }
}
