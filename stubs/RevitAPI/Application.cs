// Stand-in for Revit's API (not Revit): the application, the shared parameter file, the steel
// fabrication link and the attributes that the add-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown = -1, English_USA = 0, German, Spanish, French, Italian, Dutch, Chinese_Simplified, Chinese_Traditional, Japanese, Korean, Russian, Czech, Polish, Hungarian, Brazilian_Portuguese, English_GB }

    public class DocumentSet : List<Document> { public bool IsEmpty { get { return Count == 0; } } public int Size { get { return Count; } } }

    public class ControlledApplication
    {
        public ControlledApplication(string version, LanguageType language) { VersionNumber = version; Language = language; }
        public string VersionNumber { get; }
        public LanguageType Language { get; }
    }

    public class Application
    {
        internal readonly DocumentSet documents = new DocumentSet();
        public Application(string version, LanguageType language) { VersionNumber = version; Language = language; }
        public string VersionNumber { get; }
        public LanguageType Language { get; }
        public DocumentSet Documents { get { return documents; } }
        public string SharedParametersFilename { get; set; } = "";

        /// <summary>Reads the tab-separated shared parameter file: GROUP rows, then PARAM rows
        /// (GUID, name, data type, data category, group id).</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename)) return null;
            DefinitionFile file = new DefinitionFile(SharedParametersFilename);
            Dictionary<string, DefinitionGroup> groups = new Dictionary<string, DefinitionGroup>();
            // Data types other than INTEGER, NUMBER and LENGTH all come out here as String
            // storage, so YESNO is read as text, where Revit stores YESNO parameters as Integer.
            foreach (string line in File.ReadAllLines(SharedParametersFilename))
            {
                string[] f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length > 2) file.Groups.Add(groups[f[1]] = new DefinitionGroup(f[2]));
                else if (f[0] == "PARAM" && f.Length > 5)
                    groups[f[5]].Definitions.Add(new ExternalDefinition(f[2], new Guid(f[1]), f[3] == "INTEGER" ? StorageType.Integer : f[3] == "NUMBER" || f[3] == "LENGTH" ? StorageType.Double : StorageType.String));
            }
            return file;
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic, Manual, ReadOnly }
    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute { public TransactionAttribute(TransactionMode mode) { Mode = mode; } public TransactionMode Mode { get; } }
}

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>A steel connection: an element whose parts are sub-elements.</summary>
    public class StructuralConnectionHandler : Element
    {
        private readonly List<Subelement> subelements = new List<Subelement>();
        public StructuralConnectionHandler(string name) : base(BuiltInCategory.OST_StructConnections, name) { }
        public Subelement AddSubelement(BuiltInCategory category, string name, BoundingBoxXYZ box)
        {
            Subelement s = new Subelement(this, category, name, box);
            subelements.Add(s);
            Document?.ParameterBindings.AddBoundParameters(this);
            return s;
        }
        public IList<Subelement> GetSubelements() { return subelements.ToList(); }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>Stand-in marker: the add-in imports this namespace but calls none of its types.</summary>
    public static class ImportedNamespace { }
}

namespace Autodesk.Revit.DB.Steel
{
    public enum GeomObjectType { Unknown, Plate_Single, Weld_Single, Bolt_Single }

    /// <summary>An element that stands only for an Advance Steel object (a single plate or weld).</summary>
    public class SteelProxyElement : Element
    {
        public SteelProxyElement(BuiltInCategory category, string name, GeomObjectType type) : base(category, name) { GeomType = type; }
        public GeomObjectType GeomType { get; }
    }

    /// <summary>Links a Revit element or sub-element to its fabrication object by Guid.</summary>
    public class SteelElementProperties
    {
        private SteelElementProperties(Guid guid) { UniqueID = guid; }
        public Guid UniqueID { get; }

        public static SteelElementProperties GetSteelElementProperties(Element e)
        {
            return e == null || e.fabricationGuid == Guid.Empty ? null : new SteelElementProperties(e.fabricationGuid);
        }
        public static Guid GetFabricationUniqueID(Document doc, Reference r)
        {
            if (r == null) return Guid.Empty;
            return r.Subelement != null ? r.Subelement.fabricationGuid : doc.GetElement(r)?.fabricationGuid ?? Guid.Empty;
        }
        public static Reference GetReference(Document doc, Guid guid)
        {
            if (guid == Guid.Empty) return null;
            foreach (Element e in doc.AllElements)
            {
                if (e.fabricationGuid == guid) return new Reference(e);
                if (e is Structure.StructuralConnectionHandler h)
                    foreach (Subelement s in h.GetSubelements())
                        if (s.fabricationGuid == guid) return s.GetReference();
            }
            return null;
        }
        /// <summary>Links the element (or sub-element) to an Advance Steel object.</summary>
        public static void Link(Element e, Subelement s, AdvanceSteel.CADAccess.FilerObject fo)
        {
            if (s != null) s.fabricationGuid = fo.GetUniqueId(); else e.fabricationGuid = fo.GetUniqueId();
        }
        /// <summary>Creates an Advance Steel beam for each element, named by its type.</summary>
        public static void AddFabricationInformationForRevitElements(Document doc, ICollection<ElementId> ids)
        {
            foreach (ElementId id in ids)
            {
                Element e = doc.GetElement(id);
                if (e == null || e.fabricationGuid != Guid.Empty) continue;
                // Each element gets a beam of length 0 named after its type, or after the element
                // when it has no type, whatever the element's shape; Revit builds the fabrication
                // object from the element itself.
                Link(e, null, AdvanceSteel.CADLink.Database.Database.Current.Add(new AdvanceSteel.Modelling.Beam(doc.GetElement(e.GetTypeId())?.Name ?? e.Name, 0)));
            }
        }
    }
}
