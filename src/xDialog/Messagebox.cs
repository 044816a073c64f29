/*
 * Wraps MetroMessageBox.Show so callers get a modal question and its DialogResult. AskQuestion
 * creates a throwaway Messagebox form as owner, sized from the primary screen. It brings any open
 * form whose Name contains "Form1" to the front, then the owner, and disposes the owner once the
 * box closes.
 */
using System.Windows.Forms;
using System.Drawing;
using MetroFramework;


namespace Enable_Tool_NG.xDialog
{
    class Messagebox : Form
    {
        internal static DialogResult AskQuestion(string _message, string _title, MessageBoxButtons _buttons, MessageBoxIcon _icon)
        {
            Messagebox messagebox = new Messagebox();
            // On a 1920x1080 screen the owner is 1920 by 1340 pixels (1080 / 2 + 800).
            messagebox.Size = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height / 2 + 800);
            messagebox.TopMost = false;
            messagebox.TopLevel = true;

            // Try to find the Form1
            try
            {
                // Any exception in this search is swallowed, so the box is still shown.
                int i = 0;
                FormCollection formColls = Application.OpenForms;
                foreach (Form thisForm in formColls)
                {
                    if (thisForm.Name.Contains("Form1"))
                    {
                        Form1 form1 = (Form1)formColls[i];
                        form1.BringToFront();
                        form1.Focus();
                    }
                    i++;
                }
            }
            catch (System.Exception) { }


            messagebox.BringToFront();
            messagebox.Focus();

            DialogResult returnValue = MetroMessageBox.Show(messagebox, _message, _title, _buttons, _icon, 400);
            messagebox.Dispose();
            return returnValue;
        }
    }
}
