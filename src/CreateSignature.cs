/*
 * Collects seven text values for a new snapshot's signature in a fixed-size dialog. AddRow creates
 * each label/text box pair at a position computed from its row number and fills the box with "0".
 * The constructor then overwrites the first three boxes with the current session's values. OK and
 * Cancel close the dialog through their DialogResult, and the caller reads the boxes afterwards
 * through the getters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Asks for the identification values that are written into the signature of a new snapshot
    /// </summary>
    class CreateSignature : MetroFramework.Forms.MetroForm
    {
        private MetroFramework.Controls.MetroTextBox textBoxOemClientId;
        private MetroFramework.Controls.MetroTextBox textBoxSubClientId;
        private MetroFramework.Controls.MetroTextBox textBoxProjectId;
        private MetroFramework.Controls.MetroTextBox textBoxDatasetId1;
        private MetroFramework.Controls.MetroTextBox textBoxDatasetId2;
        private MetroFramework.Controls.MetroTextBox textBoxDatasetId3;
        private MetroFramework.Controls.MetroTextBox textBoxDatasetId4;
        private MetroFramework.Controls.MetroButton buttonOk;
        private MetroFramework.Controls.MetroButton buttonCancel;

        internal CreateSignature()
        {
            // This has to run first: the text box fields stay null until AddRow assigns them, so
            // the three assignments below would throw.
            InitializeComponent();

            // The client values of the current session are proposed
            textBoxOemClientId.Text = SessionSetup.getCurrentUserOemId();
            textBoxSubClientId.Text = SessionSetup.getCurrentUserClientId();
            textBoxProjectId.Text = SessionSetup.getcurrentUserProjectId();
        }

        /// <summary>
        /// Each getter returns the box text exactly as typed, with no trimming or validation, so an
        /// emptied box gives an empty string.
        /// </summary>
        internal string getOEM_Client_ID()
        {
            return textBoxOemClientId.Text;
        }

        internal string getSub_Client_ID()
        {
            return textBoxSubClientId.Text;
        }

        internal string getProject_ID()
        {
            return textBoxProjectId.Text;
        }

        internal string getDataset_ID1()
        {
            return textBoxDatasetId1.Text;
        }

        internal string getDataset_ID2()
        {
            return textBoxDatasetId2.Text;
        }

        internal string getDataset_ID3()
        {
            return textBoxDatasetId3.Text;
        }

        internal string getDataset_ID4()
        {
            return textBoxDatasetId4.Text;
        }

        /// <summary>
        /// Adds a label and its text box in the given row
        /// </summary>
        private MetroFramework.Controls.MetroTextBox AddRow(int _row, string _name, string _labelText)
        {
            // The y position is 66 + 32 * row, so row 3 gives y 162 and the last row (6) gives
            // 258, which leaves room above the buttons at 295.
            Label label = new Label { Location = new Point(23, 66 + 32 * _row), Size = new Size(150, 23), Text = _labelText };
            // TabIndex equals the row, so tabbing follows rows 0 to 6 and then reaches OK (7) and
            // Cancel (8).
            MetroFramework.Controls.MetroTextBox textBox = new MetroFramework.Controls.MetroTextBox { Location = new Point(180, 63 + 32 * _row), Name = _name, Size = new Size(200, 23), TabIndex = _row, Text = "0" };
            this.Controls.Add(label);
            this.Controls.Add(textBox);
            return textBox;
        }

        /// <summary>
        /// Each button carries a DialogResult, so neither needs a click handler. AcceptButton and
        /// CancelButton bind Enter and Escape to them.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.textBoxOemClientId = AddRow(0, "textBoxOemClientId", "OEM client ID");
            this.textBoxSubClientId = AddRow(1, "textBoxSubClientId", "Sub client ID");
            this.textBoxProjectId = AddRow(2, "textBoxProjectId", "Project ID");
            this.textBoxDatasetId1 = AddRow(3, "textBoxDatasetId1", "Dataset ID 1");
            this.textBoxDatasetId2 = AddRow(4, "textBoxDatasetId2", "Dataset ID 2");
            this.textBoxDatasetId3 = AddRow(5, "textBoxDatasetId3", "Dataset ID 3");
            this.textBoxDatasetId4 = AddRow(6, "textBoxDatasetId4", "Dataset ID 4");
            // 
            // buttonOk
            // 
            this.buttonOk = new MetroFramework.Controls.MetroButton();
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(180, 295);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(95, 30);
            this.buttonOk.TabIndex = 7;
            this.buttonOk.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel = new MetroFramework.Controls.MetroButton();
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(285, 295);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(95, 30);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            // 
            // CreateSignature
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(410, 345);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateSignature";
            this.Resizable = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Snapshot signature";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
