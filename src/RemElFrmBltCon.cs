/*
 * Revit external command that detaches chosen beams and plates from one Advance Steel bolt or weld
 * pattern. The user first picks the pattern and then the elements, and each pick is resolved to a
 * FilerObject through Command.UgetFilerObject. Picks that are neither Beam nor Plate are dropped.
 * All edits happen inside one SteelConnectionsDB fabrication transaction. If the removal would
 * leave the pattern connected to nothing, the transaction is cancelled instead of committed.
 */
using Autodesk.AdvanceSteel;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SDB = Autodesk.SteelConnectionsDB;
using Modelling = Autodesk.AdvanceSteel.Modelling;
using Connection = Autodesk.AdvanceSteel.Connection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MireVo
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so the fabrication transaction
    /// below is the only one.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class RemElFrmBltCon : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Autodesk.Revit.ApplicationServices.Application rvtApp = commandData.Application.Application;
            // The license check runs before any selection, so an unlicensed run shows the message
            // and ends without changing the model.
            if (!Command.CheckLicense(rvtApp))
            {
                MessageBox.Show(Lang.ReadINI(App.LangPath, "License", "Functionality of this command is limited. Full functionality is available in licensed version of Titan for Revit PRO. License not found."), "Titan for Revit");
                return Result.Failed;
            }
            Document doc = commandData.Application.ActiveUIDocument.Document;
            UIApplication uiApp = commandData.Application.ActiveUIDocument.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Selection sel = uiDoc.Selection;

            Reference patternPick;
            IList<Reference> pickList;

            // Revit's pick methods throw when the user presses Escape, so a cancelled pick ends
            // here with Failed, before any transaction exists.
            try
            {
                patternPick = sel.PickObject(ObjectType.Element, Lang.ReadINI(App.LangPath, "Dialog", "Choose Bolts or Welds"));
                pickList = sel.PickObjects(ObjectType.Element, Lang.ReadINI(App.LangPath, "Dialog", "Choose elements to disconnect.") + " " + Lang.ReadINI(App.LangPath, "Dialog", "Click Done at the top of the window to complete your selection."));
            }
            catch (Exception)
            {
                return Result.Failed;
            }

            using (SDB.FabricationTransaction trns = new SDB.FabricationTransaction(doc, false, "Remove Element from connection"))
            {
                List<FilerObject> beams_plates_List = new List<FilerObject>();

                // Every later step needs the pattern; an unresolved pick returns before Commit, so
                // nothing is saved.
                FilerObject pattern = Command.UgetFilerObject(doc, patternPick);
                if (pattern == null)
                    return Result.Failed;

                // A pick that does not resolve, or is neither Plate nor Beam, is skipped without
                // notice; duplicate picks are not filtered out.
                foreach (Reference r in pickList)
                {
                    FilerObject compobject = Command.UgetFilerObject(doc, r);
                    if (compobject == null)
                        continue;
                    Plate plate = compobject as Plate;
                    Beam beam = compobject as Beam;
                    if (plate != null || beam != null)
                        beams_plates_List.Add(compobject);
                }

                // With no beam or plate left there is nothing to detach, so the command fails
                // before the pattern is touched.
                if (beams_plates_List.Count() <= 0)
                {
                    return Result.Failed;
                }

                // The bolt check comes first and the weld check only runs when it fails; any other
                // picked object reaches Commit unchanged and the command reports Succeeded.
                Modelling.BoltPattern bltp = pattern as Modelling.BoltPattern;
                if (bltp != null)
                {
                    AtomicElement at = bltp;
                    // The location stays at the enum default when the pattern has no connection.
                    // The same value feeds both GetConnectedObjects calls, so the counts before
                    // and after removal cover the same set.
                    AtomicElement.eAssemblyLocation location = default(AtomicElement.eAssemblyLocation);
                    Connection.Connection connection = bltp.GetConnection();
                    if (null != connection)
                    {
                        location = connection.getCommonLocation();
                    }

                    IEnumerable<ObjectId> beams_plates_Connectedobjs;
                    at.GetConnectedObjects(out beams_plates_Connectedobjs, location);
                    // Removal is tried only when the pattern has connected objects; with none, the
                    // branch is skipped and the empty transaction is committed.
                    if (beams_plates_Connectedobjs.Count() > 0)
                    {
                        bltp.RemoveConnectedObjects(beams_plates_List.ToArray());
                        IEnumerable<ObjectId> beams_plates_Connectedobjs_AfterRemove;
                        at.GetConnectedObjects(out beams_plates_Connectedobjs_AfterRemove, location);
                        // Example: a pattern joins beam A and plate B. Picking both leaves a count
                        // of 0, so the change is rolled back and Failed returned. Picking only B
                        // leaves A, and the removal is committed.
                        if (beams_plates_Connectedobjs_AfterRemove.Count() == 0)
                        {
                            trns.CancelTransaction();
                            return Result.Failed;
                        }
                    }
                }
                else
                {
                    // The weld branch repeats the bolt steps through the WeldPattern API.
                    Modelling.WeldPattern weldP = pattern as Modelling.WeldPattern;
                    if (weldP != null)
                    {
                        AtomicElement at = weldP;
                        AtomicElement.eAssemblyLocation location = default(AtomicElement.eAssemblyLocation);
                        Connection.Connection connection = weldP.GetConnection();
                        if (null != connection)
                        {
                            location = connection.getCommonLocation();
                        }

                        IEnumerable<ObjectId> beams_plates_Connectedobjs;
                        at.GetConnectedObjects(out beams_plates_Connectedobjs, location);
                        if (beams_plates_Connectedobjs.Count() > 0)
                        {
                            weldP.RemoveConnectedObjects(beams_plates_List.ToArray());
                            IEnumerable<ObjectId> beams_plates_Connectedobjs_AfterRemove;
                            at.GetConnectedObjects(out beams_plates_Connectedobjs_AfterRemove, location);
                            if (beams_plates_Connectedobjs_AfterRemove.Count() == 0)
                            {
                                trns.CancelTransaction();
                                return Result.Failed;
                            }
                        }
                    }
                }
                // Every path that did not return early ends here, including picks that were
                // neither bolt nor weld patterns.
                trns.Commit();
            }
            return Result.Succeeded;
        }
    }
}
