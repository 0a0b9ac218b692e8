// Stand-in for the Advance Steel API behind Revit's steel fabrication (not Advance Steel): objects
// found by handle in one database, beams, plates, and bolt and weld patterns with the objects they
// connect.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public class ObjectId { public ObjectId(string handle) { Handle = handle; } public string Handle { get; } }

    public class UidDictionary
    {
        private readonly Database db;
        internal UidDictionary(Database db) { this.db = db; }
        public string GetHandle(Guid guid) { return db.Objects.FirstOrDefault(o => o.GetUniqueId() == guid)?.Handle; }
    }

    /// <summary>The Advance Steel database of the current document.</summary>
    public class Database
    {
        /// <summary>
        /// One static database serves every document in this stub, since each new Document from
        /// DocumentManager returns this same object as CurrentDatabase, whereas Advance Steel keeps
        /// a database per drawing.
        /// </summary>
        public static Database Current = new Database();
        private int nextHandle = 0x100;
        internal readonly Dictionary<string, FilerObject> objects = new Dictionary<string, FilerObject>();
        public IEnumerable<FilerObject> Objects { get { return objects.Values; } }
        public T Add<T>(T fo, string handle = null) where T : FilerObject
        {
            fo.Handle = handle ?? (nextHandle++).ToString("X");
            objects[fo.Handle] = fo;
            return fo;
        }
        public UidDictionary getUidDictionary() { return new UidDictionary(this); }
    }
}

namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public class Document { public CADLink.Database.Database CurrentDatabase { get { return CADLink.Database.Database.Current; } } }
    public static class DocumentManager { public static Document GetCurrentDocument() { return new Document(); } }
}

namespace Autodesk.AdvanceSteel.CADAccess
{
    public class FilerObject
    {
        private readonly Guid uid = Guid.NewGuid();
        public string Handle { get; internal set; }
        public Guid GetUniqueId() { return uid; }
        public virtual AstFilerObjTypeEnum Type() { return AstFilerObjTypeEnum.kUnknown; }
        public static FilerObject GetFilerObjectByHandle(string handle)
        {
            return handle != null && Database.Current.objects.TryGetValue(handle, out FilerObject fo) ? fo : null;
        }
    }

    public static class DatabaseManager { public static FilerObject Open(ObjectId id) { return FilerObject.GetFilerObjectByHandle(id?.Handle); } }
}

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public enum AstFilerObjTypeEnum { kUnknown, kBeam, kPlate, kWeldPattern, kScrewBoltPattern, kConnection }

    public class AtomicElement : FilerObject
    {
        public enum eAssemblyLocation { kUnknownLocation = -1, kInShop = 0, kOnSiteWeld, kSite, kNone }
        internal readonly List<string> connected = new List<string>();
        public eAssemblyLocation AssemblyLocation { get; set; } = eAssemblyLocation.kInShop;
        public bool GetConnectedObjects(out IEnumerable<ObjectId> ids, eAssemblyLocation location)
        {
            ids = connected.Select(h => new ObjectId(h)).ToList();
            return true;
        }
    }
}

namespace Autodesk.AdvanceSteel.Connection
{
    public class Connection : FilerObject
    {
        public AtomicElement.eAssemblyLocation CommonLocation { get; set; }
        public AtomicElement.eAssemblyLocation getCommonLocation() { return CommonLocation; }
    }
}

namespace Autodesk.AdvanceSteel.Modelling
{
    public class Beam : AtomicElement
    {
        public Beam(string profName, double length) { ProfName = profName; Length = length; }
        public string ProfName { get; }
        public double Length { get; }
        public double GetLength() { return Length; }
        public override AstFilerObjTypeEnum Type() { return AstFilerObjTypeEnum.kBeam; }
    }

    public class Plate : AtomicElement
    {
        public Plate(double thickness, double width, double length) { Thickness = thickness; Width = width; Length = length; }
        public double Thickness { get; }
        public double Width { get; }
        public double Length { get; }
        public double GetWidth() { return Width; }
        public double GetLength() { return Length; }
        public override AstFilerObjTypeEnum Type() { return AstFilerObjTypeEnum.kPlate; }
    }

    /// <summary>Bolt and weld patterns: the objects they connect, by handle.</summary>
    public abstract class ConnectorPattern : AtomicElement
    {
        public Autodesk.AdvanceSteel.Connection.Connection Owner { get; set; }
        public Autodesk.AdvanceSteel.Connection.Connection GetConnection() { return Owner; }
        public void GetConnectedObjects(ref IEnumerable<ObjectId> ids, eAssemblyLocation location)
        {
            ids = connected.Select(h => new ObjectId(h)).ToList();
        }
        public void Connect(FilerObject[] objects, eAssemblyLocation location)
        {
            connected.Clear();
            connected.AddRange(objects.Select(o => o.Handle).Distinct());
            AssemblyLocation = location;
        }
        public void RemoveConnectedObjects(FilerObject[] objects)
        {
            connected.RemoveAll(h => objects.Any(o => o.Handle == h));
        }
        public IList<string> ConnectedHandles { get { return connected.ToList(); } }
    }

    public class BoltPattern : ConnectorPattern { }
    public class ScrewBoltPattern : BoltPattern { public override AstFilerObjTypeEnum Type() { return AstFilerObjTypeEnum.kScrewBoltPattern; } }
    public class WeldPattern : ConnectorPattern { public override AstFilerObjTypeEnum Type() { return AstFilerObjTypeEnum.kWeldPattern; } }
}

namespace Autodesk.AdvanceSteel.Geometry { /// <summary>Stand-in marker: imported by the add-in, no type called.</summary>
    public static class ImportedNamespace { } }
namespace Autodesk.AdvanceSteel.Profiles { /// <summary>Stand-in marker: imported by the add-in, no type called.</summary>
    public static class ImportedNamespace { } }
namespace Autodesk.AdvanceSteel.Nodes { /// <summary>Stand-in marker: imported by the add-in, no type called.</summary>
    public static class ImportedNamespace { } }
namespace Autodesk.AdvanceSteel.Concept { /// <summary>Stand-in marker: imported by the add-in, no type called.</summary>
    public static class ImportedNamespace { } }

namespace Autodesk.SteelConnectionsDB
{
    public class FabricationOnlyTransaction
    {
        protected bool done;
        public void Commit() { done = true; }
    }

    /// <summary>Changes to connections stay when committed; cancelled or left uncommitted, they are undone.</summary>
    public class FabricationTransaction : FabricationOnlyTransaction, IDisposable
    {
        private readonly Dictionary<AtomicElement, List<string>> saved;
        public FabricationTransaction(Autodesk.Revit.DB.Document doc, bool ignoreRevitTransactions, string name)
        {
            // Only the connection lists of objects that exist at this point are saved, and the
            // document, flag and name are unused. A cancel therefore restores just those lists and
            // leaves objects added since, and any other changes, in place, whereas a cancelled
            // transaction in Revit undoes its changes.
            saved = Database.Current.Objects.OfType<AtomicElement>().ToDictionary(a => a, a => a.connected.ToList());
        }
        public void CancelTransaction()
        {
            foreach (var s in saved) { s.Key.connected.Clear(); s.Key.connected.AddRange(s.Value); }
            done = true;
        }
        public void Dispose() { if (!done) CancelTransaction(); }
    }
}
