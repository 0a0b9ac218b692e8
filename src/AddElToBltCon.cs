/*
 * Attaches extra plates or beams to an existing Advance Steel bolt or weld pattern inside Revit.
 * After a license check, the user picks the pattern and then the parts. Each picked Revit element
 * is given fabrication information if it has none, so that Command.UgetFilerObject can resolve it
 * to a FilerObject. The plates and beams found are merged with the objects the pattern already
 * connects, and the pattern is connected to that combined set at its assembly location. All of
 * this runs inside one fabrication transaction, so it can be undone as a single step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Steel;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Profiles;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Nodes;
using Autodesk.AdvanceSteel.Concept;
using Autodesk.Revit.UI.Selection;
using Autodesk.SteelConnectionsDB;
using BimacadToolLic;

namespace MireVo
{
    /// <summary>
    /// Manual transaction mode lets Execute open its own FabricationTransaction instead of having
    /// Revit wrap the whole command in one.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AddElToBltCon : IExternalCommand
    {
        /// <summary>
        /// Returns Failed when the license check fails or either pick throws. Otherwise it returns
        /// Succeeded, even when nothing was connected, for example when the first pick is neither a
        /// bolt nor a weld pattern, or when no picked part resolves to a plate or beam.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Autodesk.Revit.ApplicationServices.Application application = commandData.Application.Application;

            //Проверка наличия лицензии
            if (Command.CheckLicense(application))
            {
                Autodesk.Revit.DB.Document document = commandData.Application.ActiveUIDocument.Document;
                Autodesk.Revit.UI.UIApplication uiapp = commandData.Application.ActiveUIDocument.Application;
                Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
                // Picking twice in a row gives the connector first and the parts to attach second.
                Autodesk.Revit.UI.Selection.Selection selection = uidoc.Selection;

                // Проверить корректность выборки
                Reference reference;
                IList<Reference> referenceList;
                try
                {
                    // PickObject throws when the user cancels, so cancelling either pick ends in
                    // the catch below. The prompt texts come from the interface language file that
                    // App.LangPath points to.
                    reference = selection.PickObject(ObjectType.Element, Lang.ReadINI(App.LangPath, "Dialog", "Choose Bolts or Welds"));
                    referenceList = selection.PickObjects(ObjectType.Element, Lang.ReadINI(App.LangPath, "Dialog", "Choose elements to connect.") + Lang.ReadINI(App.LangPath, "Dialog", "Click Done at the top of the window to complete your selection."));
                }
                catch (Exception)
                {
                    // Any exception from the picks is turned into Failed before a transaction is
                    // opened, so the document is not changed.
                    return Result.Failed;
                }
                // Связка для последующей Отмены
                using (FabricationTransaction Tr1 = new FabricationTransaction(document, false, "Add Element to connection"))

                //Класс дополнительных операций с БД Advance Steel
                {
                    // Collects only the picked parts that resolve to a Plate or a Beam; other
                    // picked elements are dropped without a message.
                    List<FilerObject> vSecPlt = new List<FilerObject>();
                    // Resolves the first pick, which is the bolt or weld pattern. When it is null
                    // the loop is skipped and the Commit below is never reached.
                    FilerObject vFilerObject = Command.UgetFilerObject(document, reference);
                    if (vFilerObject != null)
                    {
                        // Добавить детали в список для дальнейшего использования
                        foreach (Reference reference1 in referenceList)
                        {
                            //Проверка на наличие ассоциативности
                            try
                            {
                                // Elements that have no SteelElementProperties get fabrication
                                // information here, so that the lookup further down can find an
                                // Advance Steel object for them. Any exception is swallowed, so
                                // one element failing does not stop the others.
                                Autodesk.Revit.DB.Element element1 = document.GetElement(reference1.ElementId);
                                SteelElementProperties steelElementProperties = SteelElementProperties.GetSteelElementProperties(element1);
                                if (steelElementProperties == null)
                                {
                                    List<ElementId> items = new List<ElementId>() { reference1.ElementId };
                                    SteelElementProperties.AddFabricationInformationForRevitElements(document, items);
                                }
                            }
                            catch
                            { }

                            // Resolved only after the fabrication step above, so information just
                            // added is taken into account. An element that still resolves to null
                            // is skipped.
                            FilerObject o = Command.UgetFilerObject(document, reference1);
                            if (o != null)
                            {
                                if (o is Plate || o is Beam)
                                {
                                    vSecPlt.Add(o);
                                }
                            }
                        }
                        // With no plate or beam to add, both branches are skipped, but the
                        // transaction is still committed.
                        if (vSecPlt.Count() > 0)
                        {
                            // The as casts pick the branch: the bolt code runs only when this cast
                            // succeeds, and the weld code runs only when the WeldPattern cast
                            // below succeeds.
                            BoltPattern bltPattern = vFilerObject as BoltPattern;
                            //Проверка, является выбранный элемент болтом
                            if (bltPattern != null)
                            {
                                AtomicElement.eAssemblyLocation location;
                                // The assembly location is taken from the pattern's connection, or
                                // kNone when the pattern belongs to no connection. The same value
                                // is used both to read the connected objects and to connect again,
                                // so existing and new parts are attached at one location.
                                Autodesk.AdvanceSteel.Connection.Connection vCon = bltPattern.GetConnection();
                                if (vCon != null)
                                {
                                    location = vCon.getCommonLocation();
                                }
                                else
                                {
                                    location = AtomicElement.eAssemblyLocation.kNone;
                                }
                                //Получить все объекты, связанные с этим болтом
                                IEnumerable<ObjectId> conObjIdCol = null;
                                // GetConnectedObjects fills conObjIdCol through the ref parameter
                                // with the ids of the objects the pattern already joins.
                                bltPattern.GetConnectedObjects(ref conObjIdCol, location);
                                // The HashSet keeps one entry for objects that compare equal. This
                                // prevents a picked part that is already connected from being
                                // listed twice.
                                HashSet<FilerObject> vCol = new HashSet<FilerObject>();
                                foreach (ObjectId oId in conObjIdCol)
                                {
                                    FilerObject fo = DatabaseManager.Open(oId);
                                    if (fo != null)
                                    {
                                        // Other bolt patterns among the connected objects are left
                                        // out, so only the remaining objects go back into Connect.
                                        BoltPattern bP = fo as BoltPattern;
                                        if (bP == null)
                                        {
                                            vCol.Add(fo);
                                        }
                                    }
                                }
                                foreach (FilerObject el in vSecPlt)
                                {
                                    vCol.Add(el);
                                }

                                // Connect receives the existing parts together with the new ones
                                // as a single array.
                                bltPattern.Connect(vCol.ToArray(), location);
                            }

                            // Mirrors the bolt branch for a weld pattern: same location rule, same
                            // merge of existing and picked parts.
                            WeldPattern weldPattern = vFilerObject as WeldPattern;
                            //Проверка, является выбранный элемент сварным швом
                            if (weldPattern != null)
                            {
                                AtomicElement.eAssemblyLocation location;
                                Autodesk.AdvanceSteel.Connection.Connection vCon = weldPattern.GetConnection();
                                if (vCon != null)
                                {
                                    location = vCon.getCommonLocation();
                                }
                                else
                                {
                                    location = AtomicElement.eAssemblyLocation.kNone;
                                }
                                //Получить все объекты, связанные с этим швом
                                IEnumerable<ObjectId> conObjIdCol = null;
                                weldPattern.GetConnectedObjects(ref conObjIdCol, location);
                                HashSet<FilerObject> vCol = new HashSet<FilerObject>();
                                foreach (ObjectId oId in conObjIdCol)
                                {
                                    FilerObject fo = DatabaseManager.Open(oId);
                                    if (fo != null)
                                    {
                                        // As in the bolt branch, only BoltPattern objects are
                                        // filtered out here. Other connected objects, weld
                                        // patterns included, stay in the set.
                                        BoltPattern bP = fo as BoltPattern;
                                        if (bP == null)
                                        {
                                            vCol.Add(fo);
                                        }
                                    }
                                }
                                foreach (FilerObject el in vSecPlt)
                                {
                                    vCol.Add(el);
                                }

                                // The weld pattern is connected to the merged set at the location
                                // computed above.
                                weldPattern.Connect(vCol.ToArray(), location);
                            }
                        }
                        ((FabricationOnlyTransaction)Tr1).Commit(); // Сохраняет транзакцию.
                    }
                }

                // Returned after the using block has disposed the transaction, whether or not the
                // commit was reached.
                return Result.Succeeded;
            }
            else
            {
                // Without a license, the message is shown in the interface language and the
                // command returns Failed without touching the document.
                System.Windows.MessageBox.Show(Lang.ReadINI(App.LangPath, "License", "Functionality of this command is limited. Full functionality is available in licensed version of Titan for Revit PRO. License not found."), "Titan for Revit");
                return Result.Failed;
            }
        }
    }
}
