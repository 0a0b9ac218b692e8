using System.Drawing;
using System.Windows.Forms;
using MireVo.Properties;

namespace MireVo
{
    /// <summary>
    /// The borderless window that WaitSplashForm shows while the numbering runs.
    /// </summary>
    public class SplashForm : Form
    {
        public SplashForm()
        {
            Image splash = Resources.titan_splash;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackgroundImage = splash;
            ClientSize = splash.Size;
        }

        /// <summary>
        /// Centres the window on the parent form, which belongs to another thread and so is only
        /// read, not made the owner.
        /// </summary>
        public SplashForm(Form parent) : this()
        {
            if (parent != null)
            {
                StartPosition = FormStartPosition.Manual;
                Location = new Point(parent.Left + (parent.Width - Width) / 2, parent.Top + (parent.Height - Height) / 2);
            }
        }

        public void CloseSplashForm()
        {
            Close();
        }
    }
}
