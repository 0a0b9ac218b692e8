/*
 * Removes the highlighting of the marking commands in the active view: clears the analysis results
 * painted there and resets the graphic overrides of every framing, column and framing-other
 * element to defaults. The category list is shared with ConAsmbl, which colours only elements of
 * these categories, so the reset covers what it marks.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;

namespace MireVo
{
	/// <summary>
	/// Clears the highlight of the marking commands: the painted analysis results of the active view
	/// and the overrides of all structural elements.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class ConUnmark : IExternalCommand
	{
		public static readonly BuiltInCategory[] structuralCategories = { BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralFramingOther };

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			Document doc = commandData.Application.ActiveUIDocument.Document;
			MrestoreAVFGraphic(doc);
			MrestoreGraphicOverriding(doc, MgetAllStructuralElementIds(doc));
			return Result.Succeeded;
		}

		public static void MrestoreAVFGraphic(Document doc)
		{
			// A view with no painted results has no manager, and the clear is skipped.
			SpatialFieldManager sfm = SpatialFieldManager.GetSpatialFieldManager(doc.ActiveView);
			if (sfm != null)
				sfm.Clear();
		}

		public static void MrestoreGraphicOverriding(Document doc, List<ElementId> ids)
		{
			using (Transaction t = new Transaction(doc, "Restore graphic"))
			{
				t.Start();
				foreach (ElementId id in ids)
					doc.ActiveView.SetElementOverrides(id, new OverrideGraphicSettings());
				t.Commit();
			}
		}

		public static List<ElementId> MgetAllStructuralElementIds(Document doc)
		{
			return structuralCategories.SelectMany(c => new FilteredElementCollector(doc).OfCategory(c).WhereElementIsNotElementType()).Select(e => e.Id).ToList();
		}
	}
}
