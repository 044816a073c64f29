/*
 * Lists variable configuration XML files in a combo box, copies the chosen entry into static
 * properties of VariableConfigXmlProvider, then hides this window and shows Form1 modally. The
 * constructor loads the session setup and keeps only entries whose description and HWType are
 * non-empty. With none it exits, with one it goes straight to Form1, and with several it
 * preselects the first. Return or Space opens Form1, and Up or Down moves and copies the
 * selection. After Form1 closes, onMainApplicationClosed either reloads the list and shows this
 * form again (state PREPARE_APPLICATION) or exits. A 500 ms timer and the focus handler also end
 * the application; caught exceptions are logged and end it too.
 */
namespace Enable_Tool_NG {
    #region --------- IMPORTS -----------
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Properties;
    #endregion
    internal class VariablesConfigSelection : MetroFramework.Forms.MetroForm {
        #region --------- FIELDS -----------
        // variablen
        private static volatile List<VariableConfigXmlProvider.XMLFileData>
            _allVariableConfigFiles = VariableConfigXmlProvider.loadAllVariableConfigFiles();

        private MetroFramework.Components.MetroStyleManager metroStyleManager1;
        private MetroFramework.Controls.MetroComboBox comboBox1;
        private Label label5;
        /// <summary>
        /// Starts true so that the SelectedValueChanged raised when the constructor sets
        /// SelectedIndex does not open Form1. comboBox1_SelectedValueChanged clears it after every
        /// call, and reloadComboBox sets it again before its own preselect.
        /// </summary>
        private bool _ignoreFirstCall = true;
        private System.ComponentModel.IContainer components = null;
        #endregion
        #region --------- CONSTRUCTOR -----------
        internal VariablesConfigSelection() {
            InitializeComponent();
            label5.Text = Resources.gui_label_Variableconfig_Select;
            Text = Resources.gui_form_header_Variableconfig_Selection;
            try {
                // The timer is only referenced by its Tick handler and keeps calling
                // onForm1TimeoutTimer every 500 ms after the constructor returns, including while
                // Form1 is shown modally.
                var timer = new Timer { Interval = 500, Enabled = true };
                timer.Tick += onForm1TimeoutTimer;
                GotFocus += onVariableConfigSelectionFocus;
                KeyPreview = true;
                // The session setup must load before any configuration is listed; on failure the
                // state is recorded, Application.Exit is requested and the return skips filling
                // the list.
                var result = SessionSetup.LoadSessionSetupFromFile();
                if (result == false) {
                    WriteDebug.DeveloperMessage("LoadSessionSetupFromFile() in VariablesConfigSelection() failed");
                    Program.StateOfApplication = Program.ApplicationStates.APPLICATION_SESSION_SETUP_AVAILABLE_BUT_NOT_VALID;
                    WriteDebug.DeveloperMessage(
                        "Closing Application via VariablesConfigSelection() in stateOfApplication: " +
                        Program.StateOfApplication);
                    Application.Exit();
                    return;
                }

                if (_allVariableConfigFiles.Count > 0) {
                    comboBox1.Items.Clear();
                    foreach (var item in _allVariableConfigFiles) {
                        // Entries with an empty description or HWType are logged and skipped. Only
                        // emptiness is checked here; HWType is parsed as an integer later, when
                        // the entry is selected.
                        if (!item.description.Equals("") && !item.HWType.Equals("")) {
                            comboBox1.Items.Add(item);
                        }
                        else {
                            WriteDebug.DeveloperMessage("Incompatible xml file in your folder. Delete this file: " +
                                                     item.filePath);
                        }
                    }

                    // The count is taken after filtering, so two files of which one was skipped
                    // land in case 1.
                    switch (comboBox1.Items.Count) {
                        case 0:
                            NoVariablesConfigFound();
                            break;
                        case 1:
                            // With a single entry, the selection is copied and Form1 is shown
                            // modally from inside the constructor. The constructor returns only
                            // after Form1 has closed and onMainApplicationClosed has reshown this
                            // form or exited. Unlike onMainApplicationWillAppear, this path does
                            // not set the state to APPLICATION_LIVE before showing Form1.
                            comboBox1.SelectedIndex = 0;
                            // Only one config, go directly to main
                            Focus();
                            // Setting SelectedIndex in code does not raise
                            // SelectionChangeCommitted, the event this handler is wired to, so it
                            // is called directly to copy the preselected entry.
                            comboBox1_SelectedIndexChanged(comboBox1, new EventArgs());
                            Form1 form1 = new Form1();
                            Hide();
                            form1.ShowDialog();
                            form1.Dispose();
                            onMainApplicationClosed();
                            break;
                        default:
                            // Here the SelectedValueChanged raised by this assignment is swallowed
                            // through _ignoreFirstCall, so the window stays open for the user to
                            // choose.
                            comboBox1.SelectedIndex = 0;
                            Focus();
                            comboBox1_SelectedIndexChanged(comboBox1, new EventArgs());
                            break;
                    }
                }
                else {
                    NoVariablesConfigFound();
                }
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in : " + ex);
                Application.Exit();
            }
        }

