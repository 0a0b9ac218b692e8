/*
 * Revit command that adds Advance Steel fabrication information to the structural elements the
 * user picks. A picked element is included only when
 * SteelElementProperties.GetSteelElementProperties returns null for it, so elements that already
 * have steel properties are left alone. The remaining ids are passed in one batch inside a
 * SteelConnectionsDB fabrication transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SDB = Autodesk.SteelConnectionsDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MireVo
{
    [Transaction(TransactionMode.Manual)]
    public class StrElToBeam : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Autodesk.Revit.ApplicationServices.Application rvtApp = commandData.Application.Application;
            // Without a license a message box is shown and the command ends before any selection.
            if (!Command.CheckLicense(rvtApp))
            {
                MessageBox.Show(Lang.ReadINI(App.LangPath, "License", "Functionality of this command is limited. Full functionality is available in licensed version of Titan for Revit PRO. License not found."), "Titan for Revit");
                return Result.Failed;
            }
            Document doc = commandData.Application.ActiveUIDocument.Document;
            UIApplication uiApp = commandData.Application.ActiveUIDocument.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Selection sel = uiDoc.Selection;

            IList<Reference> pickList;
            try
            {
                pickList = sel.PickObjects(ObjectType.Element, Lang.ReadINI(App.LangPath, "Dialog", "Select the elements to be converted into Advance Steel beams.")
                    + " " + Lang.ReadINI(App.LangPath, "Dialog", "Click Done at the top of the window to complete your selection."));
            }
            catch (Exception e)
            {
                Log.WriteLog(e);
                return Result.Failed;
            }

            using (SDB.FabricationTransaction trns = new SDB.FabricationTransaction(doc, false, "Turn structural RVT elements to AS beams"))
            {
                List<ElementId> structuralElem = new List<ElementId>();
                // Picking the same element twice adds its id twice, since nothing deduplicates the
                // list.
                foreach (Reference r in pickList)
                {
                    Element elem = doc.GetElement(r.ElementId);
                    SteelElementProperties steelElementProperties = SteelElementProperties.GetSteelElementProperties(elem);
                    if (null == steelElementProperties)
                    {
                        structuralElem.Add(r.ElementId);
                    }
                }
                // The batch call runs only when at least one id qualifies, but Commit runs either
                // way, so a selection of already-converted elements still reports Succeeded.
                if (structuralElem.Count() > 0)
                {
                    SteelElementProperties.AddFabricationInformationForRevitElements(doc,structuralElem);
                }
                trns.Commit();
            }


            return Result.Succeeded;
        }
    }
}
