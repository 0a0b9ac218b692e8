/*
 * Tests the options dialog, the refusal of licensed commands, and the removal-of-numbering dialog
 * and settings. A modal dialog blocks Run or ShowDialog, so TestHost.OnDialog starts a timer that
 * works on the visible forms from the message loop while the dialog is open, and the using block
 * disposes that timer afterwards. Most of the results checked are statics on Command and
 * RemNumCommand.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace MireVo.Tests
{
    public class SettingsTests
    {
        readonly Model model = TestHost.Sample();

        [Fact]
        public void OptListsLanguagesShowsNoLicenceAndAcceptSavesTheChoice()
        {
            List<string> languages = null;
            string licence = null;
            using (TestHost.OnDialog(f =>
            {
                // Returning false for other forms keeps the timer running until the OptForm
                // appears.
                if (!(f is OptForm)) return false;
                ComboBox combo = (ComboBox)f.Controls.Find("comboBoxLang", true)[0];
                // The items are sorted, so the comparison does not depend on the order in the
                // combo box.
                languages = combo.Items.Cast<string>().OrderBy(s => s).ToList();
                licence = f.Controls.Find("licTextBox", true)[0].Text;
                // RU is selected before Accept, so saving this choice is what changes the language
                // file and the defaults.
                combo.Text = "RU";
                ((Button)f.Controls.Find("optAcceptButton", true)[0]).PerformClick();
                return true;
            }))
            {
                Assert.Equal(Result.Succeeded, model.Run(new Opt()));
            }

            Assert.Equal(new[] { "EN", "RU" }, languages);
            Assert.Contains("License not found.", licence);
            Assert.EndsWith("Lang_RU.ini", TestHost.LangPath);
            Assert.Contains("value=\"RU\"", File.ReadAllText(Command.xmlDefaultsFilePath));
        }

        [Fact]
        public void LicensedCommandsRefuseWithAMessageAndChangeNothing()
        {
            var before = model.Describe();
            List<string> closed = new List<string>();
            // Each visible form has its title recorded and is then closed. Returning false keeps
            // the timer running, so the dialog raised by the second command is closed as well.
            using (TestHost.OnDialog(f => { closed.Add(f.Text); f.Close(); return false; }))
            {
                Assert.Equal(Result.Failed, model.Run(new RemNumCommand()));
                Assert.Equal(Result.Failed, model.Run(new StrElToBeam(), "B1"));
            }

            Assert.Equal(new[] { "Titan for Revit", "Titan for Revit" }, closed);
            // Describe before and after compare equal, so neither refused command changed the
            // model.
            Assert.Equal(before, model.Describe());
        }

        [Fact]
        public void RemoveNumHandsOnOnlyAnOkOfItsOwn()
        {
            RemNumCommand.removableParameters.Clear();
            RemNumCommand.removableParameters.Add(new RemNumCommand.RemoveParamVal { name = "Mark" });
            // The result is preset to OK so the test can see that closing the form without OK
            // replaces it.
            RemNumCommand.remFormDialogResult = DialogResult.OK;
            List<string> listed = null;

            // The dialog is closed without pressing OK, after its list has been read.
            using (TestHost.OnDialog(f => { listed = ((ListBox)f.Controls.Find("listBoxParameters", true)[0]).Items.Cast<string>().ToList(); f.Close(); return true; }))
                new RemoveNum().ShowDialog();
            Assert.Equal(new[] { "Mark" }, listed);
            Assert.NotEqual(DialogResult.OK, RemNumCommand.remFormDialogResult);

            // This time the OK button is clicked, which must leave OK as the result.
            using (TestHost.OnDialog(f => { ((Button)f.Controls.Find("buttonOK", true)[0]).PerformClick(); return true; }))
                new RemoveNum().ShowDialog();
            Assert.Equal(DialogResult.OK, RemNumCommand.remFormDialogResult);
        }

        [Fact]
        public void RemovalSettingsAreReadForTheLanguageAndABrokenFileFails()
        {
            // The removal settings file is chosen by the static Language, so RU makes the loader
            // read the Russian file.
            Command.Language = "RU";
            RemNumCommand.removableParameters.Clear();
            // Returns true on success and fills removableParameters, which was emptied just
            // before.
            Assert.True(RemNumCommand.MgetRemNumSettingsXML());
            Assert.EndsWith("RemParameters_RU.xml", RemNumCommand.xmlRemNumSettingsPath);
            Assert.Contains(RemNumCommand.removableParameters, p => p.name == "Марка" && p.setMain);

            // A language without a file of its own keeps the path already set.
            Command.Language = "DE";
            RemNumCommand.xmlRemNumSettingsPath = Path.Combine(Path.GetTempPath(), "RemParameters.broken.xml");
            // Unclosed XML with a single parameter element, so the load fails and shows one
            // message.
            File.WriteAllText(RemNumCommand.xmlRemNumSettingsPath, "<titan><removed_parameters><parameter guid=\"x\"/>");
            TaskDialog.Shown.Clear();
            Assert.False(RemNumCommand.MgetRemNumSettingsXML());
            Assert.Contains("Settings load from XML error!", TaskDialog.Shown.Single());
        }
    }
}
