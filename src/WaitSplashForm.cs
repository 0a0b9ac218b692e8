using System;
using System.Threading;
using System.Windows.Forms;

namespace MireVo
{
    /// <summary>
    /// Runs the splash dialog on its own thread so the calling thread can keep working while the
    /// dialog stays responsive.
    /// </summary>
    public class WaitSplashForm
    {
        private SplashForm wait;                // клас вікна
        private Thread loadthread;          // отдельный поток для нашей формы                          

        /// <summary>
        /// Показывет диалоговое информационное окно
        /// </summary>
        public void Show()
        {
            loadthread = new Thread(new ThreadStart(LoadingProcess));
            loadthread.Start();
        }
        public void Show(Form parent)
        {
            loadthread = new Thread(new ParameterizedThreadStart(LoadingProcess));
            loadthread.Start(parent);
        }
        /// <summary>
        /// Закрывает диалоговое информационное окно
        /// </summary>
        public void Close()
        {
            // The form is made on the splash thread: wait until it exists, or a quick caller finds
            // no form yet and the splash stays open.
            while (loadthread != null && (wait == null || !wait.IsHandleCreated)) Thread.Sleep(10);
            if (wait != null)
            {
                // The form belongs to the splash thread, so closing must be marshalled with
                // BeginInvoke rather than called directly.
                wait.BeginInvoke(new ThreadStart(wait.CloseSplashForm));
                // Clearing the fields makes a repeated Close a no-op.
                wait = null;
                loadthread = null;
            }
        }
        /// <summary>
        /// функция, которая запускает форму в потоке
        /// </summary>
        private void LoadingProcess()
        {
            wait = new SplashForm();
            // ShowDialog runs the message loop on this thread and blocks it until the form closes,
            // which ends the thread.
            wait.ShowDialog();
        }
        private void LoadingProcess(Object parent)
        {
            // A non-Form argument becomes null here and is passed on as no parent.
            System.Windows.Forms.Form form = parent as System.Windows.Forms.Form;
            wait = new SplashForm(form);
            wait.ShowDialog();
        }

    }
}