        /// <summary>
        /// Reached when no files were loaded or every file was filtered out. It shows an error box
        /// tagged VARCONF#00001, records APPLICATION_MISSING_VARIABLE_CONFIG and requests exit.
        /// </summary>
        private void NoVariablesConfigFound() {
            WriteDebug.DeveloperMessage(
                "No valid variable config found. Either there is none or none matches the sesion setup");
            xDialog.Messagebox.AskQuestion(Resources.str_Unable_to_start + "\nVARCONF#00001",
                Resources.str_An_error_occured, MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            Program.StateOfApplication = Program.ApplicationStates.APPLICATION_MISSING_VARIABLE_CONFIG;
            WriteDebug.DeveloperMessage(
                "Closing Application via VariablesConfigSelection() in stateOfApplication: " +
                Program.StateOfApplication);
            Application.Exit();
        }
        #endregion
        // Hier schnappt man den KeyDown Befehle der Buttons
        #region --------- METHODES -----------
        protected override bool ProcessCmdKey(ref Message _msg, Keys _keyData) {
            try {
                // Return and Space run the full cycle with the current selection: Form1 modally,
                // then reshow or exit. Up and Down stop at the ends, so Up on index 0 keeps index
                // 0 but still copies the entry again. The index change raises
                // SelectedValueChanged, which does not open Form1 here because the arrow key is
                // still held.
                switch (_keyData) {
                    case Keys.Return:
                    case Keys.Space:
                        WriteDebug.DeveloperMessage("onKeyPressed!");
                        onMainApplicationWillAppear();
                        onMainApplicationClosed();
                        return true; //  handled

                    case Keys.Up:
                        if (comboBox1.SelectedIndex > 0) {
                            comboBox1.SelectedIndex--;
                        }

                        Focus();
                        comboBox1_SelectedIndexChanged(comboBox1, new EventArgs());
                        return true; //  handled

                    case Keys.Down:
                        if (comboBox1.SelectedIndex < comboBox1.Items.Count - 1) {
                            comboBox1.SelectedIndex++;
                        }

                        Focus();
                        comboBox1_SelectedIndexChanged(comboBox1, new EventArgs());
                        return true; //  handled
                }
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in : " + ex);
                Application.Exit();
            }

            // Every other key is also reported as handled, so it is not passed on to the combo
            // box.
            return true; //  handled
        }

        /// <summary>
        /// Wired to SelectionChangeCommitted in InitializeComponent and called directly after
        /// programmatic selection changes. It copies the seven fields of the selected XMLFileData
        /// into static properties of VariableConfigXmlProvider. If int.Parse rejects HWType, the
        /// catch logs and exits.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object _sender,
            EventArgs _e) {
            try {
                var selection = (VariableConfigXmlProvider.XMLFileData) comboBox1.SelectedItem;
                VariableConfigXmlProvider.XMLFilePath = selection.filePath;
                VariableConfigXmlProvider.Description = selection.description;
                VariableConfigXmlProvider.HWType = int.Parse(selection.HWType);
                VariableConfigXmlProvider.User_Role = selection.User_Role;
                VariableConfigXmlProvider.OEM_Client_ID = selection.OEM_Client_ID;
                VariableConfigXmlProvider.Sub_Client_ID = selection.Sub_Client_ID;
                VariableConfigXmlProvider.Project_ID = selection.Project_ID;
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in : " + ex);
                Application.Exit();
            }
        }

