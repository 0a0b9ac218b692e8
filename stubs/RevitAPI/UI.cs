// Stand-in for Revit's UI API (not Revit): the ribbon, command data, picking from a list the host
// was given, task dialogs printed to standard output, and external events.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand { Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements); }
    public interface IExternalApplication { Result OnStartup(UIControlledApplication application); Result OnShutdown(UIControlledApplication application); }
    public interface IExternalEventHandler { void Execute(UIApplication app); string GetName(); }

    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();
        public UIControlledApplication(ApplicationServices.ControlledApplication app) { ControlledApplication = app; }
        public ApplicationServices.ControlledApplication ControlledApplication { get; }
        public IDictionary<string, List<RibbonPanel>> Tabs { get { return tabs; } }
        public void CreateRibbonTab(string name)
        {
            if (tabs.ContainsKey(name)) throw new ArgumentException("A tab named " + name + " already exists.");
            tabs[name] = new List<RibbonPanel>();
        }
        public RibbonPanel CreateRibbonPanel(string tab, string name)
        {
            if (!tabs.ContainsKey(tab)) throw new ArgumentException("No tab named " + tab + ".");
            if (tabs[tab].Any(p => p.Name == name)) throw new ArgumentException("A panel named " + name + " already exists.");
            RibbonPanel panel = new RibbonPanel(name);
            tabs[tab].Add(panel);
            return panel;
        }
        public List<RibbonPanel> GetRibbonPanels(string tab)
        {
            if (!tabs.ContainsKey(tab)) throw new ArgumentException("No tab named " + tab + ".");
            return tabs[tab].ToList();
        }
    }

    public abstract class RibbonItemData { protected RibbonItemData(string name) { Name = name; } public string Name { get; } }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name) { Text = text; AssemblyName = assemblyName; ClassName = className; }
        public string Text { get; set; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
    }

    public class RibbonItem { public string Name { get; internal set; } public bool Enabled { get; set; } }
    public class PushButton : RibbonItem { public string ClassName { get; internal set; } public string ItemText { get; internal set; } }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        public IList<RibbonItem> GetItems() { return items.ToList(); }
        public RibbonItem AddItem(RibbonItemData data)
        {
            // Item data of any kind other than PushButtonData fails this cast and throws, while
            // Revit also adds pulldown, split and other items.
            PushButtonData b = (PushButtonData)data;
            PushButton item = new PushButton { Name = b.Name, ClassName = b.ClassName, ItemText = b.Text, Enabled = true };
            items.Add(item);
            return item;
        }
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application app, UIDocument active) { Application = app; ActiveUIDocument = active; active.Application = this; }
        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document doc, IEnumerable<IList<Reference>> picks) { Document = doc; Selection = new Selection.Selection(picks); }
        public Document Document { get; }
        public UIApplication Application { get; internal set; }
        public Selection.Selection Selection { get; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication app) { Application = app; ExternalEvent.host = app; }
        public UIApplication Application { get; }
    }

    public enum TaskDialogResult { None, Ok, Cancel }

    public static class TaskDialog
    {
        public static List<string> Shown { get; } = new List<string>();
        /// <summary>
        /// Returns Ok without waiting for a user. Revit's dialog blocks until it is closed and
        /// returns the button that was chosen.
        /// </summary>
        public static TaskDialogResult Show(string title, string text)
        {
            Shown.Add(title + ": " + text);
            Console.WriteLine("[TaskDialog] " + title + ": " + text);
            return TaskDialogResult.Ok;
        }
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    /// <summary>Raise runs the handler at once with the host's UIApplication.</summary>
    public class ExternalEvent
    {
        internal static UIApplication host;
        private readonly IExternalEventHandler handler;
        private ExternalEvent(IExternalEventHandler h) { handler = h; }
        public static ExternalEvent Create(IExternalEventHandler h) { return new ExternalEvent(h); }
        /// <summary>
        /// Revit only queues the request and calls the handler later. This stub calls it before
        /// Raise returns.
        /// </summary>
        public ExternalEventRequest Raise() { handler.Execute(host); return ExternalEventRequest.Accepted; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }

    /// <summary>Each pick call takes the next entry of the list the host was given; with none left
    /// it throws as Esc does.</summary>
    public class Selection
    {
        private readonly Queue<IList<Reference>> picks;
        public Selection(IEnumerable<IList<Reference>> picks) { this.picks = new Queue<IList<Reference>>(picks ?? new List<IList<Reference>>()); }
        public Reference PickObject(ObjectType type) { return PickObject(type, ""); }
        /// <summary>
        /// The object type filters nothing here: the first reference of the next entry is returned,
        /// whatever it points to.
        /// </summary>
        public Reference PickObject(ObjectType type, string prompt) { return Next(prompt)[0]; }
        public IList<Reference> PickObjects(ObjectType type, string prompt) { return Next(prompt); }
        private IList<Reference> Next(string prompt)
        {
            if (picks.Count == 0) throw new OperationCanceledException("The pick was cancelled: " + prompt);
            return picks.Dequeue();
        }
    }
}
