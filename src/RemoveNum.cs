using System;
using System.Windows.Forms;

namespace MireVo
{
    /// <summary>
    /// Asks before the numbering parameters are cleared. Every close hands its result to
    /// RemNumCommand, so only a click on OK lets the command go on.
    /// </summary>
    public partial class RemoveNum : Form
    {
        public RemoveNum()
        {
            InitializeComponent();
            this.Text = Lang.ReadINI(App.LangPath, "Dialog", "Remove numbering");
            labelParameters.Text = Lang.ReadINI(App.LangPath, "Dialog", "These parameters will be cleared:");
            buttonOK.Text = Lang.ReadINI(App.LangPath, "Dialog", "OK");
            buttonCancel.Text = Lang.ReadINI(App.LangPath, "Dialog", "Cancel");
            foreach (RemNumCommand.RemoveParamVal param in RemNumCommand.removableParameters)
            {
                listBoxParameters.Items.Add(param.name);
            }
        }

        private void RemoveNum_FormClosed(object sender, FormClosedEventArgs e)
        {
            RemNumCommand.remFormDialogResult = DialogResult;
        }
    }
}