        /// <summary>
        /// Static, so it needs no form instance. It looks for any open form whose Name contains
        /// "Form1" and exits the application when none is found, unless the state is
        /// PREPARE_APPLICATION or APPLICATION_START. For example, while this selector is shown
        /// again after a reload, the state is PREPARE_APPLICATION and the timer does nothing.
        /// </summary>
        private static void onForm1TimeoutTimer(object _sender, EventArgs _e) {
            try {
                var openFormFound = false;
                var forms = Application.OpenForms;
                foreach (Form form in forms) {
                    if (form.Name.Contains("Form1")) {
                        openFormFound = true;
                    }
                }

                if (openFormFound == false &&
                    Program.StateOfApplication != Program.ApplicationStates.PREPARE_APPLICATION &&
                    Program.StateOfApplication != Program.ApplicationStates.APPLICATION_START) {
                    WriteDebug.DeveloperMessage("Closing Application via onForm1TimeoutTimer in stateOfApplication: " +
                                             Program.StateOfApplication);
                    Application.Exit();
                }
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in : " + ex);
                Application.Exit();
            }
        }

        /// <summary>
        /// When this window gets focus, it exits if the state is APPLICATION_CLOSE or if the combo
        /// box holds no entries.
        /// </summary>
        private void onVariableConfigSelectionFocus(object _sender, EventArgs _e) {
            try {
                WriteDebug.DeveloperMessage("onVariableConfigSelectionFocus GotFocus");
                if (Program.StateOfApplication == Program.ApplicationStates.APPLICATION_CLOSE) {
                    WriteDebug.DeveloperMessage("Closing Application via onVariableConfigSelectionFocus in stateOfApplication: " +
                        Program.StateOfApplication);
                    Application.Exit();
                }
                else
                {
                    if (comboBox1.Items.Count == 0)
                    {
                        WriteDebug.DeveloperMessage("Closing Application via onVariableConfigSelectionFocus because no valid VariableConfig are available");
                        Application.Exit();
                    }
                }
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in : " + ex);
                Application.Exit();
            }
        }

