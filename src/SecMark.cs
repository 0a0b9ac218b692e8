/*
 * Revit command that colours structural framing and column instances in the active 3D view by
 * their Name. Instances with the same name form one PreliminaryPart group. Each group takes the
 * next palette colour in order of first appearance. MelementGraphicOverridingColor then applies a
 * solid surface-fill override per group, each in its own transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace MireVo
{
    [Transaction(TransactionMode.Manual)]
    public class SecMark : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;

            // Only 3D views pass this check; any other view type gets a dialog and Failed.
            if (doc.ActiveView.ViewType != ViewType.ThreeD)
            {
                TaskDialog.Show(Lang.ReadINI(App.LangPath, "Dialog", "Sections by colors"), Lang.ReadINI(App.LangPath, "Dialog", "This command can only be used in 3D models"));
                return Result.Failed;
            }
            UIApplication uiApp = commandData.Application.ActiveUIDocument.Application;
            List<PreliminaryPart> PreliminaryParts = new List<PreliminaryPart>();

            // There are 14 entries, indexed 0 to 13, and the index is clamped to 13 below.
            Color[] Colors = new Color[] {
                    new Color(255,255,0),
                    new Color(0,255,0),
                    new Color(0,255,255),
                    new Color(0,0,164),
                    new Color(255,0,255),
                    new Color(255,128,64),
                    new Color(0,128,255),
                    new Color(182,64,255),
                    new Color(255,0,128),
                    new Color(0,128,128),
                    new Color(255,128,128),
                    new Color(0,128,192),
                    new Color(128,64,0),
                    new Color(128,128,128)
                };

            // Framing instances are collected first and columns appended after them, so framing
            // names take the earlier palette colours.
            List<Element> elems_all_model = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .OfCategory(BuiltInCategory.OST_StructuralFraming).Cast<Element>().ToList();

            List<Element> elems_all_model_col = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .OfCategory(BuiltInCategory.OST_StructuralColumns).Cast<Element>().ToList();


            int i = 0;
            elems_all_model.AddRange(elems_all_model_col);
            foreach (Element e in elems_all_model)
            {
                string name = e.Name;
                bool isContainsPart = false;
                // Group lookup is a linear scan with an exact, case-sensitive string match on the
                // element name.
                foreach (var part in PreliminaryParts)
                {
                    if (part.elementName == name)
                    {
                        part.elementIds.Add(e.Id);
                        isContainsPart = true;
                        break;
                    }

                }

                if (!isContainsPart)
                {
                    // Example: the 15th distinct name arrives with i = 14, is clamped to 13 and
                    // gets grey, and so does every later new name.
                    if (i > 13) i = 13;
                    PreliminaryPart newPreliminaryPart = new PreliminaryPart()
                    {
                        elementName = name,
                        color = Colors[i],
                        elementIds = new List<ElementId>() { e.Id }
                    };
                    PreliminaryParts.Add(newPreliminaryPart);
                    i++;
                }
            }

            // Each group calls the helper separately, so each group is one transaction and the
            // groups are not applied as one unit.
            foreach (PreliminaryPart part in PreliminaryParts)
            {
                MelementGraphicOverridingColor(doc, part.elementIds, part.color, 0);
            }
            return Result.Succeeded;
        }


        /// <summary>
        /// The first solid fill pattern in the document is used; First throws if there is none.
        /// Transparency is passed as given, and the caller uses 0, so surfaces are opaque.
        /// Overrides go to the active view only, and ids whose element no longer resolves are
        /// skipped.
        /// </summary>
        public static void MelementGraphicOverridingColor(Document doc, List<ElementId> elementIds, Color color, int transparency)
        {
            FilteredElementCollector Fillcollector = new FilteredElementCollector(doc);
            FillPatternElement solidFill = Fillcollector.OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().Where(a => a.GetFillPattern().IsSolidFill).First();

            OverrideGraphicSettings overrideSettings = new OverrideGraphicSettings();
            overrideSettings.SetSurfaceForegroundPatternColor(color);
            overrideSettings.SetSurfaceForegroundPatternId(solidFill.Id);
            overrideSettings.SetSurfaceTransparency(transparency);

            using (Transaction t = new Transaction(doc, "color"))
            {
                t.Start();

                foreach (ElementId id in elementIds)
                {
                    if (doc.GetElement(id) != null)
                        doc.ActiveView.SetElementOverrides(id, overrideSettings);
                }
                t.Commit();
            }
        }

        /// <summary>
        /// One colour group: the shared element name, its colour, and the ids of every instance
        /// with that name.
        /// </summary>
        public class PreliminaryPart
        {
            public string elementName;
            public Color color;
            public List<ElementId> elementIds = new List<ElementId>();
        }
    }
}
