/*
 * Shows the result of a numbering run in two grids and turns the user's clicks into selection
 * requests for an external event handler. The constructor fills the first grid from the given mark
 * list and the second from Command.repErrorElements, and drops the second tab when that list is
 * empty. Each click handler clears both static lists, fills at most one of them and raises
 * m_ExEvent. The handler then reads structuralElementIds or errUIds, because these static lists
 * are the only data passed between the form and the handler.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MireVo
{
    /// <summary>
    /// Форма отчета о нумерации.
    /// </summary>
    public partial class MainNumReportForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Raised by every click handler. ExternalEvent.Raise only queues the request; Revit runs
        /// m_Handler later, when it can accept API calls.
        /// </summary>
        ExternalEvent m_ExEvent;
        ExternalEventNumReportFormResult m_Handler;

        /// <summary>
        /// Filled by a click in the report grid with the ids of one mark's main parts; read by the
        /// handler after the event is raised.
        /// </summary>
        public static List<ElementId> structuralElementIds = new List<ElementId>();
        /// <summary>
        /// Filled by a click in the error grid with one id, or by the Mark All button with the ids
        /// of every error element.
        /// </summary>
        public static List<string> errUIds = new List<string>();

        public MainNumReportForm(List<Command.MarkClass> markList, ExternalEvent exEvent, ExternalEventNumReportFormResult handler)
        {
            InitializeComponent();
            // Replaces the designer captions with texts from the language file at App.LangPath.
            tabPage1.Text = Lang.ReadINI(App.LangPath, "Dialog", "Numbering");
            tabPage2.Text = Lang.ReadINI(App.LangPath, "Dialog", "Group not set");
            this.Text = Lang.ReadINI(App.LangPath, "Dialog", "Numbering report");
            buttonMarkAll.Text = Lang.ReadINI(App.LangPath, "Dialog", "Mark All");
            RepColumn1.HeaderText = Lang.ReadINI(App.LangPath, "Dialog", "Preliminary Number");
            RepColumn2.HeaderText = Lang.ReadINI(App.LangPath, "Dialog", "Constructuion Group");
            RepColumn3.HeaderText = Lang.ReadINI(App.LangPath, "Dialog", "Family Name");
            Column1.HeaderText = Lang.ReadINI(App.LangPath, "Dialog", "ID");
            Column2.HeaderText = Lang.ReadINI(App.LangPath, "Dialog", "Title");
            Column3.HeaderText = Lang.ReadINI(App.LangPath, "Dialog", "Element Type");
            Column4.HeaderText = Lang.ReadINI(App.LangPath, "Dialog", "Reason");

            m_ExEvent = exEvent;
            m_Handler = handler;
            // Sorts the caller's list in place, comparing numbers as strings, so "10" comes before
            // "9".
            markList.Sort((x, y) => string.Compare(x.MarkPreliminaryNumber, y.MarkPreliminaryNumber));

            foreach (var item in markList)
            {
                // Marks with no items get no row.
                if (item.MarkItemCount > 0)
                {
                    // Column 0 holds the preliminary number; the click handler finds the mark
                    // again by this text.
                    dataGridViewReport.Rows.Add(item.MarkPreliminaryNumber, item.MarkGroupName, item.MarkSection);
                }
            }

            // With no error elements, the second tab is removed rather than shown empty.
            if (Command.repErrorElements.Count == 0)
            {
                tabControlNumRep.TabPages.Remove(tabPage2);
            }
            else
            {
                foreach (var item in Command.repErrorElements)
                {
                    dataGridViewErr.Rows.Add(item.RepUId, item.RepName, item.RepType, item.RepReason);
                }
            }
        }

        private void dataGridViewReport_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            structuralElementIds.Clear();
            errUIds.Clear();
            // Reacts only to the button column of a data row (the header row has index -1), and
            // only while the application still has open documents.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && !Command.rvtDoc.Application.Documents.IsEmpty)
            {
                string repName = dataGridViewReport[0, e.RowIndex].Value.ToString();
                try
                {
                    // Searches Command.MarkList rather than the list passed to the constructor, so
                    // both must hold the same numbers for a match.
                    foreach (var item in Command.MarkList)
                    {
                        if (repName == item.MarkPreliminaryNumber)
                        {
                            structuralElementIds.Clear();
                            foreach (var element in item.MarkMainParts)
                            {
                                structuralElementIds.Add(element.Id);
                            }
                            // Stops at the first mark with this number; any later duplicates are
                            // ignored.
                            break;
                        }
                    }
                }
                catch
                {
                    // Any exception while reading the marks shows this warning and closes the
                    // form.
                    MessageBox.Show(Lang.ReadINI(App.LangPath, "Exception", "Database of the project in which the numbering was performed isn't available.") + " " + Lang.ReadINI(App.LangPath, "Exception", "Perhaps all project tabs have been closed. Numbering Report dialog box will be closed."), Lang.ReadINI(App.LangPath, "Dialog", "Warning!"));
                    Close();
                }

                // Runs after the try block in both cases; when no mark matched, the handler
                // receives two empty lists.
                m_ExEvent.Raise();
            }
        }

        private void dataGridViewErr_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            structuralElementIds.Clear();
            errUIds.Clear();
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && !Command.rvtDoc.Application.Documents.IsEmpty)
            {
                errUIds.Add(dataGridViewErr[0, e.RowIndex].Value.ToString());
            }
            // Outside the check, so even a click in another column raises the event, with both
            // lists empty.
            m_ExEvent.Raise();
        }

        private void buttonMarkAll_Click(object sender, EventArgs e)
        {
            structuralElementIds.Clear();
            errUIds.Clear();
            // Collects the unique id of every error element, not only the visible rows.
            foreach (var item in Command.repErrorElements)
            {
                errUIds.Add(item.RepUId);
            }
            m_ExEvent.Raise();
        }        
    }
}
