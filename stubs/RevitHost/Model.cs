// Stand-in for the Revit host (not Revit): reads a model file into the stand-in document, runs a
// command as a button click does, and describes the document so that its changes can be printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace RevitHost
{
    /// <summary>
    /// A model file: &lt;model version language view&gt; holding sharedparameter, type (with param),
    /// instance (steel beam), plate and weld (single steel objects), connection (plate, profile,
    /// weld, bolt sub-elements) and assembly entries. Welds and bolts name the ids they connect.
    /// </summary>
    public class Model
    {
        public Application App { get; }
        public Document Doc { get; }
        private readonly Dictionary<string, object> byId = new Dictionary<string, object>();
        private readonly Dictionary<object, string> labels = new Dictionary<object, string>();

        public Model(string xml)
        {
            XElement root = XElement.Parse(xml);
            Database.Current = new Database();
            App = new Application((string)root.Attribute("version") ?? "2024", (LanguageType)Enum.Parse(typeof(LanguageType), (string)root.Attribute("language") ?? "English_USA"));
            Doc = new Document(App, "model");
            Doc.Add(new FillPatternElement("Hatch", false));
            Doc.Add(new FillPatternElement("<Solid fill>", true));
            Doc.ActiveView = Doc.Add(new View((string)root.Attribute("view") == "plan" ? ViewType.FloorPlan : ViewType.ThreeD, "View"));
            var links = new List<Tuple<ConnectorPattern, string>>();
            foreach (XElement e in root.Elements())
            {
                string id = (string)e.Attribute("id");
                switch (e.Name.LocalName)
                {
                    case "sharedparameter":
                        Doc.Add(new SharedParameterElement(id, new Guid((string)e.Attribute("guid")), BuiltInParameterGroup.PG_DATA));
                        break;
                    case "type":
                        Register(id, Params(Doc.Add(new FamilySymbol(Category(e, BuiltInCategory.OST_StructuralFraming), (string)e.Attribute("family"), (string)e.Attribute("name") ?? id)), e));
                        break;
                    case "instance":
                        FamilyInstance fi = Params(Doc.Add(new FamilyInstance((FamilySymbol)byId[(string)e.Attribute("type")], (string)e.Attribute("name"))), e);
                        Register(id, fi);
                        if ((string)e.Attribute("steel") != "no")
                            SteelElementProperties.Link(fi, null, Steel(e, fi.Symbol.Name, links));
                        break;
                    case "plate":
                    case "weld":
                    case "bolt":
                        var proxy = Doc.Add(new SteelProxyElement(Category(e, e.Name == "plate" ? BuiltInCategory.OST_StructConnectionPlates : e.Name == "weld" ? BuiltInCategory.OST_StructConnectionWelds : BuiltInCategory.OST_StructConnectionBolts), id,
                            e.Name == "plate" ? GeomObjectType.Plate_Single : e.Name == "weld" ? GeomObjectType.Weld_Single : GeomObjectType.Bolt_Single));
                        Register(id, proxy);
                        SteelElementProperties.Link(proxy, null, Steel(e, null, links));
                        break;
                    case "connection":
                        StructuralConnectionHandler h = Doc.Add(new StructuralConnectionHandler(id));
                        Register(id, h);
                        foreach (XElement s in e.Elements())
                        {
                            string sid = (string)s.Attribute("id");
                            BuiltInCategory c = Category(s, s.Name == "plate" ? BuiltInCategory.OST_StructConnectionPlates : s.Name == "profile" ? BuiltInCategory.OST_StructConnectionProfiles : s.Name == "weld" ? BuiltInCategory.OST_StructConnectionWelds : BuiltInCategory.OST_StructConnectionBolts);
                            Subelement sub = h.AddSubelement(c, sid, Box((string)s.Attribute("box")));
                            Register(sid, sub);
                            SteelElementProperties.Link(h, sub, Steel(s, (string)s.Attribute("profile"), links));
                        }
                        break;
                    case "assembly":
                        Register(id, Doc.Add(new AssemblyInstance(id, ((string)e.Attribute("members")).Split(' ').Select(m => ((Element)byId[m]).Id))));
                        break;
                }
            }
            foreach (var link in links)
                link.Item1.Connect(link.Item2.Split(' ').Select(m => FilerObject.GetFilerObjectByHandle(HandleOf(m))).ToArray(), link.Item1.AssemblyLocation);
        }

        private void Register(string id, object o) { byId[id] = o; labels[o] = id; }

        private static BuiltInCategory Category(XElement e, BuiltInCategory fallback)
        {
            string c = (string)e.Attribute("category");
            return c == null ? fallback : (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), c);
        }

        private static double Number(XElement e, string name) { return double.Parse((string)e.Attribute(name) ?? "0", CultureInfo.InvariantCulture); }

        private static BoundingBoxXYZ Box(string text)
        {
            double[] v = (text ?? "0 0 0 1 1 1").Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new BoundingBoxXYZ { Min = new XYZ(v[0], v[1], v[2]), Max = new XYZ(v[3], v[4], v[5]) };
        }

        private T Params<T>(T elem, XElement e) where T : Element
        {
            foreach (XElement p in e.Elements("param"))
            {
                bool integer = (string)p.Attribute("type") == "Integer";
                string v = (string)p.Attribute("value");
                elem.AddParameter(new Parameter(new Definition((string)p.Attribute("name") ?? "param"), integer ? StorageType.Integer : StorageType.String, v == null ? null : integer ? (object)int.Parse(v) : v) { GUID = new Guid((string)p.Attribute("guid")) });
            }
            return elem;
        }

        private static FilerObject Steel(XElement e, string profile, List<Tuple<ConnectorPattern, string>> links)
        {
            FilerObject fo;
            switch (e.Name.LocalName)
            {
                case "plate": fo = new Plate(Number(e, "thickness"), Number(e, "width"), Number(e, "length")); break;
                case "weld": fo = new WeldPattern(); break;
                case "bolt": fo = new ScrewBoltPattern(); break;
                default: fo = new Beam(profile, Number(e, "length")); break;
            }
            if (fo is ConnectorPattern cp)
            {
                cp.AssemblyLocation = (string)e.Attribute("location") == "site" ? AtomicElement.eAssemblyLocation.kSite : AtomicElement.eAssemblyLocation.kInShop;
                links.Add(Tuple.Create(cp, (string)e.Attribute("connects") ?? ""));
            }
            return Database.Current.Add(fo);
        }

        /// <summary>The element or sub-element with this model id.</summary>
        public object this[string id] { get { return byId[id]; } }

        public Reference Ref(string id)
        {
            object o = byId[id];
            return o is Subelement s ? s.GetReference() : new Reference((Element)o);
        }

        public string HandleOf(string id)
        {
            return Database.Current.getUidDictionary().GetHandle(SteelElementProperties.GetFabricationUniqueID(Doc, Ref(id)));
        }

        /// <summary>Runs the command as a button click does, with these picks, one per pick call.</summary>
        public Result Run(IExternalCommand command, params string[] picks)
        {
            UIApplication uiApp = new UIApplication(App, new UIDocument(Doc, picks.Select(p => (IList<Reference>)p.Split(',').Select(Ref).ToList())));
            string message = "";
            return command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
        }

        public string Label(object o)
        {
            return labels.TryGetValue(o, out string l) ? l : o is Element e ? e.Name : ((Subelement)o).Name;
        }

        /// <summary>The document as text, one entry per fact, for comparing before and after.</summary>
        public SortedDictionary<string, string> Describe()
        {
            var d = new SortedDictionary<string, string>();
            foreach (Element e in Doc.AllElements.Where(x => !(x is ElementType) && x.Category != null))
            {
                d["element " + Label(e)] = "present";
                foreach (Parameter p in e.Parameters.Where(x => x.BuiltIn != BuiltInParameter.ELEM_FAMILY_PARAM))
                    d["parameter " + Label(e) + " / " + p.Definition.Name] = p.HasValue ? p.AsValueString() : "(empty)";
                OverrideGraphicSettings o = Doc.ActiveView.GetElementOverrides(e.Id);
                if (o.SurfaceForegroundPatternColor != null) d["override " + Label(e)] = o.ToString();
                if (e is StructuralConnectionHandler h)
                    foreach (Subelement s in h.GetSubelements())
                        foreach (ElementId pid in s.GetAllParameters())
                            d["parameter " + Label(s) + " / " + Doc.GetElement(pid).Name] = ValueText(s.GetParameterValue(pid));
            }
            foreach (ElementId id in Doc.DeletedIds) d["deleted " + id] = "deleted";
            foreach (string b in Doc.ParameterBindings.Describe()) d["binding " + b] = "bound";
            foreach (FilerObject fo in Database.Current.Objects)
                if (fo is ConnectorPattern cp)
                    d["connection " + LabelOfHandle(cp.Handle)] = string.Join(" ", cp.ConnectedHandles.Select(LabelOfHandle));
            SpatialFieldManager sfm = SpatialFieldManager.GetSpatialFieldManager(Doc.ActiveView);
            if (sfm != null && sfm.Primitives.Count > 0)
                d["painted faces"] = sfm.Primitives.Count + ", values " + string.Join(" ", sfm.Primitives.Values.Select(p => p.Item2 == null ? "none" : string.Join("/", p.Item2.Values.SelectMany(v => v.Values))).Distinct());
            return d;
        }

        private static string ValueText(ParameterValue v)
        {
            object value = v is StringParameterValue s ? s.Value : v is IntegerParameterValue i ? (object)i.Value : v is DoubleParameterValue dv ? (object)dv.Value : null;
            return value == null || value as string == "" ? "(empty)" : value.ToString();
        }

        private string LabelOfHandle(string handle)
        {
            Reference r = SteelElementProperties.GetReference(Doc, FilerObject.GetFilerObjectByHandle(handle)?.GetUniqueId() ?? Guid.Empty);
            return r == null ? handle : Label((object)Doc.GetSubelement(r) ?? Doc.GetElement(r));
        }
    }
}
