/*
 * Shows one line of status text in a small always-on-top window, building the window on first use
 * and again after it is closed; DoEvents lets the label repaint while the caller keeps the UI
 * thread busy.
 */
using System.Windows.Forms;

namespace MelreVel
{
    /// <summary>A small window that shows the user the status of what MelreVel is doing.</summary>
    public static class FormMainDisplayer
    {
        private static Form _form;
        private static Label _status;

        public static void UpdateStatus(string text)
        {
            if (_form == null || _form.IsDisposed)
            {
                _status = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
                _form = new Form { Text = "MelreVel", Width = 480, Height = 120, TopMost = true };
                _form.Controls.Add(_status);
                _form.Show();
            }

            _status.Text = text;
            Application.DoEvents();
        }
    }
}
