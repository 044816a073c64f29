/*
 * Shows the terms of use and reports the answer only through the static OkButton flag, which
 * outlives the closed form. Accept sets it true, logs and closes. Decline sets it false and
 * closes. Closing the window any other way leaves it unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Terms of use that the user has to accept before the tool starts
    /// </summary>
    class LegalDisclaimer : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// True once the user accepted the terms of use
        /// </summary>
        internal static volatile bool OkButton = false;

        private RichTextBox richTextBoxDisclaimer;
        private MetroFramework.Controls.MetroButton buttonAccept;
        private MetroFramework.Controls.MetroButton buttonDecline;

        internal LegalDisclaimer()
        {
            InitializeComponent();
        }

        private void buttonAccept_Click(object _sender, EventArgs _e)
        {
            OkButton = true;
            WriteDebug.DeveloperMessage("User accepted the legal statement");
            Close();
        }

        private void buttonDecline_Click(object _sender, EventArgs _e)
        {
            OkButton = false;
            Close();
        }

        /// <summary>
        /// AcceptButton and CancelButton map Enter to Accept and Escape to Decline.
        /// </summary>
        private void InitializeComponent()
        {
            this.richTextBoxDisclaimer = new RichTextBox();
            this.buttonAccept = new MetroFramework.Controls.MetroButton();
            this.buttonDecline = new MetroFramework.Controls.MetroButton();
            this.SuspendLayout();
            // 
            // richTextBoxDisclaimer
            // 
            this.richTextBoxDisclaimer.Location = new Point(23, 63);
            this.richTextBoxDisclaimer.Name = "richTextBoxDisclaimer";
            this.richTextBoxDisclaimer.ReadOnly = true;
            this.richTextBoxDisclaimer.Size = new Size(554, 220);
            this.richTextBoxDisclaimer.TabIndex = 2;
            this.richTextBoxDisclaimer.Text = "This tool reads and changes the parameters and the firmware of control units of electric vehicles.\n\n"
                + "Wrong values or an interrupted update can damage the control unit, the battery or the vehicle, and can change "
                + "the road-legal state of the vehicle. Use the tool only on vehicles you are authorised to service, and check "
                + "every change before the vehicle is used again.\n\n"
                + "The tool is provided without any warranty. By clicking \"Accept\" you agree to these terms of use.";
            // 
            // buttonAccept
            // 
            this.buttonAccept.Location = new Point(357, 295);
            this.buttonAccept.Name = "buttonAccept";
            this.buttonAccept.Size = new Size(105, 30);
            this.buttonAccept.TabIndex = 0;
            this.buttonAccept.Text = "Accept";
            this.buttonAccept.Click += new EventHandler(this.buttonAccept_Click);
            // 
            // buttonDecline
            // 
            this.buttonDecline.Location = new Point(472, 295);
            this.buttonDecline.Name = "buttonDecline";
            this.buttonDecline.Size = new Size(105, 30);
            this.buttonDecline.TabIndex = 1;
            this.buttonDecline.Text = "Decline";
            this.buttonDecline.Click += new EventHandler(this.buttonDecline_Click);
            // 
            // LegalDisclaimer
            // 
            this.AcceptButton = this.buttonAccept;
            this.CancelButton = this.buttonDecline;
            this.ClientSize = new Size(600, 345);
            this.Controls.Add(this.richTextBoxDisclaimer);
            this.Controls.Add(this.buttonAccept);
            this.Controls.Add(this.buttonDecline);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LegalDisclaimer";
            this.Resizable = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Terms of use";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
