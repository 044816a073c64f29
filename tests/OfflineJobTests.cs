/*
 * Drives the main window's offline tools the way a user would and checks their results in files,
 * labels, grids and recorded messages. The tools covered are snapshot encryption and decryption,
 * the error code decoder, the dataset comparison, editing the Log tab by right click, the licence
 * box, closing or switching the window, and the listing of configuration files. Private helpers
 * reach non-public members by reflection: a tab is selected before a button is clicked, protected
 * Control event methods are raised, and the selection's static timer handler is run. The session's
 * crypto entry list is also exposed this way. Static state a test changes, such as hardware type,
 * application state and crypto entries, is restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Xunit;

namespace Enable_Tool_NG.Tests
{
    public class OfflineJobTests
    {
        /// <summary>
        /// Selects the tab page that holds the control, as the user does, and clicks it
        /// </summary>
        private static void Click(Form1 _form, string _button)
        {
            // The named control must be a Button, because the cast at the end of this method
            // requires it.
            Control button = TestData.Get<Control>(_form, _button);
            Control page = button.Parent;
            // Walks up the parent chain until a TabPage is found or the top control is reached; a
            // button outside any tab page ends the walk at the form.
            while (!(page is TabPage) && page.Parent != null)
            {
                page = page.Parent;
            }
            // Showing the owning page matters because Button.PerformClick only raises Click when
            // the button can be selected, which needs it and its parents visible; on a hidden page
            // the click would be ignored.
            if (page is TabPage)
            {
                TestData.Get<TabControl>(_form, "tabControl1").SelectTab((TabPage)page);
            }
            ((Button)button).PerformClick();
        }

        /// <summary>
        /// Raises a control's own event method, as a mouse action would
        /// </summary>
        private static void Raise(Control _control, string _method, EventArgs _e)
        {
            // NonPublic and Instance find Control's protected On methods such as OnMouseDown and
            // OnClick. Invoke dispatches virtually, so an override in a derived control like
            // DataGridView runs just as it would for a real mouse action.
            typeof(Control).GetMethod(_method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_control, new object[] { _e });
        }

        /// <summary>
        /// The selection's watch timer, which ends the application when no main window is open
        /// </summary>
        private static void SelectionTimerTick()
        {
            // The handler is private and static, so it is looked up by name and invoked with no
            // target; the sender is null instead of a timer and the event args are empty.
            typeof(VariablesConfigSelection).GetMethod("onForm1TimeoutTimer", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, EventArgs.Empty });
        }

        private static string[] LogNames(string _config)
        {
            // Decrypts the configuration and returns the text of each NAME element under any Log
            // element in document order, so callers can check both membership and order.
            return DecryptFile.DecryptXmlFile(_config).SelectNodes("//Log/NAME").Cast<System.Xml.XmlNode>().Select(_n => _n.InnerText).ToArray();
        }

        /// <summary>
        /// Copies the session entries, so a test can put back what it set
        /// </summary>
        private static List<KeyValuePair<string, string>> CryptoDbEntries()
        {
            // Returns the static _entries list itself, not a copy: clearing or adding to the
            // result changes the session's entries. Callers therefore copy it with new List before
            // changing anything and refill it in finally.
            return (List<KeyValuePair<string, string>>)typeof(CryptoDb).GetField("_entries", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void PFileToolboxEncryptsAPlainSnapshotAndDecryptsItBack()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                Ui.Run(() =>
                {
                    using (Dialogs dialogs = new Dialogs())
                    using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed", "pFileEncodeDecodeTab", "Log"))
                    {
                        string plain = Path.Combine(directory.Path, "snap.m");
                        // Of the four variable lines, only APP_C_Speed is on the Parameters tab,
                        // and it is the only one found in the encrypted result below.
                        File.WriteAllLines(plain, new[]
                        {
                            "BSW_C_BSW_ET_Snapshot_Control_Write=10;",
                            "APP_C_Speed=25;% [km/h];Speed limit;0;100",
                            "PROD_C_Client_OEM_ID=12;% [-];OEM;0;99",
                            "ERR_MEM_Trace=3;% [-];Trace;0;10",
                            "SM_M_State=1;% [-];State;0;10"
                        });
                        string encrypted = Path.Combine(directory.Path, "out.p");
                        // The first path is the file that is read and the second is where the
                        // result is written, as the later reads of encrypted and back show.
                        using (new FileDialogs(plain, encrypted))
                        {
                            Click(form, "BrowsePFileButton");
                        }
                        // the signature of the dialog (role 100) heads it, the closing line ends it
                        Assert.Equal(new[]
                        {
                            "BSW_C_BSW_ET_Snapshot_Control_Write=10;", "BSW_C_BSW_ET_Auth_Client_OEM_ID=12;",
                            "BSW_C_BSW_ET_Auth_Client_Sub_ID=7;", "BSW_C_BSW_ET_Auth_Client_Project_ID=3;",
                            "BSW_C_BSW_ET_Dataset_ID1=0;", "BSW_C_BSW_ET_Dataset_ID2=0;", "BSW_C_BSW_ET_Dataset_ID3=0;", "BSW_C_BSW_ET_Dataset_ID4=0;",
                            "APP_C_Speed=25;% [km/h];Speed limit;0;100",
                            "BSW_C_BSW_ET_Snapshot_Control_Write=100;"
                        }, DecryptFile.DecryptPFile(encrypted));
                        Assert.Equal(Resources.str_Encryption_Status_Successful, TestData.Get<Label>(form, "EncryptionStatusLabel").Text);

                        // back to plain text: the signature lines are hidden from role 100
                        string back = Path.Combine(directory.Path, "back.m");
                        using (new FileDialogs(encrypted, back))
                        {
                            Click(form, "browseEncryptedFile");
                        }
                        // For role 100 both control lines and the three Auth lines are left out;
                        // the four Dataset_ID lines and the variable line remain, in the same
                        // order.
                        Assert.Equal(new[]
                        {
                            "BSW_C_BSW_ET_Dataset_ID1=0;", "BSW_C_BSW_ET_Dataset_ID2=0;", "BSW_C_BSW_ET_Dataset_ID3=0;", "BSW_C_BSW_ET_Dataset_ID4=0;",
                            "APP_C_Speed=25;% [km/h];Speed limit;0;100"
                        }, File.ReadAllLines(back));
                        Assert.Equal(Resources.str_Decryption_Status_Successful, TestData.Get<Label>(form, "DecryptionStatusLabel").Text);

                        // a file that is no encrypted snapshot is refused before anything is saved
                        string invalid = Path.Combine(directory.Path, "invalid.p");
                        File.WriteAllText(invalid, "no snapshot");
                        using (FileDialogs files = new FileDialogs(invalid, Path.Combine(directory.Path, "invalid.m")))
                        {
                            Click(form, "browseEncryptedFile");
                            Ui.Pump(300);
                            // Only one title was recorded: the open dialog was shown, and no save
                            // dialog followed the refused content.
                            Assert.Single(files.Titles);
                        }
                        Assert.Equal(Resources.str_Decryption_Status_Unsuccessful, TestData.Get<Label>(form, "DecryptionStatusLabel").Text);
                        // Together with the status label, the missing file shows that nothing was
                        // written for the refused input.
                        Assert.False(File.Exists(Path.Combine(directory.Path, "invalid.m")));
                        Assert.Empty(dialogs.Messages);
                    }
                });
            }
        }

        [Fact]
        public void ErrorCodeDecoderShowsOneEntryPerLineForTheSelectedHardwareType()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                Ui.Run(() =>
                {
                    using (Dialogs dialogs = new Dialogs())
                    using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed", "serviceTab", "Log"))
                    {
                        TestData.Get<TabControl>(form, "tabControl1").SelectTab("serviceTab");
                        TextBox code = TestData.Get<TextBox>(form, "textBox_errorcode");
                        RichTextBox clearText = TestData.Get<RichTextBox>(form, "richTextBox_errorcode_cleartext");
                        try
                        {
                            // bit 3 and bit 14 of a motor controller
                            code.Text = "16392";
                            // 16392 is 16384 + 8, so bits 14 and 3 are set. Setting Text updates
                            // the rich text box at once, one trimmed line per set bit, with bit 3
                            // listed before bit 14.
                            Assert.Equal(new[] { "Voltage low", "EEPROM" }, clearText.Lines.Select(_line => _line.Trim()));
                            // the same bits read differently on a battery
                            VariableConfigXmlProvider.HWType = 2;
                            // 12 is 8 + 4, so bits 2 and 3 are set; with HWType 2 the same kind of
                            // bits give the battery's two current entries, so the table used
                            // depends on HWType when the text changes.
                            code.Text = "12";
                            Assert.Equal(new[] { "Charge current", "Discharge current" }, clearText.Lines.Select(_line => _line.Trim()));
                            // A trailing non-digit rejects the whole input; the box then holds
                            // only the enter-numbers text and no partial decoding.
                            code.Text = "12x";
                            Assert.Equal(Resources.str_Please_enter_only_numbers, clearText.Text);
                        }
                        finally
                        {
                            // HWType is static, so it goes back to 1 even when an assertion above
                            // fails.
                            VariableConfigXmlProvider.HWType = 1;
                        }
                    }
                });
            }
        }

        [Fact]
        public void DatasetEditorComparesTwoSnapshotsAndRefusesOneOfAnotherHardwareType()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                // Writes an encrypted snapshot with fixed client ids 12, 7 and 3 and a constant
                // APP_C_Gain of 5; only the limit, the speed and the PROD_M_HW_Type value change
                // between calls.
                Func<string, string, string, int, string> snapshot = (_name, _limit, _speed, _hwType) =>
                {
                    string path = Path.Combine(directory.Path, _name);
                    EncryptFile.EncryptPFileFromString(string.Join("\n",
                        "BSW_C_BSW_ET_Auth_Client_OEM_ID=12;", "BSW_C_BSW_ET_Auth_Client_Sub_ID=7;", "BSW_C_BSW_ET_Auth_Client_Project_ID=3;",
                        "APP_C_Speed=" + _speed + ";% [km/h];Speed limit;0;100", "APP_C_Gain=5;% [-];Gain;0;10",
                        "APP_C_Limit=" + _limit + ";% [A];Limit;0;100", "PROD_M_HW_Type=" + _hwType + ";% [-];HW type;0;10"), path);
                    return path;
                };
                Ui.Run(() =>
                {
                    using (Dialogs dialogs = new Dialogs())
                    using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed,APP_C_Gain,APP_C_Limit,SM_State", "tabDatasetEditor", "Log"))
                    {
                        DataGridView grid = TestData.Get<DataGridView>(form, "dataGridViewDse");
                        // Each row reads as name=left/right, sorted so that grid order does not
                        // matter; an empty cell adds nothing to the text, so a cleared row gives
                        // APP_C_Gain=/.
                        Func<string[]> rows = () => grid.Rows.Cast<DataGridViewRow>().Select(_row => _row.Cells[0].Value + "=" + _row.Cells[1].Value + "/" + _row.Cells[2].Value).OrderBy(_text => _text).ToArray();
                        // Both paths are built before the dialogs, the left file first, matching
                        // the order of the left and right clicks.
                        using (new FileDialogs(snapshot("left.p", "10", "25", 1), snapshot("right.p", "20", "25", 1)))
                        {
                            Click(form, "btnDseReloadLeft");
                            Click(form, "btnDseReleaseRight");
                        }
                        // Only the limit differs, 10 on the left against 20 on the right; gain 5/5
                        // and speed 25/25 match.
                        Assert.Equal(new[] { "APP_C_Gain=5/5", "APP_C_Limit=10/20", "APP_C_Speed=25/25" }, rows());
                        // The name cell is coloured per row: LimeGreen where both sides are equal,
                        // Gold where they differ.
                        Assert.Equal(new[] { "APP_C_Gain:LimeGreen", "APP_C_Limit:Gold", "APP_C_Speed:LimeGreen" },
                            grid.Rows.Cast<DataGridViewRow>().Select(_row => _row.Cells[0].Value + ":" + _row.Cells[0].Style.BackColor.Name).OrderBy(_text => _text));

                        TestData.Get<CheckBox>(form, "checkBoxDseShowDiffOnly").Checked = true;
                        // With the checkbox ticked the grid keeps just the one differing row,
                        // APP_C_Limit.
                        Assert.Equal(new[] { "APP_C_Limit=10/20" }, rows());
                        Assert.Empty(dialogs.Messages);

                        // Unticked again so that the rows check after the refused load lists every
                        // variable.
                        TestData.Get<CheckBox>(form, "checkBoxDseShowDiffOnly").Checked = false;
                        using (new FileDialogs(snapshot("battery.p", "10", "25", 2)))
                        {
                            Click(form, "btnDseReloadLeft");
                        }
                        // A hardware type 2 snapshot gives one mismatch message with the Nope
                        // title.
                        Assert.Equal(new[] { Resources.str_This_snapshot_does_not_match_your }, dialogs.Messages);
                        Assert.Equal(new[] { Resources.str_Nope }, dialogs.Titles);
                        // After the refusal both sides are empty: the rows keep their names but
                        // neither side has a value.
                        Assert.Equal(new[] { "APP_C_Gain=/", "APP_C_Limit=/", "APP_C_Speed=/" }, rows());

                        // a line without a name: the snapshot counts as unsigned and its project is still checked
                        string noName = Path.Combine(directory.Path, "noname.p");
                        // Decrypts a valid type 1 snapshot, appends a line "A note;" that has no
                        // '=' and re-encrypts the result under a new name.
                        EncryptFile.EncryptPFileFromString(string.Join("\n", DecryptFile.DecryptPFile(snapshot("plain.p", "10", "25", 1))) + "\nA note;", noName);
                        using (new FileDialogs(noName))
                        {
                            Click(form, "btnDseReleaseRight");
                        }
                        // Only the unsigned message is added after the earlier mismatch, so the
                        // project of this snapshot passes its check.
                        Assert.Equal(new[] { Resources.str_This_snapshot_does_not_match_your, Resources.str_This_snapshot_was_not_signed_properly }, dialogs.Messages);
                    }
                });
            }
        }

        [Fact]
        public void RightClickAddsAVariableToTheLogTabAndRemovesItThere()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                Ui.Run(() =>
                {
                    using (Dialogs dialogs = new Dialogs())
                    using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed,SM_State", "Log:SM_State"))
                    {
                        TabControl tabs = TestData.Get<TabControl>(form, "tabControl1");
                        DataGridView grid = TestData.Get<DataGridView>(form, "dataGridView1");
                        RichTextBox messages = TestData.Get<RichTextBox>(form, "richTextBox1");
                        Action<string> rightClick = _name =>
                        {
                            // Single requires exactly one row with that name, so a missing or
                            // duplicated name fails the helper.
                            int row = grid.Rows.Cast<DataGridViewRow>().Single(_r => _r.Cells[0].Value.Equals(_name)).Index;
                            System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(0, row, false);
                            // The right button goes down 5 pixels inside the name cell's displayed
                            // rectangle, so the grid's own hit test finds the intended row.
                            Raise(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, cell.X + 5, cell.Y + 5, 0));
                        };

                        // the user opens the parameter tab
                        tabs.SelectTab("Log");
                        // Going through Log first turns the move to Parameters into a real
                        // selection change, as a user opening the tab would cause.
                        tabs.SelectTab("Parameters");
                        rightClick("APP_C_Speed");
                        // On Parameters a right click appends the variable to the Log list of the
                        // configuration file, after SM_State.
                        Assert.Equal(new[] { "SM_State", "APP_C_Speed" }, LogNames(VariableConfigXmlProvider.XMLFilePath));
                        Assert.Contains("APP_C_Speed " + Resources.str_successfully_added_to_Tab_Log, messages.Text);
                        rightClick("APP_C_Speed");
                        // A second right click leaves the file as it was; instead, an
                        // already-exists line is added to the messages.
                        Assert.Equal(new[] { "SM_State", "APP_C_Speed" }, LogNames(VariableConfigXmlProvider.XMLFilePath));
                        Assert.Contains("APP_C_Speed " + Resources.str_already_exsists_in_Tab_Log, messages.Text);

                        tabs.SelectTab("Log");
                        // The Log grid shows the names in the file's order.
                        Assert.Equal(new[] { "SM_State", "APP_C_Speed" }, grid.Rows.Cast<DataGridViewRow>().Select(_r => _r.Cells[0].Value));
                        // On the Log tab the same right click removes the variable, so both the
                        // file and the grid lose SM_State.
                        rightClick("SM_State");
                        Assert.Equal(new[] { "APP_C_Speed" }, LogNames(VariableConfigXmlProvider.XMLFilePath));
                        Assert.Equal(new[] { "APP_C_Speed" }, grid.Rows.Cast<DataGridViewRow>().Select(_r => _r.Cells[0].Value));
                        Assert.Empty(dialogs.Messages);
                    }
                });
            }
        }

        [Fact]
        public void LogoClickShowsTheLicenceInformationOfTheSessionOnce()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                // A copy of the live entry list, used to restore it in finally.
                List<KeyValuePair<string, string>> saved = new List<KeyValuePair<string, string>>(CryptoDbEntries());
                string title = null;
                string message = null;
                try
                {
                    Ui.Run(() =>
                    {
                        using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed", "Log"))
                        {
                            // Set after the window opens and before the clicks whose box shows
                            // them.
                            CryptoDb.Set("uniqueUserId", "U-4711");
                            CryptoDb.Set("licenseValidUntil", "2031-12-31");
                            Control logo = TestData.Get<Control>(form, "pictureBox1");
                            Raise(logo, "OnClick", EventArgs.Empty);
                            // Clicked twice, so that Single below proves that only one box
                            // appears.
                            Raise(logo, "OnClick", EventArgs.Empty);
                            // the box runs on its own thread
                            Func<Form[]> boxes = () => Application.OpenForms.Cast<Form>().Where(_f => _f.Name == "MetroMessageBox").ToArray();
                            DateTime end = DateTime.Now.AddSeconds(10);
                            // Polls until a box form appears or 10 seconds pass; the extra 300
                            // afterwards gives a box from the second click time to open before
                            // Single is checked.
                            while (boxes().Length == 0 && DateTime.Now < end)
                            {
                                Ui.Pump(50);
                            }
                            Ui.Pump(300);
                            Form box = boxes().Single();
                            // The box's controls belong to its own thread, so the reads and the OK
                            // click run there through Invoke; the values go into captured locals
                            // and are asserted after the window run ends.
                            box.Invoke(new Action(() =>
                            {
                                title = box.Text;
                                message = box.Controls.Find("labelMessage", true)[0].Text;
                                ((Button)box.Controls.Find("buttonOK", true)[0]).PerformClick();
                            }));
                        }
                    });
                }
                finally
                {
                    // Clearing and refilling the live list restores the session's entries even
                    // when the box never appeared.
                    CryptoDbEntries().Clear();
                    CryptoDbEntries().AddRange(saved);
                }
                Assert.Equal(Resources.str_License_and_System_Information, title);
                // The permission list follows the user id and valid-until lines, with one
                // tab-indented developer entry of *-*-*; every line ends with \n.
                Assert.Contains(Resources.str_User_ID + " U-4711\n" + Resources.str_Valid_until + " 2031-12-31\n" + Resources.str_PermissionList + "\n\t" + Resources.str_User_Role_Developer + ": *-*-*\n", message);
            }
        }

        [Fact]
        public void ClosingTheWindowEndsTheSelectionAndWritesTheLog()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                // The application state is static, so it is saved here and restored in finally.
                Program.ApplicationStates previous = Program.StateOfApplication;
                try
                {
                    Ui.Run(() =>
                    {
                        // stands for the selection window, which the end of the application closes
                        using (Form selection = new Form())
                        {
                            selection.Show();
                            // Not in a using block: Close on a shown, non-modal form also disposes
                            // it.
                            Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed", "Log");
                            // Set after opening so that the close handler sees a live application.
                            Program.StateOfApplication = Program.ApplicationStates.APPLICATION_LIVE;
                            form.Close();
                            // longer than the state timer's interval: the closed window's timer would tick
                            Ui.Pump(400);
                            // Closing a live main window moves the state to APPLICATION_CLOSE.
                            Assert.Equal(Program.ApplicationStates.APPLICATION_CLOSE, Program.StateOfApplication);
                            SelectionTimerTick();
                            // With that state and no main window open, the timer handler closes
                            // the selection form.
                            Assert.True(selection.IsDisposed);
                        }
                    });
                }
                finally
                {
                    Program.StateOfApplication = previous;
                }
                // what Main does when the selection has ended
                WriteDebug.ExportLog();
                // The exported log is encrypted XML, so it is decrypted before searching for the
                // line that the timer handler logged.
                Assert.Contains("Closing Application via onForm1TimeoutTimer in stateOfApplication: APPLICATION_CLOSE", DecryptFile.DecryptXmlFile("ET_Log.xml").OuterXml);
            }
        }

        [Fact]
        public void SwitchButtonClosesTheWindowForANewSelectionAndANewWindowBuildsItsTabs()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                Program.ApplicationStates previous = Program.StateOfApplication;
                try
                {
                    Ui.Run(() =>
                    {
                        using (Form selection = new Form())
                        {
                            selection.Show();
                            Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed", "Log");
                            Program.StateOfApplication = Program.ApplicationStates.APPLICATION_LIVE;
                            // The switch button also closes the window, but it sets the state to
                            // PREPARE_APPLICATION instead of APPLICATION_CLOSE.
                            TestData.Get<Button>(form, "buttonSwitchVariableConfig").PerformClick();
                            Ui.Pump(400);
                            Assert.True(form.IsDisposed);
                            Assert.Equal(Program.ApplicationStates.PREPARE_APPLICATION, Program.StateOfApplication);
                            // the selection stays open for the next choice
                            SelectionTimerTick();
                            // In PREPARE_APPLICATION the timer handler leaves the selection open.
                            Assert.False(selection.IsDisposed);

                            // no window is open: the communication handler asks for a new first run
                            ConnectionManager.NotifyNewFirstRun();
                            Ui.Pump(500);
                            // the next choice, a battery setup, in a new main window
                            TestData.SelectVariablesConfig(TestData.WriteVariablesConfig("BMS_VARIABLES_CONFIG.xml", 2, "100", "Battery", "Cells:APP_C_Speed", "Log"));
                            using (Form1 next = new Form1())
                            {
                                next.Show();
                                TabControl tabs = TestData.Get<TabControl>(next, "tabControl1");
                                DateTime end = DateTime.Now.AddSeconds(20);
                                // Polls up to 20 seconds until tabControl1 becomes visible, before
                                // the pages are checked.
                                while (!tabs.Visible && DateTime.Now < end)
                                {
                                    Ui.Pump(50);
                                }
                                // A type 2 setup ends with tabBmsService where a type 1 setup has
                                // tabPeService.
                                Assert.Equal(new[] { "Cells", "Log", "tabBmsService" }, tabs.TabPages.Cast<TabPage>().Select(_page => _page.Name));
                            }
                        }
                    });
                }
                finally
                {
                    Program.StateOfApplication = previous;
                }
            }
        }

        [Fact]
        public void OnlyEncryptedPermittedAndCompleteVariablesConfigFilesAreOffered()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                List<KeyValuePair<string, string>> saved = new List<KeyValuePair<string, string>>(CryptoDbEntries());
                try
                {
                    // The permission value is set for this test alone; the entries are put back in
                    // finally.
                    CryptoDb.Set("projectPermission", "100-12-*-*");
                    string usable = TestData.WriteVariablesConfig("PE_VARIABLES_CONFIG.xml", 1, "100", "Motor controller", "Log");
                    TestData.WriteVariablesConfig("DEV_VARIABLES_CONFIG.xml", 1, "911", "Developer", "Log");
                    TestData.WriteVariablesConfig("PE_SETUP.xml", 1, "100", "Not a config name", "Log");
                    File.WriteAllText("PLAIN_VARIABLES_CONFIG.xml", "<VARIABLES_CONFIG User_Role=\"100\" OEM_Client_ID=\"12\" Sub_Client_ID=\"7\" Project_ID=\"3\" ConnectToHardwareType=\"1\" Description=\"Plain\" />");
                    // Each rejected file differs from the usable one in a single way: role 911, a
                    // name without _VARIABLES_CONFIG, unencrypted text, or no Description
                    // attribute.
                    EncryptFile.EncryptPFileFromString("<VARIABLES_CONFIG User_Role=\"100\" OEM_Client_ID=\"12\" Sub_Client_ID=\"7\" Project_ID=\"3\" ConnectToHardwareType=\"1\" />", Path.Combine(directory.Path, "OLD_VARIABLES_CONFIG.xml"));
                    // Only the encrypted, correctly named role 100 file is offered.
                    Assert.Equal(new[] { usable }, VariableConfigXmlProvider.loadAllVariableConfigFiles().Select(_f => _f.filePath));

                    // with a second usable one the user has a choice
                    string second = TestData.WriteVariablesConfig("BMS_VARIABLES_CONFIG.xml", 2, "1", "Battery", "Log");
                    // Sorted because the listing order is not part of the check; the BMS path
                    // sorts before the PE path.
                    Assert.Equal(new[] { second, usable }, VariableConfigXmlProvider.loadAllVariableConfigFiles().Select(_f => _f.filePath).OrderBy(_p => _p));
                }
                finally
                {
                    // Refilled in place, because the helper returns the live list.
                    CryptoDbEntries().Clear();
                    CryptoDbEntries().AddRange(saved);
                }
            }
        }
    }
}
