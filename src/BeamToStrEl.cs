/*
 * Removes from the Revit model the picked elements that carry Advance Steel fabrication
 * information. Inside a fabrication transaction it reads each picked element's steel GUID. Then,
 * in a separate Revit transaction, it resolves each GUID back to an element and deletes it. Picked
 * elements without fabrication information are left unchanged.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using Autodesk.SteelConnectionsDB;

namespace MireVo
{
    /// <summary>
    /// Manual mode lets Execute run its fabrication transaction and then its own Revit transaction,
    /// one after the other.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BeamToStrEl : IExternalCommand
    {
        /// <summary>
        /// Returns Failed when the license check fails or the pick is cancelled; otherwise
        /// Succeeded, even if nothing was deleted.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Application app = commandData.Application.Application;
            //Check license.
            if (Command.CheckLicense(app))
            {
                Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;
                Autodesk.Revit.UI.UIApplication uiapp = commandData.Application.ActiveUIDocument.Application;
                Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
                Autodesk.Revit.UI.Selection.Selection sel = uidoc.Selection;

                //Check selection.
                IList<Reference> pickList;
                try
                {
                    // PickObjects throws when the user cancels, which the catch turns into Failed
                    // before any transaction opens.
                    pickList = sel.PickObjects(ObjectType.Element, Lang.ReadINI(App.LangPath, "Dialog", "Select elements to be converted into Revit structural elements.") + " " + Lang.ReadINI(App.LangPath, "Dialog", "Click Done at the top of the window to complete your selection."));
                }
                catch (Exception)
                {
                    return Result.Failed;
                }

                // steelGuids carries the GUIDs from the fabrication transaction to the Revit
                // transaction that does the deleting.
                List<Guid> steelGuids = new List<Guid>();
                //Commit transaction, to be able to revert if error
                using (FabricationTransaction Tr1 = new FabricationTransaction(doc, false, "Turn beams to structural elements"))
                {
                    //set structuralMember
                    foreach (Reference pick in pickList)
                    {
                        Element element = doc.GetElement(pick.ElementId);
                        SteelElementProperties steelElementProperties = SteelElementProperties.GetSteelElementProperties(element);

                        // Elements without steel properties contribute no GUID and so are never
                        // deleted.
                        if (steelElementProperties != null)
                        {
                            Guid steelGuid = steelElementProperties.UniqueID;
                            steelGuids.Add(steelGuid);
                        }
                    }
                    ((FabricationOnlyTransaction)Tr1).Commit(); // Saves the transaction.
                }

                // Turn beams into structural elements.
                using (Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(doc))
                {
                    // All deletions happen inside this one transaction, so a single undo restores
                    // them together.
                    t.Start("Turn beams to structural elements");

                    foreach (Guid guid in steelGuids)
                    {
                        // Each GUID is mapped back to a Revit reference. A null reference, or a
                        // reference whose element is null, is skipped.
                        Reference reference = SteelElementProperties.GetReference(doc, guid);
                        if (reference != null)
                        {
                            Autodesk.Revit.DB.Element e = doc.GetElement(reference);
                            if (e != null)
                            {
                                // uiapp.ActiveUIDocument.Document is the same active document as
                                // doc, so the element is deleted from the model it was picked in.
                                uiapp.ActiveUIDocument.Document.Delete(e.Id);
                            }
                        }
                    }

                    t.Commit();
                }
                return Result.Succeeded;
            }
            else
            {
                // Without a license, the message is shown in the interface language and the
                // command returns Failed without changing the model.
                System.Windows.MessageBox.Show(Lang.ReadINI(App.LangPath, "License", "Functionality of this command is limited. Full functionality is available in licensed version of Titan for Revit PRO. License not found."), "Titan for Revit");
                return Result.Failed;
            }
        }
    }
}
