/*
 * Colours elements listed in MainNumReportForm's static lists in Command.rvtDoc when Revit runs
 * this external event. Ids in errUIds get their solids painted and their structural elements
 * overridden red; ids in structuralElementIds are overridden red after restore calls on the
 * document.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace MireVo
{
    public class ExternalEventNumReportFormResult : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            // Both blocks read static lists on MainNumReportForm, so the form must fill them
            // before raising the event.
            if (MainNumReportForm.errUIds.Count() > 0)
            {
                var solids = ConAsmbl.MgetSolidsFromSubUIds(Command.rvtDoc, MainNumReportForm.errUIds);
                if (solids.Count() > 0)
                    foreach (var solid in solids)
                        ConWeld.PaintSolid(Command.rvtDoc, solid, 1);
                var ids = ConAsmbl.MgetStructuralElementIds(Command.rvtDoc, MainNumReportForm.errUIds);
                SecMark.MelementGraphicOverridingColor(Command.rvtDoc, ids, new Autodesk.Revit.DB.Color(250, 0, 0), 10);
            }
            if (MainNumReportForm.structuralElementIds.Count() > 0)
            {
                ConUnmark.MrestoreAVFGraphic(Command.rvtDoc);
                // Runs after the first block, so this call covers every structural element,
                // including any just coloured above.
                ConUnmark.MrestoreGraphicOverriding(Command.rvtDoc, ConUnmark.MgetAllStructuralElementIds(Command.rvtDoc));
                SecMark.MelementGraphicOverridingColor(Command.rvtDoc, MainNumReportForm.structuralElementIds, new Autodesk.Revit.DB.Color(250, 0, 0), 10);
            }
        }

        public string GetName()
        {
            return "External Event Example";
        }
    }

}
