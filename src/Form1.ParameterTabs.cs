/*
 * Builds the main window's tab pages from tab content lists and keeps them in step with the device
 * connection state. ReloadTabContents chooses a content list by user role, and CreateAllTabs turns
 * it into pages, reusing designer pages whose names match. It suppresses the tab-selected handler
 * while it works, then reselects the previous tab so that handler reloads it. The tab-selected
 * handler sets the lifecycle upload flag and prepares the page, moving the one shared parameter
 * grid into any dynamic tab. A repeating timer tick reads the connection state to drive the status
 * bar, grid values, service tabs and logging buttons.
 */
using Enable_Tool_NG.Tabs_Operations;
using MetroFramework.Components;
using MetroFramework.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    internal partial class Form1 : MetroForm
    {
        #region Tab Control Event Handler

        /// <summary>
        /// Runs on every tab change and on the forced reselection at the end of ReloadTabContents;
        /// each case first sets whether lifecycle data may be uploaded, which
        /// timerNextUploadCheck_Tick later reads.
        /// </summary>
        private void tabControl1_Tab_Selected(object _sender, TabControlEventArgs _e)
        {
            // While tabs are being rebuilt, pages are cleared and re-added, and handling those
            // selections would load content for tabs that are only partly built.
            if (_abortTabControlEventDuringLoading) { WriteDebug.UserMessage("Handling tabControl1_Tab_Selected() during _abortTabControlEventDuringLoading"); return; }

            // Switches the variable update mode to SINGLE before the selected tab's variables are
            // marked for update further down.
            Variables.VariableUpdateMode = Variables.UpdateMode.SINGLE;
            // Kept in a field so ReloadTabContents can find and reselect the same page by name
            // after it rebuilds all tabs.
            CurrentlySelectedTabName = _e.TabPage.Name;

            switch (CurrentlySelectedTabName)
            {
                // The license page is shown in a web browser control once a HEAD probe of the
                // licensing server's home page succeeds.
                case "licenseTab":
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: false);

                    // Clearing first removes a "could not connect" label left on this page by an
                    // earlier failed probe.
                    _e.TabPage.Controls.Clear();
                    _e.TabPage.Controls.Add(webBrowserLicenseTab);

                    // The probe asks for headers only and does not follow redirects; after 10000
                    // ms it fails with a WebException, which takes the label path below.
                    HttpWebRequest licenseTabRequest = (HttpWebRequest)WebRequest.Create("https://" + CryptoDb.GetString("webServerLicensing") + "/home.php");
                    licenseTabRequest.AllowAutoRedirect = false;
                    licenseTabRequest.Method = "HEAD";
                    licenseTabRequest.Timeout = 10000;
                    // The added callback accepts a server certificate only when the SSL policy
                    // reports no errors.
                    ServicePointManager.ServerCertificateValidationCallback += (_object, _certificate, _chain, _policyErrors) => { return _policyErrors == SslPolicyErrors.None; };

                    try
                    {
                        // A certificate rejection, a timeout or a failed connection throws
                        // WebException here, so the navigation below is skipped.
                        WebResponse res4 = licenseTabRequest.GetResponse();

                        ConnectionManager.ConnectionManagerStates temp = ConnectionManager.GetConnectionStatus();

                        // The normal home page is offered only in app mode or while the GUI is
                        // being prepared, and only when the hardware id string is not "0-0-0-0";
                        // every other combination gets the manual licensing page.
                        if (temp == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE || temp == ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR)
                        {
                            string hwIdLongString = Variables.GetHwIdLongString();
                            if (hwIdLongString.Equals("0-0-0-0"))
                            {
                                string urlmanual = @"https://" + CryptoDb.GetString("webServerLicensing") + "/ManualLicensing.php";
                                webBrowserLicenseTab.Navigate(urlmanual);
                            }
                            else
                            {
                                string url = @"https://" + CryptoDb.GetString("webServerLicensing") + "/home.php";
                                webBrowserLicenseTab.Navigate(url);
                            }
                        }
                        else
                        {
                            string urlmanual = @"https://" + CryptoDb.GetString("webServerLicensing") + "/ManualLicensing.php";
                            webBrowserLicenseTab.Navigate(urlmanual);
                        }
                    }
                    catch (WebException e)
                    {
                        // The full exception text goes to the developer log, and the user sees
                        // only a fixed label.
                        WriteDebug.DeveloperMessage("On license tab: " + e);

                        // The browser is removed before the label is added, so the page shows
                        // nothing but the error text.
                        _e.TabPage.Controls.Clear();
                        Label NoInternetLabel = new Label
                        {
                            Text = Properties.Resources.str_Could_not_connect_to_server,
                            Width = 200,
                            Height = 200
                        };
                        _e.TabPage.Controls.Add(NoInternetLabel);
                    }


                    break;

                // Finds the EOL setup files and then runs the license browser check, in that
                // order, whenever the EOL test tab is opened.
                case "tabEolTest":
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: false);

                    EolFindSetupFiles();
                    EolLicenseBrowerSecurityCheck();

                    break;

                case "serviceTab":
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: false);

                    // The update button is turned on each time the service tab is opened.
                    btnUpdateEnableTool.Enabled = true;
                    break;

                // Lifecycle upload stays allowed on this tab, and its track bars are brought back
                // in sync with current values.
                case "customerIxrevanTab":
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: true);

                    SynchIxrevanTrackBars();
                    break;

                case "pFileEncodeDecodeTab":
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: true);

                    break;

                case "tabDatasetEditor":
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: true);

                    break;

                case "tabBmsService":
                    // Marks all variables outdated so the BMS tab handler, called from the state
                    // timer, works with fresh reads and not with values cached from another tab.
                    Variables.SetAllVariablesOutdated();
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: false);

                    // The start button is enabled only when both label texts are paths to files
                    // that exist; an empty or stale path keeps it disabled.
                    if (File.Exists(LabelBmsUpdateFirmware.Text) && File.Exists(LabelBmsUpdateSnapshot.Text))
                    {
                        buttonBmsUpdateStart.Enabled = true;
                    }
                    else
                    {
                        buttonBmsUpdateStart.Enabled = false;
                    }
                    break;

                // Same outdated marking as the BMS tab; this page's values are then refreshed by
                // PE_Service_Tab_Handler from the state timer.
                case "tabPeService":
                    Variables.SetAllVariablesOutdated();
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: false);


                    break;

                // Any tab not named above is a parameter tab built from tab content, and all of
                // them share one grid control.
                default:
                    UploadLifeCycleData.AllowLifeCycleDataUpload(allowUpload: true);

                    // Adding the grid to this page takes it off the page it was on before, because
                    // a control has only one parent; clearing first drops any other controls.
                    _e.TabPage.Controls.Clear();
                    _e.TabPage.Controls.Add(this.dataGridView1);
                    // The grid is filled before the tab's variables are marked for update, so the
                    // rows exist when the timer writes values into them.
                    dataGridViewTable_Reload();

                    //load local tab config from variables.config, find the updateRequired property of the corresponding tab, and set the updateRequired to true.
                    Variables.SetUpdateRequiredPropertyByTab(GetTargetedTabContentFromTabName(CurrentlySelectedTabName, "tabControl1_Tab_Selected", 250), _newState: true, "tabControl1_Tab_Selected", 250);
                    break;
            }

        }
        #endregion Tab Control Event Handler

        #region Load content

        /// <summary>
        /// Reload tab content.
        /// </summary>
        private void ReloadTabContents()
        {
            // Rebuilds all tabs from a freshly loaded content list, then reselects the previous
            // tab so its content loads again.
            try
            {
                // The flag and the unsubscription below work together: the flag stops the handler
                // if it is still called, and the unsubscription stops the event from reaching it
                // at all.
                _abortTabControlEventDuringLoading = true;

                // unsubscribe from the tab selected event to avoid multiple manual triggers when the tab pages are removed and recreated below... 
                this.tabControl1.Selected -= new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Tab_Selected);

                // A user whose role equals this value gets the developer content list with all
                // variables; every other role gets the list read from the variables config.
                if (SessionSetup.getCurrentUserRole().Equals("911"))
                {
                    WriteDebug.UserMessage("Showing all variables to developer");
                    // generate the _tabContents from config file
                    _tabContents = TabContent.GetTabContentDeveloperMode();
                    // creates all tabs and links content to it
                    CreateAllTabs(_tabContents);
                }
                else
                {
                    // generate the _tabContents from config file
                    _tabContents = TabContent.GetTabContentFromVariablesConfig();
                    // creates all tabs and links content to it
                    CreateAllTabs(_tabContents);
                }

                // load local tab config from variables.config, find the updateRequired property of the corresponding tab, and set the updateRequired to true.
                Variables.SetUpdateRequiredPropertyByTab(GetTargetedTabContentFromTabName(tabControl1.SelectedTab.Name, "ReloadTabContents", 388), _newState: true, "ReloadTabContents", 388);

                // if the log is also running - update the log-tab so that the currently logged variable(s) get updated
                if (DataLogging.GetDataLoggingState() == DataLogging.DataLoggingState.RUNNING || DataLogging.GetDataLoggingState() == DataLogging.DataLoggingState.SUSPENDED)
                {
                    // Marking the Log tab as well keeps logged variables polling even when another
                    // tab is shown.
                    Variables.SetUpdateRequiredPropertyByTab(GetTargetedTabContentFromTabName("Log", "ReloadTabContents", 392), _newState: true, "ReloadTabContents", 392);
                }
            }
            catch (Exception _e)
            {
                // Any failure during the rebuild is only logged, and the resubscription and
                // reselection below still run, so the form keeps a working tab handler.
                WriteDebug.DeveloperMessage("Catching in ReloadTabContents(): " + _e.ToString());
            }

            // The flag is cleared, the handler resubscribed and the tabs shown before the SelectTab
            // calls below. Those calls must reach tabControl1_Tab_Selected, or the reselected tab
            // keeps empty content; a hidden tab control raises no Selected event.
            _abortTabControlEventDuringLoading = false;
            // resubscribe to the event, otherwise the event wont be fired when manually setting the selected tab
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Tab_Selected);
            tabControl1.Visible = true;

            // find the tab to select at the end of this method to ensure that the tab loads
            TabPage targetedTabPage = null;
            // If several pages share the stored name, the last one in tab order is kept.
            foreach (TabPage tempPage in tabControl1.TabPages)
            {
                if (tempPage.Name.Equals(CurrentlySelectedTabName))
                {
                    targetedTabPage = tempPage;
                }
            }

            if (targetedTabPage != null)
            {
                // Selecting the page that is already selected raises no Selected event, so a round
                // trip through Log forces the handler to reload the grid; the EOL and license tabs
                // are excluded from this and go to the else branch.
                if (tabControl1.SelectedTab.Name.Equals(targetedTabPage.Name) && (!tabControl1.SelectedTab.Name.Equals("tabEolTest") && !tabControl1.SelectedTab.Name.Equals("licenseTab")))
                {
                    // the targeted tabpage is already selected, select logtab and revert back to force the reload
                    tabControl1.SelectTab("Log");
                    tabControl1.SelectTab(targetedTabPage);
                }
                else
                {
                    // a different page is selected, switch to the targeted tabpage that existed before the reload
                    tabControl1.SelectTab(targetedTabPage);
                }
            }
            else
            {
                // the previously selected tabpage no longer exists, switch to the first tabpage
                tabControl1.SelectTab("Log");
                // Passing through Log first means that selecting index 0 is a real change that
                // raises the event, unless Log is itself the first page.
                tabControl1.SelectTab(0);
            }
        }



        /// <summary>
        /// Creates all tabs and adds dynamically the checkboxes and textboxes of variables from content.
        /// </summary>
        /// <param name="_tabContents">List of tab contents.</param>
        private void CreateAllTabs(List<TabContent> _tabContents)
        {
            // Empties the tab control and adds one page per entry in the list, in list order, then
            // adds a service tab that depends on the hardware type.
            try
            {
                #region Log-Tab (normally not defined in variables.config so it's manually added here...)

                // The lookup reads the static tab content field; ReloadTabContents stores this
                // same list in that field before calling, so a missing Log entry is found missing
                // here and appended to the list both of them hold.
                if (GetTargetedTabContentFromTabName("Log", "CreateAllTabs", 439) == null)
                {
                    TabContent _tempLogTabContent = new TabContent
                    {
                        TabName = "Log",
                        ChildrenNames = new List<string>()
                    };
                    // Log is added with no children; its variables are added later by
                    // right-clicking rows in other tabs.
                    _tabContents.Add(_tempLogTabContent);
                }

                #endregion Log-Tab

                // clear all tabs
                tabControl1.TabPages.Clear();

                // Create all tabs for parameter-categories specified in variables.config
                // Start of the dynamically creation of controls in form

                #region Add the dynamic created tabs from TabContent


                foreach (TabContent tabContent in _tabContents)
                {
                    // A tab named like a page of the designer is that page, with its controls
                    TabPage tabPage = null;
                    // Designer pages are reused as they are, with their hand-made controls, when a
                    // content entry has the same name; all other names get a new empty page that
                    // the grid moves into when it is selected.
                    foreach (TabPage designerPage in new[] { licenseTab, tabEolTest, serviceTab, customerIxrevanTab, pFileEncodeDecodeTab, tabDatasetEditor })
                    {
                        if (designerPage.Name.Equals(tabContent.TabName))
                        {
                            tabPage = designerPage;
                        }
                    }

                    if (tabPage == null)
                    {
                        // Tab text is the raw tab name from the content list.
                        tabPage = new TabPage
                        {
                            AutoScroll = true,
                            Name = tabContent.TabName,
                            Padding = new System.Windows.Forms.Padding(1),
                            TabIndex = 0,
                            Text = tabContent.TabName,
                            UseVisualStyleBackColor = true
                        };
                    }
                    // Add tab to tab control
                    this.tabControl1.Controls.Add(tabPage);
                }

                #endregion Add the dynamic created tabs from TabContent

                // The BMS and PE service pages are not in the content list, so they are added
                // after it, each only when the config's hardware type matches.
                if (VariableConfigXmlProvider.HWType == (uint)VariableConfigXmlProvider.HwTypeXmlAttribut.HW_TYPE_BMS)
                {
                    this.tabControl1.Controls.Add(this.tabBmsService);
                }

                if (VariableConfigXmlProvider.HWType == (uint)VariableConfigXmlProvider.HwTypeXmlAttribut.HW_TYPE_PE)
                {
                    this.tabControl1.Controls.Add(this.tabPeService);
                }

                // The four write checkboxes are hidden on every rebuild.
                checkBox_Write_XC_.Visible = false;
                checkBox_Write_MEM_.Visible = false;
                checkBox_Write_M_.Visible = false;
                checkBox_Write_PROD_.Visible = false;
            }
            catch (Exception _e1)
            {
                WriteDebug.DeveloperMessage("Catching in CreateAllTabs(): " + _e1.ToString());
            }
        }
        #endregion Load content


        // fill in the table with the variables of the currently selected tab
        private void dataGridViewTable_Reload()
        {
            // Rebuilds the shared grid for whichever tab is selected now: three columns whose
            // headers are the localized resource strings, then one row per child variable name
            // found in the variable list.
            dataGridView1.Rows.Clear();
            dataGridView1.ColumnCount = 3;
            dataGridView1.Columns[0].Name = Properties.Resources.str_Parameters_Measurements;
            dataGridView1.Columns[0].ToolTipText = Properties.Resources.str_tooltip_parameter_name_column;
            dataGridView1.Columns[1].Name = Properties.Resources.str_Values;
            dataGridView1.Columns[1].ToolTipText = Properties.Resources.str_The_values_you_can_see_here_is_online;
            dataGridView1.Columns[2].Name = Properties.Resources.str_Description;
            dataGridView1.Columns[2].ToolTipText = Properties.Resources.str_tooltip_parameter_decription_column;

            // Columns are looked up here by the header names just assigned, so each resource
            // string has to match the text set above.
            dataGridView1.Columns[Properties.Resources.str_Parameters_Measurements].ReadOnly = true;
            dataGridView1.Columns[Properties.Resources.str_Values].ReadOnly = false;
            dataGridView1.Columns[Properties.Resources.str_Description].ReadOnly = true;
            dataGridView1.ShowCellToolTips = true;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.AllowUserToResizeRows = false;

            // A tab with no content entry, or an empty variable list, leaves the grid with headers
            // and no rows.
            TabContent tabContent = GetTargetedTabContentFromTabName(tabControl1.SelectedTab.Name, "dataGridViewTable_Reload", 553);

            if (tabContent == null || Variables.AvailableVariables.Count == 0)
            {
                return;
            }



            foreach (string paraName in tabContent.ChildrenNames)
            {



                // Names with no matching variable are skipped without a row.
                Variable tempVar = Variables.GetVariableInstanceByName(paraName, "dataGridViewTable_Reload");

                if (tempVar != null)
                {
                    //Write Description in Rows
                    string descriptionLong = tempVar.LongIdentifier + ";" + Properties.Resources.str_Data_ranges_from + " " + tempVar.Min + " - " + tempVar.Max;
                    string description = "";

                    // The description is split on semicolons, and the data range is appended as
                    // one more segment. For example, a LongIdentifier "Speed; rpm" with Min 0 and
                    // Max 100 gives the segments "Speed", "rpm" and the range text with "0 - 100".
                    descriptionLong = descriptionLong.Replace("; ", ";");
                    string[] lines = descriptionLong.Split(';');





                    // The first segment becomes the short text in the description column; every
                    // segment, one per line, becomes the tooltip on all three cells.
                    string parameterDescriptionText = lines[0];
                    int count = 0;
                    foreach (string line in lines)
                    {
                        count++;
                        description += line + "  \n";
                    }

                    // With more than one segment the short text gets a trailing " ...", so in the
                    // example above the column shows "Speed ...".
                    if (count > 1)
                    {
                        this.dataGridView1.Rows.Add(tempVar.Name, 0, parameterDescriptionText + " ...");

                    }
                    else
                    {
                        this.dataGridView1.Rows.Add(tempVar.Name, 0, parameterDescriptionText);

                    }

                    // Rows were just appended, so RowCount - 1 is the row added for this variable.
                    DataGridViewCell cel = dataGridView1.Rows[dataGridView1.RowCount - 1].Cells[0];
                    cel.ToolTipText = description;
                    cel.Style.BackColor = Color.White;

                    cel = dataGridView1.Rows[dataGridView1.RowCount - 1].Cells[1];
                    cel.ToolTipText = description;
                    // Values whose names contain _C_, _XC_ or ROC_Start stay editable. All other
                    // value cells are read-only unless the user has the same role that
                    // ReloadTabContents uses to select developer mode.
                    if (paraName.Contains("_C_") || paraName.Contains("_XC_") || paraName.Contains("ROC_Start"))
                    {
                        cel.Style.BackColor = Color.White;
                    }
                    else
                    {
                        cel.Style.BackColor = Color.White;
                        if (!SessionSetup.getCurrentUserRole().Equals("911"))
                        {
                            cel.ReadOnly = true;
                        }
                    }

                    cel = dataGridView1.Rows[dataGridView1.RowCount - 1].Cells[2];
                    cel.ToolTipText = description;
                    cel.Style.BackColor = Color.White;
                }
            }

            // Clearing the selection keeps the first cell from being entered, so CellEnter does
            // not start an edit right after the reload.
            dataGridView1.ClearSelection();

        }

        //Timer with event handler on each tick
        private void TimerSystemStateMachine_Tick(object _sender, EventArgs _e)
        {
            // Stop timer
            _timerSystemStateMachine.Enabled = false;

            // The timer is disabled at the start of this handler, so the next tick is counted from
            // the end of this work, even when it includes a full tab rebuild.
            switch (ConnectionManager.GetConnectionStatus())
            {
                case ConnectionManager.ConnectionManagerStates.FIRST_RUN:
                    Variables.LoadDefaultSoftwareDescription();
                    try
                    {
                        // A constructor failure here, such as a missing serial port, is only
                        // logged, so the GUI still loads in the not connected state.
                        EcuReadWrite ecu = new EcuReadWrite();
                    }
                    catch (Exception _e1)
                    {
                        // Without a usable serial port the tool stays not connected, the GUI still loads
                        WriteDebug.DeveloperMessage("Catching in TimerSystemStateMachine_Tick(): " + _e1);
                    }
                    // The connection manager, communication handler and data logger are created
                    // here, once, in the first-run state.
                    ConnectionManager connMgr = new ConnectionManager();
                    CommunicationHandler comHdl = new CommunicationHandler();
                    DataLogging datalog = new DataLogging();

                    statusStrip1.BackColor = Color.Gray;
                    progressBar1.Value = 0;
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Not_connected;

                    // Tabs are built after the status bar is set to not connected, and the tab
                    // control is then shown.
                    ReloadTabContents();

                    tabControl1.Visible = true;
                    // After the tabs are loaded, the connection manager is told that the
                    // connection is lost, which moves it on from the first-run state; then the
                    // license check timer starts.
                    ConnectionManager.NotifyConnectionLost("TimerSystemStateMachine_Tick", 645);
                    _timerCheckLicense.Enabled = true;
                    break;

                case ConnectionManager.ConnectionManagerStates.NEW_FIRST_RUN:
                    {
                        // The stop flag is set when any open form's name contains "Form1", and
                        // each such form adds a one-second sleep on the UI thread.
                        bool stopStartProcedure = false;
                        FormCollection fc = Application.OpenForms;
                        foreach (Form frm in fc)
                        {
                            if (frm.Name.Contains("Form1"))
                            {
                                Thread.Sleep(1000);
                                stopStartProcedure = true;
                            }
                        }

                        if (!stopStartProcedure)
                        {
                            // With no such form the method returns before the re-enable at its
                            // end, so no further ticks follow from this handler.
                            return;
                        }

                        // Same GUI reset as FIRST_RUN, but the communication objects are not
                        // created again and the license timer is not started.
                        Variables.LoadDefaultSoftwareDescription();
                        statusStrip1.BackColor = Color.Gray;
                        progressBar1.Value = 0;
                        toolStripStatusLabel_State.Text = Properties.Resources.str_Not_connected;

                        ReloadTabContents();

                        tabControl1.Visible = true;
                        ConnectionManager.NotifyConnectionLost("TimerSystemStateMachine_Tick", 676);
                        break;
                    }

                case ConnectionManager.ConnectionManagerStates.STATE_NOT_CONNECTED:
                    statusStrip1.BackColor = Color.Gray;
                    progressBar1.Value = 0;
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Not_connected;
                    toolStripStatusLabel_Cycletime.Text = "";
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_CONNECTED:
                    statusStrip1.BackColor = Color.GreenYellow;

                    toolStripStatusLabel_State.Text = Properties.Resources.str_Found_connected_ECU;
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE:
                    statusStrip1.BackColor = Color.GreenYellow;

                    toolStripStatusLabel_State.Text = Properties.Resources.str_Checking_credentials;
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE_DENIED:
                    statusStrip1.BackColor = Color.Gray;

                    toolStripStatusLabel_State.Text = Properties.Resources.str_Access_denied;
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR:
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Commencing_connection;
                    toolStripStatusLabel_Cycletime.Text = "";

                    // Tabs are rebuilt for the connected device before the connection manager is
                    // told the GUI is ready for app mode.
                    ReloadTabContents();


                    ConnectionManager.NotifyGuiReadyForAppMode("TimerSystemStateMachine_Tick", 711);
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE:
                    statusStrip1.BackColor = Color.GreenYellow;

                    // update progress bar and label
                    progressBar1.Value = 0;
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Connected_in_App_Mode;
                    // Loop time is formatted with the invariant culture, so the label shows a
                    // decimal point whatever the user's locale.
                    toolStripStatusLabel_Cycletime.Text = Properties.Resources.str_Reading_of + " " + Variables.GetNumberOfCurrentlyUpdatedVariables() + " " + Properties.Resources.str_parameters_measurements_takes + " " + CommunicationHandler.Looptime.ToString(CultureInfo.InvariantCulture) + " ms";

                    // update GUI Table
                    foreach (DataGridViewRow row in dataGridView1.Rows)
                    {
                        // Column 0 holds the variable name given when the row was added, so it
                        // serves as the key for the value lookup.
                        string cellContent = row.Cells[0].Value.ToString();

                        // The value is rounded to 10 decimal places, with halves away from zero,
                        // before it is formatted. For example, 1.23456789012345 becomes
                        // 1.2345678901.
                        row.Cells[1].Value = GetDisplayValue(cellContent, Math.Round(Variables.GetDoubleFromDb(cellContent, 2500), 10, MidpointRounding.AwayFromZero));
                    }
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE:
                    statusStrip1.BackColor = Color.DodgerBlue;

                    toolStripStatusLabel_State.Text = Properties.Resources.str_Connected_in_Bootloader_Mode;
                    progressBar1.Value = 0;
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_ERASING:
                    statusStrip1.BackColor = Color.DodgerBlue;

                    // Progress from the connection manager goes straight to the bar, so it is
                    // expected to be in the bar's range.
                    progressBar1.Value = ConnectionManager.GetUpdateProgress();
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Erasing_Flash;
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_WRITING:
                    statusStrip1.BackColor = Color.DodgerBlue;

                    progressBar1.Value = ConnectionManager.GetUpdateProgress();
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Programming_Flash;
                    // At 100 the label switches to the done text, and the bar goes back to 0 on
                    // this same tick.
                    if (ConnectionManager.GetUpdateProgress() == 100)
                    {
                        toolStripStatusLabel_State.Text = Properties.Resources.str_Programming_done;
                        progressBar1.Value = 0;

                    }
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_LEAVE:
                    statusStrip1.BackColor = Color.DodgerBlue;

                    progressBar1.Value = 0;
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Leaving_Bootloader_Mode;
                    break;

                // The error state is the only one that turns the status bar red.
                case ConnectionManager.ConnectionManagerStates.ERROR_STATE:
                    statusStrip1.BackColor = Color.Red;

                    progressBar1.Value = 0;
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Waiting_for_online_connection;
                    break;

                default:
                    statusStrip1.BackColor = Color.Gray;

                    progressBar1.Value = 0;
                    toolStripStatusLabel_State.Text = Properties.Resources.str_Not_connected;
                    break;
            }

            // update EOL Test Values regardless of connection state... when coming from test controller this should make sense if the connection is lost during..
            if (this.tabControl1.SelectedTab.Name.Equals("tabEolTest"))
            {
                // The EOL tab is updated in every connection state, after the status has been
                // handled above.
                EOL_Tab_Handler();
            }

            // always update timers..
            EOL_Test_Timer_Richtextbox.Text = (_stopwatchEolTestTimer.ElapsedMilliseconds / 1000).ToString() + " " + Properties.Resources.str_sec;
            // Both timers use integer division of elapsed milliseconds, so 1999 ms shows as 1.
            EOL_Test_TimerLeerlauf_Richtextbox.Text = (_stopwatchLeerlaufTimer.ElapsedMilliseconds / 1000).ToString() + " " + Properties.Resources.str_sec;

            // Each service tab handler runs only while its own tab is selected.
            if (this.tabControl1.SelectedTab.Name.Equals("tabBmsService"))
            {
                BMS_Service_Tab_Handler();
            }

            if (this.tabControl1.SelectedTab.Name.Equals("tabPeService"))
            {
                PE_Service_Tab_Handler();
            }

            // update data logging button status
            switch (DataLogging.GetDataLoggingState())
            {
                case DataLogging.DataLoggingState.STOP:
                    // Logging can be started only from STOP and only in app mode; in any other
                    // connection state both buttons are disabled.
                    if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                    {
                        buttonLoggingStart.Enabled = true;
                        buttonLoggingStart.Text = Properties.Resources.str_Start_Logging;
                    }
                    else
                    {
                        buttonLoggingStart.Enabled = false;
                    }
                    buttonLoggingStop.Enabled = false;
                    break;
                // PREPARE, SNAPSHOT, RUNNING and SUSPENDED all lock the start button and leave
                // stop enabled; only the start button's text differs. Any state not listed leaves
                // the buttons unchanged.
                case DataLogging.DataLoggingState.PREPARE:
                    buttonLoggingStart.Text = Properties.Resources.str_Preparing;
                    buttonLoggingStart.Enabled = false;
                    buttonLoggingStop.Enabled = true;
                    break;
                case DataLogging.DataLoggingState.SNAPSHOT:
                    buttonLoggingStart.Text = Properties.Resources.str_Preparing;
                    buttonLoggingStart.Enabled = false;
                    buttonLoggingStop.Enabled = true;
                    break;
                case DataLogging.DataLoggingState.RUNNING:
                    buttonLoggingStart.Text = Properties.Resources.str_Logging;
                    buttonLoggingStart.Enabled = false;
                    buttonLoggingStop.Enabled = true;
                    break;
                case DataLogging.DataLoggingState.SUSPENDED:
                    buttonLoggingStart.Text = Properties.Resources.str_Log_Paused;
                    buttonLoggingStart.Enabled = false;
                    buttonLoggingStop.Enabled = true;
                    break;
            }

            // Start timer after handling
            _timerSystemStateMachine.Enabled = true;
        }

        /// <summary>
        /// Uploads a lifecycle snapshot when the flag set by the tab-selected handler allows it.
        /// </summary>
        private static void timerNextUploadCheck_Tick(object _sender, EventArgs _e)
        {
            // Offline mode ends the check before the upload flag is read.
            if (Program.OfflineMode)
            {
                return;
            }

            if (UploadLifeCycleData.GetUploadLifeCycleDataEnabled())
            {
                UploadLifeCycleData.UploadInstantSnapshotToDatabase();
            }
        }

        /// <summary>
        /// Returns the single content entry whose tab name matches exactly. No match, more than one
        /// match or any other exception gives null and a log entry. When a caller leaves out the
        /// last two arguments, the caller attributes fill in the calling member's name and
        /// position.
        /// </summary>
        internal static TabContent GetTargetedTabContentFromTabName(string _tabName, [CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            try
            {
                // Single throws for both zero and several matches, so a duplicate tab name looks
                // the same to callers as a missing one.
                return _tabContents.Where(_y => _y.TabName.Equals(_tabName)).Single();
            }
            catch (Exception)
            {

                WriteDebug.DeveloperMessage("Catching in GetTargetedTabContentFromTabName(): " + _tabName + " does not have content, caller: " + _callerId + _callerLine);
                return null;
            }
        }

        /// <summary>
        /// Perofrms mouse down event in dataGridView to Log the targeted variable in Log tab. 
        /// 'Right click' adds or deletes variable from log tab.
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        private void dataGridView1_MouseDown(object _sender, MouseEventArgs _e)
        {
            // Right-click adds a row's variable to the Log tab, or removes it when Log is shown;
            // left-click on the value column opens the editor. Any exception is logged, not
            // thrown.
            try
            {
                // Clicks on headers or outside the three data columns give indexes that the next
                // check rejects.
                DataGridView.HitTestInfo hit = this.dataGridView1.HitTest(_e.X, _e.Y);

                // if cell chosen is out of range, return
                if (hit.RowIndex < 0 || hit.ColumnIndex < 0 || hit.ColumnIndex > 2)
                {
                    return;
                }


                // The variable name in column 0 is the key for the log and variable lookups below.
                string paraName = dataGridView1.Rows[hit.RowIndex].Cells[0].Value.ToString();

                // if variable is invalid, return...
                if (Variables.GetVariableInstanceByName(paraName, "dataGridView1_MouseDown") == null)
                {
                    return;
                }


                // The Log tab's content entry is passed in, so the variable is stored in the list
                // the Log grid is built from; false means the name was already there.
                if (_e.Button == MouseButtons.Right && !CurrentlySelectedTabName.Equals("Log")) //add to DataLoggingVariables list 
                {
                    if (Logtab.AddVariableToLog(paraName, GetTargetedTabContentFromTabName("Log", "dataGridView1_MouseDown", 909)))
                    {
                        WriteDebug.UserMessage(paraName + " " + Properties.Resources.str_successfully_added_to_Tab_Log);
                    }
                    else
                    {
                        WriteDebug.UserMessage(paraName + " " + Properties.Resources.str_already_exsists_in_Tab_Log);
                    }
                }

                if (_e.Button == MouseButtons.Right && CurrentlySelectedTabName.Equals("Log"))//deleting from DataLoggingVariables List
                {
                    // The row is removed from the grid directly, without rebuilding it from the
                    // updated content.
                    Logtab.DeleteVariableFromLog(paraName, GetTargetedTabContentFromTabName("Log", "dataGridView1_MouseDown", 923));
                    dataGridView1.Rows.RemoveAt(hit.RowIndex);
                    WriteDebug.UserMessage(paraName + " " + Properties.Resources.str_deleted_successfully);
                }

                // A single press on the value column makes it the current cell and starts editing
                // at once, without a second click.
                if (_e.Button == MouseButtons.Left && hit.ColumnIndex == 1)//to open the combobox as a dropdown on pressing once (This is when mouse button is "pressed")
                {
                    DataGridViewCell cell = dataGridView1.Rows[hit.RowIndex].Cells[1];
                    dataGridView1.CurrentCell = cell;
                    // For state lists and error codes the cell is first set to the stored string
                    // value, so the editor opens on the current value and not on a number.
                    if (Variables.GetVariableInstanceByName(paraName, "dataGridView1_MouseDown").LongIdentifier.ToUpper().Contains("STATELIST") || Variables.GetVariableInstanceByName(paraName, "dataGridView1_MouseDown").LongIdentifier.ToUpper().Contains("ERRORCODE"))
                    {
                        //set the selector to the current stored value from the TEC
                        dataGridView1.CurrentCell.Value = Variables.GetStringValueFromDb(paraName, 5000);
                    }
                    // True selects the whole cell text; a read-only cell does not enter edit mode.
                    dataGridView1.BeginEdit(true);
                }
            }
            catch (Exception _e1)
            {
                WriteDebug.DeveloperMessage("Catching in dataGridView1_MouseDown(): " + _e1);
            }
        }

        /// <summary>
        /// Performs tooltip-event for DataGridView cells.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event-content.</param>
        private void dataGridView1_EditingControlShowing(object _sender, DataGridViewEditingControlShowingEventArgs _e)
        {
            // Row and column are read from the current cell before the try, so a missing current
            // cell throws outside the handler below.
            int currentCol = dataGridView1.CurrentCell.ColumnIndex;
            int currentRow = dataGridView1.CurrentCell.RowIndex;

            try
            {
                // The balloon tooltip shows for 10000 ms, appears after 250 ms and reappears after
                // 500 ms.
                toolTip.ToolTipTitle = "Information";
                toolTip.UseFading = true;
                toolTip.UseAnimation = true;
                toolTip.IsBalloon = true;
                toolTip.ShowAlways = true;
                toolTip.AutoPopDelay = 10000;
                toolTip.InitialDelay = 250;
                toolTip.ReshowDelay = 500;
                // The editing control gets the full description that was stored as the tooltip on
                // the description cell.
                toolTip.SetToolTip(_e.Control, dataGridView1.Rows[currentRow].Cells[2].ToolTipText);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Entering a value cell starts an edit only in a licensed session with the device in app
        /// mode; otherwise nothing happens. Any exception is logged.
        /// </summary>
        private void dataGridView1_CellEnter(object _sender, DataGridViewCellEventArgs _e)
        {
            try
            {
                if (LicenseCheckLocal.CheckLicensedSession())
                {
                    if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                    {
                        int iRow = _e.RowIndex;
                        int iColumn = _e.ColumnIndex;
                        // Only value cells in data rows go on; header rows and the other columns
                        // are ignored.
                        if (iRow < 0 || iColumn != 1)
                        {
                            return;
                        }
                        string paraName = dataGridView1.Rows[iRow].Cells[0].Value.ToString();

                        // if variable is invalid, return...
                        if (Variables.GetVariableInstanceByName(paraName, "dataGridView1_CellEnter") == null)
                        {
                            return;
                        }

                        DataGridViewCell cell = dataGridView1.Rows[iRow].Cells[1];
                        // Same state list and error code handling as on mouse down, so keyboard
                        // navigation also shows the stored string value.
                        if (Variables.GetVariableInstanceByName(paraName, "dataGridView1_CellEnter").LongIdentifier.ToUpper().Contains("STATELIST") || Variables.GetVariableInstanceByName(paraName, "dataGridView1_CellEnter").LongIdentifier.ToUpper().Contains("ERRORCODE"))
                        {
                            cell.Value = Variables.GetStringValueFromDb(paraName, 5000);
                        }

                        dataGridView1.CurrentCell = cell;
                        // Read-only cells become current but get no edit mode; these are the ones
                        // dataGridViewTable_Reload locked for users without the developer role.
                        if (dataGridView1.CurrentCell.ReadOnly)
                        {
                            return;
                        }

                        // True selects the whole text, so typing replaces the old value.
                        dataGridView1.BeginEdit(true);
                    }
                }
            }
            catch (Exception _e1)
            {
                WriteDebug.DeveloperMessage("Catching in dataGridView1_CellEnter(): " + _e1);
            }
        }
    }
}
