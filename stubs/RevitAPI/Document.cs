// Stand-in for Revit's API (not Revit): the document, references, sub-elements, views and
// parameter bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly Dictionary<int, Element> elements = new Dictionary<int, Element>();
        private int nextId = 1000;
        internal Transaction OpenTransaction;
        public Document(ApplicationServices.Application app, string title)
        {
            Application = app; Title = title; ParameterBindings = new BindingMap(this);
            app.documents.Add(this);
        }
        public ApplicationServices.Application Application { get; }
        public string Title { get; }
        public View ActiveView { get; set; }
        public BindingMap ParameterBindings { get; }
        public IEnumerable<Element> AllElements { get { return elements.Values; } }
        public List<ElementId> DeletedIds { get; } = new List<ElementId>();

        /// <summary>
        /// Add needs no started transaction here and binds the current shared parameters straight
        /// away, while Revit refuses to create elements outside a started transaction.
        /// </summary>
        public T Add<T>(T e) where T : Element
        {
            e.Id = new ElementId(nextId++); e.Document = this; elements[e.Id.IntegerValue] = e;
            ParameterBindings.AddBoundParameters(e);
            return e;
        }
        internal void CheckModifiable()
        {
            if (OpenTransaction == null) throw new InvalidOperationException("Modification of the document is forbidden outside a started transaction.");
        }
        public Element GetElement(ElementId id) { return id != null && elements.TryGetValue(id.IntegerValue, out Element e) ? e : null; }
        public Element GetElement(Reference r) { return r == null ? null : GetElement(r.ElementId); }
        public Element GetElement(string uniqueId) { return elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId); }
        public Subelement GetSubelement(Reference r) { return r?.Subelement; }
        /// <summary>
        /// Only the given id is removed and returned, while Revit also deletes the elements that
        /// depend on it and returns their ids as well.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId id)
        {
            CheckModifiable();
            if (!elements.Remove(id.IntegerValue)) throw new ArgumentException("The element does not exist.");
            DeletedIds.Add(id);
            return new List<ElementId> { id };
        }
    }

    public class Reference
    {
        public Reference(Element e) { ElementId = e.Id; }
        internal Reference(Subelement s) { ElementId = s.Element.Id; Subelement = s; }
        public ElementId ElementId { get; }
        internal Subelement Subelement { get; }
    }

    public abstract class ParameterValue { }
    public class StringParameterValue : ParameterValue { public StringParameterValue() { } public StringParameterValue(string v) { Value = v; } public string Value { get; set; } }
    public class IntegerParameterValue : ParameterValue { public IntegerParameterValue() { } public IntegerParameterValue(int v) { Value = v; } public int Value { get; set; } }
    public class DoubleParameterValue : ParameterValue { public DoubleParameterValue() { } public DoubleParameterValue(double v) { Value = v; } public double Value { get; set; } }

    /// <summary>A part of a steel connection; its parameters are addressed by the ids of their SharedParameterElements.</summary>
    public class Subelement
    {
        internal readonly Dictionary<int, ParameterValue> values = new Dictionary<int, ParameterValue>();
        internal Guid fabricationGuid;
        public Subelement(StructuralConnectionHandler element, BuiltInCategory category, string name, BoundingBoxXYZ box)
        {
            Element = element; Category = new Category(category); Name = name; Box = box;
            UniqueId = element.UniqueId + "-sub-" + name;
        }
        public Element Element { get; }
        public string Name { get; }
        public string UniqueId { get; }
        public Category Category { get; }
        public BoundingBoxXYZ Box { get; }
        public Reference GetReference() { return new Reference(this); }
        public BoundingBoxXYZ GetBoundingBox(View view) { return Box; }
        public IList<ElementId> GetAllParameters() { return values.Keys.Select(k => new ElementId(k)).ToList(); }
        public ParameterValue GetParameterValue(ElementId id) { return values.TryGetValue(id.IntegerValue, out ParameterValue v) ? v : null; }
        public void SetParameterValue(ElementId id, ParameterValue v)
        {
            Element.Document.CheckModifiable();
            if (!values.ContainsKey(id.IntegerValue)) throw new ArgumentException("The sub-element has no such parameter.");
            values[id.IntegerValue] = v;
        }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; } public byte Green { get; } public byte Blue { get; }
        public override string ToString() { return Red + "," + Green + "," + Blue; }
    }

    public class OverrideGraphicSettings
    {
        public Color SurfaceForegroundPatternColor { get; private set; }
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public int Transparency { get; private set; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color c) { SurfaceForegroundPatternColor = c; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetSurfaceTransparency(int t) { Transparency = t; return this; }
        public override string ToString() { return SurfaceForegroundPatternColor == null ? "none" : "colour " + SurfaceForegroundPatternColor + ", transparency " + Transparency; }
    }

    public class View : Element
    {
        internal SpatialFieldManager fieldManager;
        private readonly Dictionary<int, OverrideGraphicSettings> overrides = new Dictionary<int, OverrideGraphicSettings>();
        public View(ViewType type, string name) : base(BuiltInCategory.OST_Views, name) { ViewType = type; }
        public ViewType ViewType { get; }
        private ElementId styleId = ElementId.InvalidElementId;
        public ElementId AnalysisDisplayStyleId { get { return styleId; } set { Document.CheckModifiable(); styleId = value; } }
        public void SetElementOverrides(ElementId id, OverrideGraphicSettings s) { Document.CheckModifiable(); overrides[id.IntegerValue] = s; }
        public OverrideGraphicSettings GetElementOverrides(ElementId id) { return overrides.TryGetValue(id.IntegerValue, out OverrideGraphicSettings s) ? s : new OverrideGraphicSettings(); }
    }

    public class Definition { public Definition(string name) { Name = name; } public string Name { get; } }
    public class ExternalDefinition : Definition
    {
        public ExternalDefinition(string name, Guid guid, StorageType type) : base(name) { GUID = guid; StorageType = type; }
        public Guid GUID { get; }
        public StorageType StorageType { get; }
    }
    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameterGroup group) : base(name) { ParameterGroup = group; }
        public BuiltInParameterGroup ParameterGroup { get; }
    }
    public class DefinitionGroup
    {
        public DefinitionGroup(string name) { Name = name; }
        public string Name { get; }
        public List<Definition> Definitions { get; } = new List<Definition>();
    }
    public class DefinitionFile
    {
        public DefinitionFile(string filename) { Filename = filename; }
        public string Filename { get; }
        public List<DefinitionGroup> Groups { get; } = new List<DefinitionGroup>();
    }

    public class CategorySet : List<Category> { public bool Insert(Category c) { if (Contains(c)) return false; Add(c); return true; } public new bool Contains(Category c) { return this.Any(x => x.Id == c.Id); } }
    public abstract class Binding { }
    public abstract class ElementBinding : Binding { protected ElementBinding(CategorySet cats) { Categories = cats; } public CategorySet Categories { get; } }
    public class InstanceBinding : ElementBinding { public InstanceBinding(CategorySet cats) : base(cats) { } }

    public class SharedParameterElement : Element
    {
        private readonly InternalDefinition definition;
        public SharedParameterElement(string name, Guid guid, BuiltInParameterGroup group) : base(BuiltInCategory.INVALID, name) { GuidValue = guid; definition = new InternalDefinition(name, group); }
        public Guid GuidValue { get; }
        public InternalDefinition GetDefinition() { return definition; }
    }

    /// <summary>A bound parameter appears, empty, on every element and sub-element of the bound categories.</summary>
    public class BindingMap
    {
        private readonly Document doc;
        internal readonly List<Tuple<SharedParameterElement, ExternalDefinition, ElementBinding>> bindings = new List<Tuple<SharedParameterElement, ExternalDefinition, ElementBinding>>();
        internal BindingMap(Document doc) { this.doc = doc; }
        public int Size { get { return bindings.Count; } }
        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            doc.CheckModifiable();
            ExternalDefinition def = definition as ExternalDefinition;
            if (def == null || bindings.Any(b => b.Item2.GUID == def.GUID)) return false;
            SharedParameterElement spe = doc.AllElements.OfType<SharedParameterElement>().FirstOrDefault(s => s.GuidValue == def.GUID)
                ?? doc.Add(new SharedParameterElement(def.Name, def.GUID, group));
            bindings.Add(Tuple.Create(spe, def, (ElementBinding)binding));
            foreach (Element e in doc.AllElements.ToList()) AddBoundParameters(e);
            return true;
        }
        public IEnumerable<string> Describe() { return bindings.Select(b => b.Item2.Name + " -> " + string.Join(", ", b.Item3.Categories.Select(c => c.Name))); }
        internal void AddBoundParameters(Element e)
        {
            foreach (var b in bindings)
            {
                if (!(e is ElementType) && e.Category != null && b.Item3.Categories.Contains(e.Category) && e.get_Parameter(b.Item2.GUID) == null)
                    e.AddParameter(new Parameter(b.Item2, b.Item2.StorageType) { GUID = b.Item2.GUID });
                // Bound parameters that are not Integer, Double ones included, get an empty
                // StringParameterValue on sub-elements here, where Revit would hold a
                // DoubleParameterValue for a Double parameter.
                if (e is StructuralConnectionHandler h)
                    foreach (Subelement s in h.GetSubelements())
                        if (b.Item3.Categories.Contains(s.Category) && !s.values.ContainsKey(b.Item1.Id.IntegerValue))
                            s.values[b.Item1.Id.IntegerValue] = b.Item2.StorageType == StorageType.Integer ? (ParameterValue)new IntegerParameterValue() : new StringParameterValue();
            }
        }
    }
}
