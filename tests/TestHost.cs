using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ControlledApplication = Autodesk.Revit.ApplicationServices.ControlledApplication;
using Autodesk.Revit.UI;
using RevitHost;

// The add-in keeps its state in statics, as in Revit: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MireVo.Tests
{
    /// <summary>Starts the add-in as the host does and closes the windows it opens.</summary>
    static class TestHost
    {
        public static readonly string Dir = Path.GetDirectoryName(typeof(Command).Assembly.Location);
        static readonly Type AppType = typeof(Command).Assembly.GetType("MireVo.App");

        public static string LangPath { get { return (string)AppType.GetField("LangPath").GetValue(null); } }

        /// <summary>OnStartup on a fresh Defaults.xml; returns the panels made and where it stopped.</summary>
        public static Tuple<UIControlledApplication, Exception> Start(Model model, bool freshDefaults = true)
        {
            if (freshDefaults) File.Delete(Path.Combine(Dir, "Defaults.xml"));
            IExternalApplication app = (IExternalApplication)Activator.CreateInstance(AppType);
            UIControlledApplication ui = new UIControlledApplication(new ControlledApplication(model.App.VersionNumber, model.App.Language));
            try
            {
                app.OnStartup(ui);
                return Tuple.Create(ui, (Exception)null);
            }
            catch (Exception e)
            {
                return Tuple.Create(ui, e);
            }
        }

        /// <summary>The sample model, with the add-in started in English.</summary>
        public static Model Sample()
        {
            Model model = new Model(File.ReadAllText(Path.Combine(Dir, "sample.xml")));
            Start(model);
            return model;
        }

        /// <summary>While a modal window is open, acts on the open windows until the action says done.</summary>
        public static Timer OnDialog(Func<Form, bool> act)
        {
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                    if (act(f)) timer.Stop();
            };
            timer.Start();
            return timer;
        }

        public static void CloseAll()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
        }

        public static string Value(this Model model, string key)
        {
            return model.Describe().TryGetValue(key, out string v) ? v : null;
        }
    }
}
