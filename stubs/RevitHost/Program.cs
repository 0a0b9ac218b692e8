// Stand-in for the Revit host (not Revit): loads the add-in named by its manifest, calls OnStartup,
// runs one command on a model file with the picks given, and prints what the command changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: RevitHost.exe <manifest.addin> <model.xml> [Command.Class [--pick id[,id...]]...]...");
                return 2;
            }
            Model model = new Model(File.ReadAllText(args[1]));

            // As Revit does, the add-in's own dependencies are found in its folder.
            string addInFolder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string path = Path.Combine(addInFolder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            XElement addIn = XDocument.Load(args[0]).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(addInFolder, (string)addIn.Element("Assembly")));
            IExternalApplication app = (IExternalApplication)Activator.CreateInstance(assembly.GetType((string)addIn.Element("FullClassName"), true));
            UIControlledApplication uiApp = new UIControlledApplication(new ControlledApplication(model.App.VersionNumber, model.App.Language));
            try
            {
                Console.WriteLine("OnStartup: " + app.OnStartup(uiApp));
            }
            catch (Exception e)
            {
                Console.WriteLine("OnStartup stopped: " + e.GetType().Name + ": " + e.Message);
            }
            foreach (var tab in uiApp.Tabs)
            {
                Console.WriteLine("Tab " + tab.Key);
                foreach (RibbonPanel panel in tab.Value)
                    Console.WriteLine("  Panel " + panel.Name + string.Concat(panel.GetItems().OfType<PushButton>().Select(b => "\n    Button " + b.ItemText.Replace("\n", " ") + " -> " + b.ClassName)));
            }
            // Commands run one after another on the same model, as clicks do; each takes the picks
            // that follow it.
            for (int i = 2; i < args.Length; i++)
            {
                string command = args[i];
                List<string> picks = new List<string>();
                while (i + 2 < args.Length && args[i + 1] == "--pick")
                {
                    picks.Add(args[i + 2]);
                    i += 2;
                }
                Console.WriteLine(command + ":");
                RunCommand(model, assembly, command, picks.ToArray());
            }
            return 0;
        }

        private static void RunCommand(Model model, Assembly assembly, string command, string[] picks)
        {
            var before = model.Describe();
            Result result = Result.Failed;
            try
            {
                result = model.Run((IExternalCommand)Activator.CreateInstance(assembly.GetType(command, true)), picks);
            }
            catch (Exception e)
            {
                // Revit reports a command's exception and goes on; so does the host.
                Console.WriteLine("Command stopped: " + e.GetType().Name + ": " + e.Message);
            }
            // A modeless form of the add-in stays usable, as in Revit, until it is closed.
            while (System.Windows.Forms.Application.OpenForms.Count > 0)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
            var after = model.Describe();
            Console.WriteLine("Changes:");
            foreach (string key in before.Keys.Union(after.Keys).OrderBy(k => k))
            {
                before.TryGetValue(key, out string was);
                after.TryGetValue(key, out string now);
                if (was != now) Console.WriteLine("  " + key + ": " + (was ?? "(none)") + " -> " + (now ?? "(none)"));
            }
            Console.WriteLine("Result: " + result);
        }
    }
}
