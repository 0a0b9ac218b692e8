using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace MireVo
{
	/// <summary>
	/// Highlights every part of the shop-welded assembly that holds the picked part.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class ConAsmbl : IExternalCommand
	{
		public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			Document doc = commandData.Application.ActiveUIDocument.Document;
			Selection selection = commandData.Application.ActiveUIDocument.Selection;
			try
			{
				// Subelement picking, as in ConWeld, so that a part inside a steel connection can be
				// picked.
				Reference pickedObject = selection.PickObject(ObjectType.Subelement);
				Subelement sbe = doc.GetSubelement(pickedObject);
				string pickedUid = sbe != null ? sbe.UniqueId : doc.GetElement(pickedObject).UniqueId;

				Command.ConnectedElementsUids.Clear();
				Command.Assemblies.Clear();
				Command.MgetSingleWelds(doc);
				Command.MgetJointWelds(doc);
				Command.McollectAssemblies(doc);
				Command.MrewindConnection();

				List<string> assembly = Command.Assemblies.FirstOrDefault(a => a.Contains(pickedUid));
				if (assembly == null)
				{
					TaskDialog.Show("Titan", Lang.ReadINI(App.LangPath, "Dialog", "The selected element isn't included in any assembly."));
					return Autodesk.Revit.UI.Result.Succeeded;
				}
				foreach (Solid s in MgetSolidsFromSubUIds(doc, assembly))
				{
					ConWeld.PaintSolid(doc, s, 1.0);
				}
				SecMark.MelementGraphicOverridingColor(doc, MgetStructuralElementIds(doc, assembly), new Autodesk.Revit.DB.Color(250, 0, 0), 10);
			}
			catch (Exception ex)
			{
				Log.WriteLog(ex);
				return Autodesk.Revit.UI.Result.Failed;
			}
			return Autodesk.Revit.UI.Result.Succeeded;
		}

		/// <summary>
		/// The sub-elements of every steel connection handler in the document.
		/// </summary>
		public static IEnumerable<Subelement> MgetSubelements(Document doc)
		{
			return new FilteredElementCollector(doc).OfClass(typeof(StructuralConnectionHandler)).Cast<StructuralConnectionHandler>().SelectMany(h => h.GetSubelements());
		}

		/// <summary>
		/// A box solid for each UniqueId that is a sub-element; element UniqueIds are skipped.
		/// </summary>
		public static Solid[] MgetSolidsFromSubUIds(Document doc, List<string> uids)
		{
			return MgetSubelements(doc).Where(s => uids.Contains(s.UniqueId)).Select(s => ConWeld.CreateSolidFromBoundingBox(s.GetBoundingBox(doc.ActiveView))).ToArray();
		}

		/// <summary>
		/// The ids of the UniqueIds that are framing, column or framing "other" elements.
		/// </summary>
		public static List<ElementId> MgetStructuralElementIds(Document doc, List<string> uids)
		{
			return uids.Select(doc.GetElement).Where(e => e != null && e.Category != null && ConUnmark.structuralCategories.Contains((BuiltInCategory)e.Category.Id.IntegerValue)).Select(e => e.Id).ToList();
		}
	}
}