        /// <summary>
        /// Raised for both user and programmatic changes. It acts only when there is more than one
        /// entry and the call is not the swallowed first one. It copies the same fields as
        /// comboBox1_SelectedIndexChanged.
        /// </summary>
        private void comboBox1_SelectedValueChanged(object _sender,
            EventArgs _e) {
            try {
                // diabled the problem that the first call is placed right, when onMainApplicationWillAppear()
                // but this function discard all following calls the MetroFramework.Controls.MetroComboBox into foramer1
                if (comboBox1.Items.Count > 1 && !_ignoreFirstCall) {
                    var selection = (VariableConfigXmlProvider.XMLFileData) comboBox1.SelectedItem;
                    VariableConfigXmlProvider.XMLFilePath = selection.filePath;
                    VariableConfigXmlProvider.Description = selection.description;
                    VariableConfigXmlProvider.HWType = int.Parse(selection.HWType);
                    VariableConfigXmlProvider.User_Role = selection.User_Role;
                    VariableConfigXmlProvider.OEM_Client_ID = selection.OEM_Client_ID;
                    VariableConfigXmlProvider.Sub_Client_ID = selection.Sub_Client_ID;
                    VariableConfigXmlProvider.Project_ID = selection.Project_ID;
                    // The condition reduces to: Return is down, or none of Return, Up or Down is
                    // down and the left mouse button is released. Changes made while Up or Down is
                    // held, as in ProcessCmdKey, or while the left button is pressed, therefore
                    // only copy the selection without opening Form1.
                    if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Return) || (!System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Return) && 
                        !System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Up) && 
                        !System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Down) &&
                        System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Released))
                    {
                        onMainApplicationWillAppear();
                        onMainApplicationClosed();
                    }
                }

                // Cleared on every call, even when there is only one entry, so only the first
                // event after construction or reload is ignored.
                _ignoreFirstCall = false;
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in : " + ex);
                Application.Exit();
            }
        }

        /// <summary>
        /// Sets APPLICATION_LIVE before showing Form1 and blocks until Form1 closes. Callers follow
        /// it with onMainApplicationClosed, which decides from the state Form1 leaves behind.
        /// </summary>
        private void onMainApplicationWillAppear() {
            try {
                Hide();
                Program.StateOfApplication = Program.ApplicationStates.APPLICATION_LIVE;
                using (Form1 myForm = new Form1()) {
                    myForm.ShowDialog();
                    myForm.Close();
                    myForm.Dispose();
                }
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in : " + ex);
                Application.Exit();
            }
        }

        private void onMainApplicationClosed() {
            try {
                // app prepares its next live cycle
                if (Program.StateOfApplication == Program.ApplicationStates.PREPARE_APPLICATION) {
                    WriteDebug.DeveloperMessage(
                        "Closing Main Application onMainApplicationClosed() in stateOfApplication: " +
                        Program.StateOfApplication);
                    reloadComboBox();
                    Show();
                }
                else {
                    WriteDebug.DeveloperMessage("Closing Application via onMainApplicationClosed() in stateOfApplication: " +
                                             Program.StateOfApplication);
                    Application.Exit();
                }
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in : " + ex);
                Application.Exit();
            }
        }

        private void reloadComboBox() {
            try {
                // Files and session setup are read again because they may have changed while Form1
                // was open; the static field is replaced, not merged.
                _allVariableConfigFiles = VariableConfigXmlProvider.loadAllVariableConfigFiles();
                var result = SessionSetup.LoadSessionSetupFromFile();
                if (result == false) {
                    WriteDebug.DeveloperMessage("LoadSessionSetupFromFile() in VariablesConfigSelection() failed");
                    Program.StateOfApplication = Program.ApplicationStates.APPLICATION_SESSION_SETUP_AVAILABLE_BUT_NOT_VALID;
                    WriteDebug.DeveloperMessage(
                        "Closing Application via VariablesConfigSelection() in stateOfApplication: " +
                        Program.StateOfApplication);
                    Application.Exit();
                    return;
                }

                if (_allVariableConfigFiles.Count > 0) {
                    comboBox1.Items.Clear();
                    foreach (var item in _allVariableConfigFiles) {
                        if (!item.description.Equals("") && !item.HWType.Equals("")) {
                            comboBox1.Items.Add(item);
                        }
                        else {
                            WriteDebug.DeveloperMessage("Incompatible xml file in your folder. Delete this file: " +
                                                     item.filePath);
                        }
                    }

                    // Set before SelectedIndex so this programmatic preselect is swallowed instead
                    // of reopening Form1 straight away; the preselection is then copied as in the
                    // constructor.
                    _ignoreFirstCall = true;
                    comboBox1.SelectedIndex = 0;
                    comboBox1_SelectedIndexChanged(comboBox1, new EventArgs());
                }
                else {
                    NoVariablesConfigFound();
                }
            }
            catch (Exception ex) {
                WriteDebug.DeveloperMessage("Catching in reloadComboBox()" + ex);
                Application.Exit();
            }
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // components holds metroStyleManager1, which is created with it as its container, so
            // disposing components releases the style manager.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VariablesConfigSelection));
            this.comboBox1 = new MetroFramework.Controls.MetroComboBox();
            this.metroStyleManager1 = new MetroFramework.Components.MetroStyleManager(this.components);
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.ItemHeight = 23;
            this.comboBox1.Location = new System.Drawing.Point(23, 63);
            this.comboBox1.MaxDropDownItems = 20;
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(426, 29);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.UseSelectable = true;
            this.comboBox1.SelectionChangeCommitted += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            this.comboBox1.SelectedValueChanged += new System.EventHandler(this.comboBox1_SelectedValueChanged);
            // 
            // metroStyleManager1
            // 
            this.metroStyleManager1.Owner = this;
            this.metroStyleManager1.Style = MetroFramework.MetroColorStyle.Yellow;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label5.Location = new System.Drawing.Point(23, 95);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(425, 28);
            this.label5.TabIndex = 1;
            this.label5.Text = "Use up/down/enter to select";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // VariablesConfigSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = MetroFramework.Forms.MetroFormBorderStyle.FixedSingle;
            this.ClientSize = new System.Drawing.Size(472, 143);
            this.ControlBox = false;
            this.Controls.Add(this.label5);
            this.Controls.Add(this.comboBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VariablesConfigSelection";
            this.Resizable = false;
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.DropShadow;
            this.Style = MetroFramework.MetroColorStyle.Yellow;
            this.Text = "Select setup";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
