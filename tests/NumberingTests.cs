/*
 * Tests NumCommand on the sample model, covering the parameters it binds and fills, the marks and
 * groups it gives to main parts and to the parts welded to them, and the report form it opens.
 * Settings-file handling and the splash form are tested here as well. The report is modeless and
 * is still in Application.OpenForms after Run returns, so the tests look for it there. Dispose
 * closes every open form and points the static Command.xmlParemetersFilePath back at
 * Parameters.xml, because two tests redirect it to temporary files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace MireVo.Tests
{
    /// <summary>
    /// xUnit calls Dispose after each fact, so no form or settings path carries over into the next
    /// test.
    /// </summary>
    public class NumberingTests : IDisposable
    {
        readonly Model model = TestHost.Sample();

        public void Dispose()
        {
            TestHost.CloseAll();
            Command.xmlParemetersFilePath = Path.Combine(TestHost.Dir, "Parameters.xml");
        }

        [Fact]
        public void NumberingBindsParametersWritesValuesAndMarksAndShowsReport()
        {
            // NumCommand is run with no picks and works on the whole model.
            Assert.Equal(Result.Succeeded, model.Run(new NumCommand()));

            // Plate and profile values, single and in the connection.
            Assert.Equal("12", model.Value("parameter P1 / MV_Plate thickness"));
            Assert.Equal("200", model.Value("parameter P1 / MV_Plate width"));
            Assert.Equal("250", model.Value("parameter J1P / MV_Length"));
            Assert.Equal("L50x5", model.Value("parameter J1A / MV_Section"));
            // Marks of main parts: group 1 from the type, group 2 from the instance (over the type's 1).
            Assert.Equal("C1", model.Value("parameter C2 / Mark"));
            // The preliminary number of a main part is expected to equal its Mark.
            Assert.Equal("C1", model.Value("parameter C2 / MV_Preliminary number"));
            Assert.Equal("B1", model.Value("parameter C3 / Mark"));
            Assert.Equal("B2", model.Value("parameter B1 / Mark"));
            // Parts joined by shop welds, directly or through a chain, take their main part's mark and group.
            Assert.Equal("C1", model.Value("parameter P1 / MV_Preliminary number"));
            Assert.Equal("1", model.Value("parameter P4 / MV_Group of structures"));
            Assert.Equal("B2", model.Value("parameter J1P / MV_Preliminary number"));
            Assert.Equal("2", model.Value("parameter J1A / MV_Group of structures"));
            // The site weld joins nothing: C2 and B1 stay in their own assemblies.
            Assert.DoesNotContain(Command.Assemblies, a => a.Contains(((Element)model["C2"]).UniqueId) && a.Contains(((Element)model["B1"]).UniqueId));
            // The Revit assembly of B2 (no group) and P2 has no main part.
            Assert.Equal("(empty)", model.Value("parameter P2 / MV_Preliminary number"));

            // Single requires exactly one report form; report forms from earlier tests were closed
            // by Dispose.
            MainNumReportForm report = Application.OpenForms.OfType<MainNumReportForm>().Single();
            // Find with searchAllChildren true reaches grids nested inside tab pages, and the [0]
            // index throws if the control is missing.
            DataGridView marks = (DataGridView)report.Controls.Find("dataGridViewReport", true)[0];
            // The first column of the marks grid is expected to list the marks in the order B1,
            // B2, C1.
            Assert.Equal(new[] { "B1", "B2", "C1" }, marks.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
            DataGridView errors = (DataGridView)report.Controls.Find("dataGridViewErr", true)[0];
            // The first cell of each error row holds a UniqueId that is turned back into an
            // element label and joined to the message in column 3. The result is sorted so that
            // the check does not depend on the grid's row order.
            Assert.Equal(new[] { "B2 Group not set", "B2 Main part not found", "P2 Main part not found" },
                errors.Rows.Cast<DataGridViewRow>().Select(r => model.Label(model.Doc.GetElement((string)r.Cells[0].Value)) + " " + r.Cells[3].Value).OrderBy(s => s));
        }

        [Fact]
        public void ReportRowClickAndMarkAllHighlightThroughExternalEvent()
        {
            model.Run(new NumCommand());
            MainNumReportForm report = Application.OpenForms.OfType<MainNumReportForm>().Single();
            DataGridView marks = (DataGridView)report.Controls.Find("dataGridViewReport", true)[0];
            int row = marks.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "C1").Index;

            // OnCellContentClick is protected, so it is called through reflection to raise
            // CellContentClick on column 0 of the C1 row, the same event a user click raises.
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(marks, new object[] { new DataGridViewCellEventArgs(0, row) });

            Assert.Equal("colour 250,0,0, transparency 10", model.Value("override C1"));
            // C2 also carries mark C1, so clicking that row highlights it; B1, with another mark,
            // stays untouched.
            Assert.Equal("colour 250,0,0, transparency 10", model.Value("override C2"));
            Assert.Null(model.Value("override B1"));

            ((TabControl)report.Controls.Find("tabControlNumRep", true)[0]).SelectedIndex = 1;
            ((Button)report.Controls.Find("buttonMarkAll", true)[0]).PerformClick();

            // Mark all, clicked from the second tab, also highlights B2.
            Assert.Equal("colour 250,0,0, transparency 10", model.Value("override B2"));
        }

        [Fact]
        public void SettingsFlagsSwitchTheirStepsOff()
        {
            string path = Path.Combine(Path.GetTempPath(), "Parameters.off.xml");
            // A copy of the current settings in which every value="true" becomes "false",
            // switching off each step the file controls.
            File.WriteAllText(path, File.ReadAllText(Command.xmlParemetersFilePath).Replace("value=\"true\"", "value=\"false\""));
            Command.xmlParemetersFilePath = path;

            Assert.Equal(Result.Succeeded, model.Run(new NumCommand()));

            // With every flag off, NumCommand binds no parameters, writes no marks and opens no
            // report.
            Assert.Equal(0, model.Doc.ParameterBindings.Size);
            Assert.Equal("(empty)", model.Value("parameter C1 / Mark"));
            Assert.Empty(Application.OpenForms.OfType<MainNumReportForm>());
        }

        [Fact]
        public void BrokenParametersXmlStopsTheCommandWithAMessage()
        {
            string path = Path.Combine(Path.GetTempPath(), "Parameters.broken.xml");
            // Unclosed XML, so loading the settings fails.
            File.WriteAllText(path, "<titan><settings>");
            Command.xmlParemetersFilePath = path;
            // This class has no constructor clearing the list, so it is cleared here so that
            // Single sees only this run's message.
            TaskDialog.Shown.Clear();

            Assert.Equal(Result.Failed, model.Run(new NumCommand()));

            Assert.Equal("Settings load from XML error!: Can't load settings from XML file. Check it.", TaskDialog.Shown.Single());
            // The failure happens before any parameter is bound.
            Assert.Equal(0, model.Doc.ParameterBindings.Size);
        }

        [Fact]
        public void SplashOpensAndClosesEvenWhenClosedAtOnce()
        {
            WaitSplashForm splash = new WaitSplashForm();
            splash.Show();
            // Close right after Show must still leave no SplashForm open once the form has had
            // time to appear.
            splash.Close();
            // The checks poll rather than assert at once, because the SplashForm is expected to
            // appear and disappear some time after Show and Close return.
            Assert.True(Wait(() => !Application.OpenForms.OfType<SplashForm>().Any()));

            splash.Show();
            Assert.True(Wait(() => Application.OpenForms.OfType<SplashForm>().Any()));
            splash.Close();
            Assert.True(Wait(() => !Application.OpenForms.OfType<SplashForm>().Any()));
        }

        static bool Wait(Func<bool> condition)
        {
            // Checks up to 100 times at 50 ms intervals, about five seconds in all, then returns a
            // final check, so a slow form still passes and a stuck one gives false.
            for (int i = 0; i < 100 && !condition(); i++) System.Threading.Thread.Sleep(50);
            return condition();
        }
    }
}
