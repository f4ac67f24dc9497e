/*
 * Splash screen run on its own background STA thread with its own message loop. ShowSplashScreen
 * blocks the caller until the splash is shown or five seconds pass. SetStatus updates its status
 * line, and CloseForm marshals Close onto the splash thread. The static _form is shared by both
 * threads.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace AssinaSeldeTia
{
    /// <summary>
    /// Tela de abertura, mostrada na sua própria thread enquanto o Main faz as verificações.
    /// </summary>
    public class frmSplash : Form
    {
        private static frmSplash _form;
        /// <summary>
        /// Set when the splash fires Shown and never reset, so only the first ShowSplashScreen
        /// actually waits.
        /// </summary>
        private static readonly ManualResetEvent _exibido = new ManualResetEvent(false);
        private Label lblStatus;

        public frmSplash()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Size = new Size(420, 160);
            lblStatus = new Label { Dock = DockStyle.Bottom, Height = 40, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(lblStatus);
            Controls.Add(new Label { Text = "Assina SeldeTia", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Font.FontFamily, 20, FontStyle.Bold) });
            Shown += (s, e) => _exibido.Set();
        }

        public static void ShowSplashScreen()
        {
            // _form is assigned inside the new thread, so it stays null until that thread has
            // built the form.
            if (_form != null)
                return;
            Thread thread = new Thread(() => { _form = new frmSplash(); Application.Run(_form); });
            // A background thread does not keep the process alive if the splash is never closed.
            thread.IsBackground = true;
            // Windows Forms needs a single-threaded apartment on the thread that runs the form.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Returns after at most 5000 ms even if Shown never fires.
            _exibido.WaitOne(5000);
        }

        public static void SetStatus(string status)
        {
            // Does nothing when no splash is open or it has already been closed.
            if (_form != null)
                _form.lblStatus.Text = status;
        }

        public static void CloseForm()
        {
            frmSplash form = _form;
            // _form is cleared first, so later SetStatus calls do nothing.
            _form = null;
            // Invoke runs Close on the splash thread. That ends its Application.Run and with it
            // the thread.
            if (form != null && form.IsHandleCreated)
                form.Invoke(new MethodInvoker(form.Close));
        }
    }
}
