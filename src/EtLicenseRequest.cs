/*
 * Collects name, surname, e-mail and company and stores them as one license request row. The row
 * is keyed by this computer's hard disk id. A click on Submit writes the four values one column at
 * a time. On success the form shows a notice and closes; on failure it warns and stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Enable_Tool_NG.MYSQL_DATA;
using Enable_Tool_NG.xDialog;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Form to request a license: the user's data is stored in the license request table, keyed
    /// by the hard disk id of this computer.
    /// </summary>
    class EtLicenseRequest : MetroFramework.Forms.MetroForm
    {
        private MetroFramework.Controls.MetroTextBox textBoxName;
        private MetroFramework.Controls.MetroTextBox textBoxSurname;
        private MetroFramework.Controls.MetroTextBox textBoxEmail;
        private MetroFramework.Controls.MetroTextBox textBoxCompany;
        private MetroFramework.Controls.MetroButton buttonSubmit;

        internal EtLicenseRequest()
        {
            InitializeComponent();
        }

        private void buttonSubmit_Click(object _sender, EventArgs _e)
        {
            // Every value must reach the database, the first column creates the request
            bool result = SqlGeneralServices.UpdateColumnValue("ET_Licenses", "License_Request", "userName", textBoxName.Text, "hostHddId", Program.ActiveHddId)
                && SqlGeneralServices.UpdateColumnValue("ET_Licenses", "License_Request", "userSurname", textBoxSurname.Text, "hostHddId", Program.ActiveHddId)
                && SqlGeneralServices.UpdateColumnValue("ET_Licenses", "License_Request", "userEmail", textBoxEmail.Text, "hostHddId", Program.ActiveHddId)
                && SqlGeneralServices.UpdateColumnValue("ET_Licenses", "License_Request", "userCompany", textBoxCompany.Text, "hostHddId", Program.ActiveHddId);

            // && short-circuits, so the first failed update skips the rest, but columns written
            // before it stay stored. A retry writes all four again under the same hard disk id.
            if (result)
            {
                WriteDebug.DeveloperMessage("License request stored for " + Program.ActiveHddId);
                // AskQuestion serves here only as a notice with an OK button, so its return value
                // is ignored.
                Messagebox.AskQuestion("Your license request was sent. You will receive an email once it is processed.", "License request", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The form closes only on success; after a failure it stays open and keeps the
                // typed values for another try.
                Close();
            }
            else
            {
                Messagebox.AskQuestion(Properties.Resources.str_Could_not_connect_to_server, Properties.Resources.str_Are_we_online, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Adds a label and its text box in the given row
        /// </summary>
        private MetroFramework.Controls.MetroTextBox AddRow(int _row, string _name, string _labelText)
        {
            // Rows are spaced 32 pixels apart from y 66: row 3 lands at 162, above Submit at 200.
            // Each box spans x 130 to 380 inside the 410-wide client area.
            Label label = new Label { Location = new Point(23, 66 + 32 * _row), Size = new Size(100, 23), Text = _labelText };
            // TabIndex follows the row, and Submit takes 4 after the last box.
            MetroFramework.Controls.MetroTextBox textBox = new MetroFramework.Controls.MetroTextBox { Location = new Point(130, 63 + 32 * _row), Name = _name, Size = new Size(250, 23), TabIndex = _row };
            this.Controls.Add(label);
            this.Controls.Add(textBox);
            return textBox;
        }

        /// <summary>
        /// No AcceptButton is set, so pressing Enter does not submit; only the Click handler does.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.textBoxName = AddRow(0, "textBoxName", "Name");
            this.textBoxSurname = AddRow(1, "textBoxSurname", "Surname");
            this.textBoxEmail = AddRow(2, "textBoxEmail", "E-mail");
            this.textBoxCompany = AddRow(3, "textBoxCompany", "Company");
            // 
            // buttonSubmit
            // 
            this.buttonSubmit = new MetroFramework.Controls.MetroButton();
            this.buttonSubmit.Location = new Point(285, 200);
            this.buttonSubmit.Name = "buttonSubmit";
            this.buttonSubmit.Size = new Size(95, 30);
            this.buttonSubmit.TabIndex = 4;
            this.buttonSubmit.Text = "Submit";
            this.buttonSubmit.Click += new EventHandler(this.buttonSubmit_Click);
            // 
            // EtLicenseRequest
            // 
            this.ClientSize = new Size(410, 250);
            this.Controls.Add(this.buttonSubmit);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EtLicenseRequest";
            this.Resizable = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "License request";
            this.ResumeLayout(false);
        }
    }
}
