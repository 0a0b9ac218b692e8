/*
 * Tests of the marking commands run each command through Model.Run with the ids it picks, then
 * read the model back through Value, which looks a key up in the string map that Describe builds.
 * xUnit creates a new instance for each fact, so every test gets its own sample model with the
 * add-in already started. Messages go into the static TaskDialog.Shown list, which outlives
 * instances and so is cleared in the constructor.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace MireVo.Tests
{
    public class MarkingTests
    {
        /// <summary>
        /// The override text the tests expect on every highlighted element, in the form Describe
        /// reports a colour with its transparency.
        /// </summary>
        const string Red = "colour 250,0,0, transparency 10";
        readonly Model model = TestHost.Sample();

        public MarkingTests()
        {
            // Without this, messages from earlier tests would remain in the list and break the
            // Single, Count and Empty checks below.
            TaskDialog.Shown.Clear();
        }

        [Fact]
        public void ConWeldPaintsAndOverridesThePartsAShopWeldJoins()
        {
            // The expected result of picking W2 is that P3 gets the override while C2 stays
            // without one.
            Assert.Equal(Result.Succeeded, model.Run(new ConWeld(), "W2"));
            Assert.Equal(Red, model.Value("override P3"));
            Assert.Null(model.Value("override C2"));

            // The second pick acts on the same model, so the painted-faces entry checked next
            // reflects the state after both runs.
            Assert.Equal(Result.Succeeded, model.Run(new ConWeld(), "J1W"));
            Assert.Equal("6, values 1", model.Value("painted faces"));
            // Neither pick is expected to raise a message.
            Assert.Empty(TaskDialog.Shown);
        }

        [Fact]
        public void ConWeldWarnsOfASiteWeldAndOfAPickWithNoSteelObject()
        {
            model.Run(new ConWeld(), "W3");
            // A one-element model whose instance is marked steel="no", so the pick finds no steel
            // object; its message joins the same static list after the one for W3.
            new Model("<model><type id=\"T\" family=\"IPE\"/><instance id=\"E\" type=\"T\" steel=\"no\"/></model>").Run(new ConWeld(), "E");

            Assert.Equal(2, TaskDialog.Shown.Count);
            Assert.Contains("weld on site", TaskDialog.Shown[0]);
            Assert.Contains("Select a weld or a bolt", TaskDialog.Shown[1]);
        }

        [Fact]
        public void ConAsmblPaintsTheWholeShopWeldedAssemblyOfThePickedPart()
        {
            // Picking one part is expected to highlight its whole assembly, so B1 is overridden
            // even though J1P was the pick.
            Assert.Equal(Result.Succeeded, model.Run(new ConAsmbl(), "J1P"));

            Assert.Equal(Red, model.Value("override B1"));
            Assert.Equal("18, values 1", model.Value("painted faces"));

            Assert.Equal(Result.Succeeded, model.Run(new ConAsmbl(), "P4"));
            Assert.Equal(Red, model.Value("override C2"));
            Assert.Equal(Red, model.Value("override P3"));
            // C1 lies outside the assembly of P4, so it must stay without an override.
            Assert.Null(model.Value("override C1"));
        }

        [Fact]
        public void ConAsmblTellsWhenThePartIsInNoAssembly()
        {
            Assert.Equal(Result.Succeeded, model.Run(new ConAsmbl(), "C3"));

            Assert.Contains("isn't included in any assembly", TaskDialog.Shown.Single());
            // Apart from the message, no override or painted-faces key may appear in the model.
            Assert.DoesNotContain(model.Describe().Keys, k => k.StartsWith("override") || k == "painted faces");
        }

        [Fact]
        public void ConUnmarkClearsWhatConWeldAndConAsmblHighlighted()
        {
            // Both highlighting commands run first, so ConUnmark has overrides and painted faces
            // from each of them to clear.
            model.Run(new ConWeld(), "J1W");
            model.Run(new ConAsmbl(), "P1");

            Assert.Equal(Result.Succeeded, model.Run(new ConUnmark()));

            Assert.DoesNotContain(model.Describe().Keys, k => k.StartsWith("override") || k == "painted faces");
        }

        [Fact]
        public void SecMarkGivesEachNameItsColourIn3DOnly()
        {
            Assert.Equal(Result.Succeeded, model.Run(new SecMark()));

            // The ids are read in a fixed order, so index 0 is C1 and index 2 is C3.
            var colours = new[] { "C1", "C2", "C3", "B1", "B2" }.Select(id => model.Value("override " + id)).ToList();
            // Five elements yield three distinct colours, and C1 and C3 must share one.
            Assert.Equal(3, colours.Distinct().Count());
            Assert.Equal(colours[0], colours[2]);

            // A model whose view is a plan, on which SecMark is expected to fail with exactly one
            // message.
            Model plan = new Model("<model view=\"plan\"/>");
            Assert.Equal(Result.Failed, plan.Run(new SecMark()));
            Assert.Contains("only be used in 3D", TaskDialog.Shown.Single());
        }
    }
}
