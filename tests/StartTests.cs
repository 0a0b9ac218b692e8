/*
 * Tests OnStartup through TestHost.Start, which deletes Defaults.xml unless freshDefaults is false
 * and returns the UI application together with any exception that stopped startup.
 */
using System.IO;
using System.Linq;
using RevitHost;
using Xunit;

namespace MireVo.Tests
{
    public class StartTests
    {
        [Fact]
        public void RussianRevitWithoutDefaultsRepairsThemSavesRuAndBuildsUnlicensedPanels()
        {
            // The model gives Revit's language as Russian, and there is no Defaults.xml, so
            // startup must create it.
            var started = TestHost.Start(new Model("<model language=\"Russian\"/>"));

            Assert.Contains("value=\"RU\"", File.ReadAllText(Path.Combine(TestHost.Dir, "Defaults.xml")));
            Assert.EndsWith("Lang_RU.ini", TestHost.LangPath);
            // The panels made before startup stopped, in order, are expected to carry Russian
            // names.
            Assert.Equal(new[] { "Нумерация (PRO)", "Маркировка", "Индикация", "Соединения (PRO)", "Несущий элемент - Балка (PRO)", "Параметры" },
                started.Item1.GetRibbonPanels("Titan").Select(p => p.Name));
            // The button images are WPF, which Mono lacks: the start stops at the first button.
            Assert.Contains("PresentationCore", started.Item2.Message);
        }

        [Fact]
        public void SavedLanguageWinsOverRevitLanguage()
        {
            // The first start, in English, writes EN into a fresh Defaults.xml.
            TestHost.Start(new Model("<model language=\"English_USA\"/>"));

            // freshDefaults false keeps that file, so the saved EN must win over Russian.
            var started = TestHost.Start(new Model("<model language=\"Russian\"/>"), freshDefaults: false);

            Assert.EndsWith("Lang_EN.ini", TestHost.LangPath);
            Assert.Equal("Numbering (PRO)", started.Item1.GetRibbonPanels("Titan")[0].Name);
        }
    }
}
