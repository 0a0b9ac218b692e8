/*
 * Lets the user pick a weld or bolt from an Advance Steel fabrication model and highlights the
 * Revit elements it joins. Execute resolves the pick to a FilerObject inside a fabrication
 * transaction and asks the weld or bolt pattern for its connected objects. It maps each object's
 * handle back to a Revit reference and gathers subelement and element UniqueIds in the shared
 * static list ConnectedElementsUids. Only after that transaction closes does it paint the
 * subelement solids through the analysis visualization framework (PaintSolid and
 * CreateAVFDisplayStyle) and colour the main elements red.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.SteelConnectionsDB;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace MireVo
{
	/// <summary>
	/// Manual mode leaves transactions to the command, so CreateAVFDisplayStyle can open its own
	/// when PaintSolid first needs a display style.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class ConWeld : IExternalCommand
	{
		/// <summary>
		/// Static and cleared at the start of every Execute. It mixes subelement and element
		/// UniqueIds and does not check for duplicates.
		/// </summary>
		public static List<string> ConnectedElementsUids = new List<string>();
		/// <summary>
		/// Holds the id of the registered "PaintedSolid" result schema across calls; -1 means none
		/// is registered yet.
		/// </summary>
		private static int schemaId = -1;
		/// <summary>
		/// Raised once per created display style, so each style in a session gets a different name
		/// suffix.
		/// </summary>
		static public int adsNum = 0;

		public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			Document doc = commandData.Application.ActiveUIDocument.Document;
			Autodesk.Revit.UI.UIApplication uiApplication = commandData.Application.ActiveUIDocument.Application;
			Autodesk.Revit.UI.UIDocument uiDocument = uiApplication.ActiveUIDocument;
			// Clearing here keeps UniqueIds from an earlier run from being painted again.
			ConnectedElementsUids.Clear();
			Selection selection = uiDocument.Selection;
			try
			{
				// Pressing Esc makes PickObject throw; the catch below logs it and the command
				// returns Failed.
				Reference pickedObject = selection.PickObject(ObjectType.Subelement);

				using (FabricationTransaction ft = new FabricationTransaction(doc, true, "Get fabrication weld"))
				{
					FilerObject result = Command.UgetFilerObject(doc, pickedObject);
					if (result != null)
					{
						if (result is Autodesk.AdvanceSteel.Modelling.WeldPattern)
						{
							Autodesk.AdvanceSteel.Modelling.WeldPattern weld = result as Autodesk.AdvanceSteel.Modelling.WeldPattern;
							// The site warning is only informational; the search for connected
							// objects still runs.
							if (weld.AssemblyLocation == AtomicElement.eAssemblyLocation.kSite)
							{
								TaskDialog.Show("Titan", Lang.ReadINI(App.LangPath, "Dialog", "This is a weld on site. Such welds don't connect model elements into an assembly."));
							}
							IEnumerable<ObjectId> connectedObjIds = null;
							// The weld's own assembly location is passed, so connected objects are
							// looked up for the same location as the weld.
							weld.GetConnectedObjects(ref connectedObjIds, weld.AssemblyLocation);
							foreach (ObjectId id in connectedObjIds)
							{
								string handle = id.Handle;
								FilerObject fo = FilerObject.GetFilerObjectByHandle(handle);
								// Beams are skipped for welds, so only non-beam objects such as
								// plates go on to be mapped. The bolt branch below has no such
								// filter.
								if (fo == null || fo.Type() == AstFilerObjTypeEnum.kBeam)
								{
									continue;
								}
								else
								{
									Reference revitRef = Command.UgetRefFromHandle(doc, handle);
									if (revitRef != null)
									{
										Autodesk.Revit.DB.Subelement sbe = doc.GetSubelement(revitRef);
										// A subelement counts only if its category is a structural
										// framing opening or other framing; its UniqueId is
										// collected separately from the host element's.
										if (sbe != null && (sbe.Category.Id == new ElementId(BuiltInCategory.OST_StructuralFramingOpening) || sbe.Category.Id == new ElementId(BuiltInCategory.OST_StructuralFramingOther)))
										{
											ConnectedElementsUids.Add(sbe.UniqueId);
										}
										Autodesk.Revit.DB.Element rElement = doc.GetElement(revitRef);
										// The same reference can also resolve to a whole framing,
										// column or other framing element, whose UniqueId is added
										// as well.
										if (rElement != null && (rElement.Category.Id.IntegerValue == (long)BuiltInCategory.OST_StructuralFraming || rElement.Category.Id.IntegerValue == (long)BuiltInCategory.OST_StructuralColumns || rElement.Category.Id.IntegerValue == (long)BuiltInCategory.OST_StructuralFramingOther))
										{
											ConnectedElementsUids.Add(rElement.UniqueId);
										}
									}
								}
							}

						}
						else if (result is Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern)
						{
							ScrewBoltPattern bolt = result as ScrewBoltPattern;
							if (bolt.AssemblyLocation == AtomicElement.eAssemblyLocation.kSite)
							{
								TaskDialog.Show("Titan", Lang.ReadINI(App.LangPath, "Dialog", "This is a bolt on site. Such bolts don't connect model elements into an assembly."));
							}
							IEnumerable<ObjectId> connectedObjIds = null;
							bolt.GetConnectedObjects(ref connectedObjIds, bolt.AssemblyLocation);
							foreach (ObjectId id in connectedObjIds)
							{
								string handle = id.Handle;
								FilerObject fo = FilerObject.GetFilerObjectByHandle(handle);
								if (fo != null)
								{
									Reference revitRef = Command.UgetRefFromHandle(doc, handle);
									if (revitRef != null)
									{
										Autodesk.Revit.DB.Subelement sbe = doc.GetSubelement(revitRef);
										if (sbe != null && (sbe.Category.Id == new ElementId(BuiltInCategory.OST_StructuralFramingOpening) || sbe.Category.Id == new ElementId(BuiltInCategory.OST_StructuralFramingOther)))
										{
											ConnectedElementsUids.Add(sbe.UniqueId);
										}
										Autodesk.Revit.DB.Element rElement = doc.GetElement(revitRef);
										if (rElement != null && (rElement.Category.Id.IntegerValue == (long)BuiltInCategory.OST_StructuralFraming || rElement.Category.Id.IntegerValue == (long)BuiltInCategory.OST_StructuralColumns || rElement.Category.Id.IntegerValue == (long)BuiltInCategory.OST_StructuralFramingOther))
										{
											ConnectedElementsUids.Add(rElement.UniqueId);
										}
									}
								}
							}
						}
					}
					else
					{
						TaskDialog.Show("Titan", Lang.ReadINI(App.LangPath, "Dialog", "The command is required for a searching of steel elements, connecting with bolts or welds. Select a weld or a bolt."));
					}
					// Commits even when nothing was found, so the fabrication transaction always
					// ends before painting starts.
					ft.Commit();
				}
				if (ConnectedElementsUids.Count > 0)
				{
					// With value 1.0 on every face, each solid takes a single colour from the
					// display style.
					Autodesk.Revit.DB.Solid[] solidsOfSubs = ConAsmbl.MgetSolidsFromSubUIds(doc, ConnectedElementsUids);
					if (solidsOfSubs.Count() > 0)
					{
						foreach (Autodesk.Revit.DB.Solid s in solidsOfSubs)
						{
							ConWeld.PaintSolid(doc, s, 1.0);
						}
					}
					List<ElementId> mainElements = ConAsmbl.MgetStructuralElementIds(doc, ConnectedElementsUids);
					// Main structural elements get a red graphic override as a second highlight
					// beside the painted subelement solids.
					SecMark.MelementGraphicOverridingColor(doc, mainElements, new Autodesk.Revit.DB.Color(250, 0, 0), 10);
				}
			}

			catch (Exception ex)
			{

				Log.WriteLog(ex);
				return Autodesk.Revit.UI.Result.Failed;
			}
			return Autodesk.Revit.UI.Result.Succeeded;
		}

		/// <summary>
		/// Draws the box's bottom rectangle at Min.Z in box-local coordinates and extrudes it up by
		/// the box height. For Min (0,0,0) and Max (2,1,3) this gives a 2 by 1 rectangle extruded 3
		/// along Z.
		/// </summary>
		public static Solid CreateSolidFromBoundingBox(BoundingBoxXYZ bbox)
		{
			XYZ pntFrontBottomLeft = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
			XYZ pntFrontBottomRight = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
			XYZ pntFrontTopRight = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
			XYZ pntFrontTopLeft = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);
			Autodesk.Revit.DB.Line line1 = Autodesk.Revit.DB.Line.CreateBound(pntFrontBottomLeft, pntFrontBottomRight);
			Autodesk.Revit.DB.Line line2 = Autodesk.Revit.DB.Line.CreateBound(pntFrontBottomRight, pntFrontTopRight);
			Autodesk.Revit.DB.Line line3 = Autodesk.Revit.DB.Line.CreateBound(pntFrontTopRight, pntFrontTopLeft);
			Autodesk.Revit.DB.Line line4 = Autodesk.Revit.DB.Line.CreateBound(pntFrontTopLeft, pntFrontBottomLeft);
			List<Curve> facadelines = new List<Curve>();
			facadelines.Add(line1);
			facadelines.Add(line2);
			facadelines.Add(line3);
			facadelines.Add(line4);
			double height = Math.Abs(bbox.Max.Z - bbox.Min.Z);
			// Create lines loop
			CurveLoop edgeLoop = CurveLoop.Create(facadelines);
			// Create list of line loops
			List<CurveLoop> cloops = new List<CurveLoop>();
			cloops.Add(edgeLoop);
			// Create solid with Extrude
			Solid extrusion = GeometryCreationUtilities.CreateExtrusionGeometry(cloops, XYZ.BasisZ, height);
			// The extrusion is built in box-local space, so the box transform moves it into model
			// coordinates.
			return SolidUtils.CreateTransformed(extrusion, bbox.Transform);
		}

		/// <summary>
		/// Colours every face of the solid in the active view with one constant value. The view's
		/// style, field manager and schema are created lazily on first use.
		/// </summary>
		public static void PaintSolid(Document doc, Solid s, double value)
		{
			Autodesk.Revit.DB.View view = doc.ActiveView;
			// CreateAVFDisplayStyle opens its own transaction, so this call must happen while no
			// other transaction is open on the document.
			if (view.AnalysisDisplayStyleId == ElementId.InvalidElementId)
				CreateAVFDisplayStyle(doc, view);
			Autodesk.Revit.DB.Analysis.SpatialFieldManager sfm = SpatialFieldManager.GetSpatialFieldManager(view);
			if (sfm == null)
				sfm = SpatialFieldManager.CreateSpatialFieldManager(view, 1); // AVF - Single Value Result
			// A cached schema id may belong to another view's manager. If this manager has not
			// registered it, the id is reset and a new schema is registered.
			if (schemaId != -1)
			{
				IList<int> resultSchemaIds = sfm.GetRegisteredResults();
				if (!resultSchemaIds.Contains(schemaId))
					schemaId = -1;
			}
			if (schemaId == -1)
			{
				AnalysisResultSchema entry = new AnalysisResultSchema("PaintedSolid", "Description");
				schemaId = sfm.RegisterResult(entry);
			}
			FaceArray faces = s.Faces;
			Autodesk.Revit.DB.Transform localTransform = Autodesk.Revit.DB.Transform.Identity;
			foreach (Face face in faces)
			{
				// Each face becomes its own field primitive. Its domain is a single UV point at
				// the face's bounding-box minimum carrying the given value.
				int index = sfm.AddSpatialFieldPrimitive(face, localTransform);
				IList<UV> uvPts = new List<UV>();
				List<double> range = new List<double>();
				IList<ValueAtPoint> valList = new List<ValueAtPoint>();
				BoundingBoxUV boundingBox = face.GetBoundingBox();
				uvPts.Add(boundingBox.Min);
				range.Add(value);
				valList.Add(new ValueAtPoint(range));
				FieldDomainPointsByUV myFieldDomainPts = new FieldDomainPointsByUV(uvPts);
				FieldValues myFieldValues = new FieldValues(valList);
				sfm.UpdateSpatialFieldPrimitive(index, myFieldDomainPts, myFieldValues, schemaId);
			}
		}

		/// <summary>
		/// Creates a coloured-surface style at 50 percent transparency with contour lines, red as
		/// the maximum colour and no legend, and assigns it to the view.
		/// </summary>
		private static void CreateAVFDisplayStyle(Document doc, Autodesk.Revit.DB.View view)
		{
			using (Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(doc))
			{
				t.Start("Create AVF Style");
				AnalysisDisplayColoredSurfaceSettings settings = new AnalysisDisplayColoredSurfaceSettings();
				settings.ShowContourLines = true;
				settings.Transparency = 50;
				AnalysisDisplayColorSettings cSettings = new AnalysisDisplayColorSettings();
				cSettings.MaxColor = new Autodesk.Revit.DB.Color(250, 0, 0);
				AnalysisDisplayLegendSettings lSettings = new AnalysisDisplayLegendSettings();
				lSettings.ShowLegend = false;
				// The counter is raised before naming, so the first style is "Paint Solid1" and
				// the next "Paint Solid2".
				++adsNum;
				AnalysisDisplayStyle ads = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(doc, "Paint Solid" + adsNum.ToString(), settings, cSettings, lSettings);
				view.AnalysisDisplayStyleId = ads.Id;
				t.Commit();
			}
		}
	}
}
