using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.HexConversion;
using Enable_Tool_NG.Properties;
using Xunit;
using States = Enable_Tool_NG.ConnectionManager.ConnectionManagerStates;

namespace Enable_Tool_NG.Tests
{
    /// <summary>
    /// Jobs that need the control unit, tested behind the device link: values go into Variables
    /// as a read would, replies into the receive buffer as the serial handler would, and the
    /// frames HexCommand would send are checked. A write that passes every gate ends at the
    /// serial port, which does not exist here (NullReferenceException, logged by Variables).
    /// </summary>
    public class LinkTests
    {
        /// <summary>
        /// A unit's description; the frame builders need 8-digit addresses
        /// </summary>
        private static readonly string[] _unit =
        {
            "APP_C_Speed|Speed limit|UWORD|0.1|0|100|0x20001000|km/h",
            "APP_C_Gain|Gain|UFLOAT|1|0|1|0x20001004|-",
            "APP_C_Level|Level|UBYTE|1|0|200|0x12|-",
            "APP_XC_Boost|Boost|UWORD|1|0|10|0x20001008|-",
            "APP_M_Current|Motor current|SWORD|0.1|-300|300|0x20001010|A",
            "ERR_MEM_Count|Error count|UWORD|1|0|65535|0x20001014|-",
            "APP_C_M_Mix|Mix|UWORD|1|0|10|0x20001018|-",
            "TRQ_DES_SRC1_C_Throttle_Lut_axis|Throttle axis|UWORD|1|0|10|0x2000101C|-",
            "PROD_C_Client_OEM_ID|OEM ID|ULONG|1|0|4294967295|0x20001020|-",
            "PROD_C_Client_Sub_ID|Client ID|ULONG|1|0|4294967295|0x20001024|-",
            "PROD_C_Client_Project_ID|Project ID|ULONG|1|0|4294967295|0x20001028|-",
            "PROD_M_HW_ID1|HW ID 1|ULONG|1|0|4294967295|0x2000102C|-",
            "BSW_C_BSW_ET_Auth_Client_OEM_ID|Auth OEM ID|ULONG|1|0|4294967295|0x20001030|-",
            "BSW_C_BSW_ET_Auth_Client_Sub_ID|Auth client ID|ULONG|1|0|4294967295|0x20001034|-",
            "BSW_C_BSW_ET_Auth_Client_Project_ID|Auth project ID|ULONG|1|0|4294967295|0x20001038|-",
            "BSW_C_BSW_ET_Dataset_ID1|Dataset ID 1|ULONG|1|0|4294967295|0x20001040|-",
            "BSW_C_BSW_ET_Dataset_ID2|Dataset ID 2|ULONG|1|0|4294967295|0x20001044|-",
            "BSW_C_BSW_ET_Dataset_ID3|Dataset ID 3|ULONG|1|0|4294967295|0x20001048|-",
            "BSW_C_BSW_ET_Dataset_ID4|Dataset ID 4|ULONG|1|0|4294967295|0x2000104C|-"
        };

        /// <summary>
        /// Raw values of the unit, as its reads return them (the IDs of OEM 12, client 7, project 3)
        /// </summary>
        private static readonly Dictionary<string, double> _unitValues = new Dictionary<string, double>
        {
            { "APP_C_Speed", 255 }, { "APP_C_Gain", 0.5 }, { "APP_C_Level", 9 }, { "APP_XC_Boost", 2 },
            { "APP_M_Current", -123 }, { "ERR_MEM_Count", 4 }, { "APP_C_M_Mix", 3 }, { "TRQ_DES_SRC1_C_Throttle_Lut_axis", 1 },
            { "PROD_C_Client_OEM_ID", 12 }, { "PROD_C_Client_Sub_ID", 7 }, { "PROD_C_Client_Project_ID", 3 }, { "PROD_M_HW_ID1", 5 },
            { "BSW_C_BSW_ET_Auth_Client_OEM_ID", 12 }, { "BSW_C_BSW_ET_Auth_Client_Sub_ID", 7 }, { "BSW_C_BSW_ET_Auth_Client_Project_ID", 3 },
            { "BSW_C_BSW_ET_Dataset_ID1", 101 }, { "BSW_C_BSW_ET_Dataset_ID2", 102 }, { "BSW_C_BSW_ET_Dataset_ID3", 103 }, { "BSW_C_BSW_ET_Dataset_ID4", 104 }
        };

        private static readonly string[] _signatureLines =
        {
            "BSW_C_BSW_ET_Auth_Client_OEM_ID=12;", "BSW_C_BSW_ET_Auth_Client_Sub_ID=7;", "BSW_C_BSW_ET_Auth_Client_Project_ID=3;"
        };

        private static readonly string[] _snapshotLines =
        {
            "APP_C_Speed=25.5;% [km/h];Speed limit;0;100",
            "APP_C_Unknown=1;% [-];Not in the description;0;1",
            "TRQ_DES_SRC1_C_Throttle_Lut_axis=1;% [-];Throttle axis;0;10",
            "APP_XC_Boost=2;% [-];Boost;0;10",
            "ERR_MEM_Count=4;% [-];Error count;0;65535",
            "APP_M_Current=-12.3;% [A];Motor current;-300;300",
            "PROD_C_Client_OEM_ID=12;% [-];OEM ID;0;4294967295",
            "PROD_M_HW_ID1=5;% [-];HW ID 1;0;4294967295"
        };

        private static readonly string[] _authNames =
        {
            "BSW_C_BSW_ET_Auth_Client_OEM_ID", "BSW_C_BSW_ET_Auth_Client_Project_ID", "BSW_C_BSW_ET_Auth_Client_Sub_ID"
        };

        [Fact]
        public void LiveDisplayShowsTheDecodedValuesOfTheConnectedUnit()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("100"))
            {
                Ui.Run(() =>
                {
                    using (Dialogs dialogs = new Dialogs())
                    using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed,SM_State,ERR_Errorcode,PROD_M_HW_ID1", "Log:SM_State"))
                    {
                        SelectTab(form, "Parameters");
                        TestData.SetRead("APP_C_Speed", 255);
                        TestData.SetRead("SM_State", 2);
                        TestData.SetRead("ERR_Errorcode", 6);
                        TestData.SetRead("PROD_M_HW_ID1", 1234567);
                        // one tick of the window in app mode, without letting the link run
                        TestData.SetConnectionState(States.STATE_APP_MODE);
                        TestData.Call(form, "TimerSystemStateMachine_Tick", null, EventArgs.Empty);
                        TestData.SetConnectionState(States.STATE_NOT_CONNECTED);

                        Dictionary<string, string> shown = TestData.Get<DataGridView>(form, "dataGridView1").Rows.Cast<DataGridViewRow>()
                            .ToDictionary(_row => _row.Cells[0].Value.ToString(), _row => _row.Cells[1].Value.ToString());
                        Assert.Equal(" 25.500", shown["APP_C_Speed"]);
                        Assert.Equal("Error", shown["SM_State"]);
                        Assert.Equal(new[] { Entry(Resources.str_Powerstage), Entry(Resources.str_Overcurrent_DC) }, Entries(shown["ERR_Errorcode"]));
                        Assert.Equal(" 1234567", shown["PROD_M_HW_ID1"]);
                        Assert.Equal(Resources.str_Connected_in_App_Mode, TestData.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel_State").Text);
                        Assert.Empty(dialogs.Messages);
                    }
                });
            }
        }

        [Fact]
        public void FramesCarryTheirCrcAndRepliesAreDecodedLittleEndian()
        {
            // read: size code, address and CRC, each least significant byte first
            Assert.Equal("0200100020F812A268", HexCommand.GetRxCommand("0x20001000", "UWORD"), ignoreCase: true);
            Assert.Equal("0404100020BD2848C9", HexCommand.GetRxCommand("0x20001004", "UFLOAT"), ignoreCase: true);
            // write: size code, address, value and CRC; negative values in two's complement, floats as their bits
            Assert.Equal("0C00100020FF000000D654C513", HexCommand.GetTxCommand("0x20001000", "UWORD", 255), ignoreCase: true);
            Assert.Equal("0C08100020FBFFFFFFC3B8DB37", HexCommand.GetTxCommand("0x20001008", "SWORD", -5), ignoreCase: true);
            Assert.Equal("0E041000200000003FA9D3939A", HexCommand.GetTxCommand("0x20001004", "UFLOAT", 0.5), ignoreCase: true);
            Assert.Equal("0E0C100020FFFFFFFFE704EBE4", HexCommand.GetTxCommand("0x2000100C", "ULONG", 4294967295), ignoreCase: true);

            // a reply: 2 command bytes, 4 value bytes, 4 CRC bytes
            Func<string, bool> crcOk = _reply =>
            {
                byte[] bytes = HexCommand.HexStringToByteArray(_reply);
                return CrcConversions.CrcOutput(bytes.Take(2).ToArray(), bytes.Skip(2).Take(4).ToArray(), bytes.Skip(6).ToArray());
            };
            Assert.True(crcOk("0200FF000000AE8FED23"));
            Assert.False(crcOk("0200FE000000AE8FED23"));
            Assert.False(crcOk("0300FF000000AE8FED23"));

            Assert.Equal(255, HexCommand.ConvertHexStringToDouble("FF000000", "UBYTE"));
            Assert.Equal(-1, HexCommand.ConvertHexStringToDouble("FF000000", "SBYTE"));
            Assert.Equal(-5, HexCommand.ConvertHexStringToDouble("FBFF0000", "SWORD"));
            Assert.Equal(900001, HexCommand.ConvertHexStringToDouble("A1BB0D00", "ULONG"));
            Assert.Equal(-2, HexCommand.ConvertHexStringToDouble("FEFFFFFF", "SLONG"));
            Assert.Equal(0.5, HexCommand.ConvertHexStringToDouble("0000003F", "UFLOAT"));
            Assert.Equal(0, HexCommand.ConvertHexStringToDouble("FF00", "UWORD"));
        }

        [Fact]
        public void RepliesAreUsedOnlyWithTheirCrcAndAck()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("100"))
            {
                Load("7351003", _unit);
                Func<string, double> read = _reply =>
                {
                    Reply(_reply);
                    return EcuReadWrite.SafeReadFromEcu("APP_C_Speed");
                };
                Assert.Equal(25.5, read("0200FF000000AE8FED23"), 6);
                Assert.Equal(255, Var("APP_C_Speed").RawValue);
                // a wrong CRC or an all-zero buffer (nothing arrived) leaves the value as it was
                Assert.True(double.IsNaN(read("0200FF000000AE8FED24")));
                Assert.True(double.IsNaN(read("00000000000000000000")));
                Assert.Equal(255, Var("APP_C_Speed").RawValue);
                // and gives the transfer slot back: the next read goes through at once
                Assert.Equal(30, read("02002C01000042232CED"), 6);
                // no reply: the previous one is not taken as the value of the next variable
                double boost = Var("APP_XC_Boost").RawValue;
                TestData.SetConnectionState(States.STATE_APP_MODE);
                Assert.True(double.IsNaN(EcuReadWrite.SafeReadFromEcu("APP_XC_Boost")));
                Assert.Equal(boost, Var("APP_XC_Boost").RawValue);

                // two threads asking for the transfer slot at once never both get it
                Type slot = typeof(EcuReadWrite).GetNestedType("TransmissionSlot", BindingFlags.NonPublic);
                Func<string, int, bool> get = (Func<string, int, bool>)Delegate.CreateDelegate(typeof(Func<string, int, bool>), slot.GetMethod("GetManualTransmissionSlot", BindingFlags.NonPublic | BindingFlags.Static));
                Action<string, int> release = (Action<string, int>)Delegate.CreateDelegate(typeof(Action<string, int>), slot.GetMethod("ReleaseManualTransmissionSlot", BindingFlags.NonPublic | BindingFlags.Static));
                int inside = 0, both = 0;
                System.Threading.Barrier start = new System.Threading.Barrier(2);
                System.Threading.ThreadStart transfers = () =>
                {
                    start.SignalAndWait();
                    for (int i = 0; i < 500000; i++)
                    {
                        if (get("", 0))
                        {
                            both += System.Threading.Interlocked.Increment(ref inside) > 1 ? 1 : 0;
                            System.Threading.Interlocked.Decrement(ref inside);
                            release("", 0);
                        }
                    }
                };
                System.Threading.Thread other = new System.Threading.Thread(transfers);
                other.Start();
                transfers();
                other.Join();
                Assert.Equal(0, both);

                // the software version: the first byte must be 0, the CRC right and the number longer than one digit
                Func<string, string> version = _reply =>
                {
                    Reply(_reply);
                    return EcuReadWrite.GetSwVersion();
                };
                Assert.Equal("900001", version("0000A1BB0D0036584CB7"));
                Assert.Equal("0", version("0000A1BB0D0036584CB8"));
                Assert.Equal("0", version("0100A1BB0D00BB3F41FE"));
                Assert.Equal("0", version("0000070000000550471E"));
            }
        }

        [Fact]
        public void DescriptionIsTakenFromTheLocalFolderThenFromTheTempFolder()
        {
            using (new Session("100"))
            {
                using (WorkingDirectory first = new WorkingDirectory())
                {
                    TestData.WriteVariableDescription("7351004", "APP_C_Speed|Speed limit|UWORD|0,1|0|100|0x20001000|km/h");
                    TestData.WriteVariableDescription("73510041", "APP_C_Level|Level|UBYTE|1|0|200|0x20001008|-");
                    Assert.True(Variables.GetValidXmlFile("7351004"));
                    Assert.Equal(new[] { "APP_C_Speed" }, Variables.AvailableVariables.Select(_v => _v.Name));
                    Assert.Equal(0.1, Var("APP_C_Speed").Scaling);

                    // the file in the program's language comes first
                    TestData.WriteVariableDescription("7351004_en", "APP_C_Gain|Gain|UFLOAT|1|0|1|0x20001004|-");
                    Assert.True(Variables.GetValidXmlFile("7351004"));
                    Assert.Equal(new[] { "APP_C_Gain" }, Variables.AvailableVariables.Select(_v => _v.Name));
                    Assert.Equal("7351004", Variables.GetTargetedEcuSwVersion());
                }

                using (WorkingDirectory second = new WorkingDirectory())
                {
                    // the copy kept in the temp folder serves where the working folder has none
                    Assert.True(Variables.GetValidXmlFile("7351004"));
                    Assert.Equal(new[] { "APP_C_Gain" }, Variables.AvailableVariables.Select(_v => _v.Name));

                    // a file that does not decrypt is deleted; without a description app mode is denied
                    File.WriteAllText("V7351014.xml", "not a description");
                    TestData.SetConnectionState(States.STATE_CONNECTED);
                    Assert.False(Variables.GetValidXmlFile("7351014"));
                    Assert.False(File.Exists("V7351014.xml"));
                    Assert.Null(Var("APP_C_Gain"));
                    Assert.Equal(States.STATE_APP_MODE_DENIED, ConnectionManager.GetConnectionStatus());

                    // two matching files: none is loaded and app mode is denied
                    TestData.WriteVariableDescription("7351016", "APP_C_Speed|Speed limit|UWORD|0.1|0|100|0x20001000|km/h");
                    File.Copy("V7351016.xml", "OLD_V7351016.xml");
                    TestData.SetConnectionState(States.STATE_CONNECTED);
                    Assert.False(Variables.GetValidXmlFile("7351016"));
                    Assert.Equal(States.STATE_APP_MODE_DENIED, ConnectionManager.GetConnectionStatus());
                    Assert.Contains("(Multiple matching XML)", Program.DebugString);
                }
            }
        }

        [Fact]
        public void DisplayValuesDecodeStateListsBitsAndErrorTablesPerHardwareType()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (Session session = new Session("100"))
            {
                Load("7351005",
                    "SM_Direction|Direction StateList; -1 = Reverse; 0 = Neutral; 1 = Forward|SBYTE|1|-1|1|0x20002000|-",
                    "BMS_Flags|Flags Bitcoded StateList; 1 = Cell low; 2 = Cell high; 4 = Fuse|ULONG|1|0|7|0x20002004|-",
                    "APP_Status|Status Warningcode StateList; 1 = Hot; 2 = Cold; 4 = Wet|ULONG|1|0|7|0x20002008|-",
                    "ERR_Errorcode|Errorcode|ULONG|1|0|4294967295|0x2000200C|-",
                    "ERR_Warningcode|Warnings|ULONG|1|0|4294967295|0x20002010|-",
                    "APP_C_Speed|Speed limit|UWORD|0.1|0|100|0x20001000|km/h");

                // state lists: the entry of the value, sign included; a value without entry shows as it is
                Assert.Equal("Forward", Display("SM_Direction", 1));
                Assert.Equal("Reverse", Display("SM_Direction", -1));
                Assert.Equal("Neutral", Display("SM_Direction", 0));
                Assert.Equal("3", Display("SM_Direction", 3));
                // bit-coded and warning lists: one entry per set bit
                Assert.Equal("Cell low, Fuse", Display("BMS_Flags", 5));
                Assert.Equal("---", Display("BMS_Flags", 0));
                Assert.Equal("Cold, Wet", Display("APP_Status", 6));

                // error codes without a list: the table of the selected hardware type
                Assert.Equal(new[] { Entry(Resources.str_Powerstage), Entry(Resources.str_Overcurrent_DC) }, Entries(Display("ERR_Errorcode", 6)));
                Assert.Equal(new[] { "134217728" }, Entries(Display("ERR_Errorcode", 1 << 27)));
                Assert.Equal("-", Display("ERR_Errorcode", 0));
                Assert.Equal(Entry(Resources.str_Current_sensor_offset), Display("ERR_Warningcode", 2));
                Assert.Equal(new[] { Entry(Resources.str_Throttle_Check_pending), "2048" }, Entries(Display("ERR_Warningcode", 1 << 10 | 1 << 11)));
                VariableConfigXmlProvider.HWType = 2;
                Assert.Equal(new[] { Entry(Resources.str_Overtemperature_powerstage_sensor), Entry(Resources.str_Charge_current) }, Entries(Display("ERR_Errorcode", 6)));
                VariableConfigXmlProvider.HWType = 3;
                Assert.Equal(new[] { Entry(Resources.str_Smesh_gear_error) }, Entries(Display("ERR_Errorcode", 2)));
                VariableConfigXmlProvider.HWType = 9;
                Assert.Equal("-", Display("ERR_Errorcode", 6));

                // numbers: whole values without decimals, more decimals the smaller the value
                Assert.Equal(" 25.500", Display("APP_C_Speed", 25.5));
                Assert.Equal(" 12", Display("APP_C_Speed", 12.0000004));
                Assert.Equal("-0.0500", Display("APP_C_Speed", -0.05));
                Assert.Equal(" 0.00500", Display("APP_C_Speed", 0.005));
                Assert.Equal("", Display("APP_C_Speed", double.NaN));
                Assert.Equal("N/A", Display("APP_C_Unknown", 1));
            }
        }

        [Fact]
        public void GridEditOffersParametersAndHandsTheValueToTheWrite()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("100"))
            {
                Ui.Run(() =>
                {
                    using (Dialogs dialogs = new Dialogs())
                    using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed,SM_State", "Log:SM_State"))
                    {
                        SelectTab(form, "Parameters");
                        DataGridView grid = TestData.Get<DataGridView>(form, "dataGridView1");
                        // outside role 911 only parameters ("_C_") can be edited
                        Assert.Equal("APP_C_Speed", grid.Rows[0].Cells[0].Value);
                        Assert.False(grid.Rows[0].Cells[1].ReadOnly);
                        Assert.True(grid.Rows[1].Cells[1].ReadOnly);

                        Load("7351006", _unit);
                        TestData.SetConnectionState(States.STATE_APP_MODE);
                        ClearLog();
                        // the end of an edit writes only in a licensed session
                        grid.Rows[0].Cells[1].Value = "25,5";
                        TestData.Call(form, "dataGridView1_CellLeave", grid, new DataGridViewCellEventArgs(1, 0));
                        Assert.DoesNotContain("Catching: SafeWriteToECU()", Program.DebugString);

                        // what it hands on: the value passes the gates and goes to the port as this frame
                        Assert.False(Variables.SafeWriteToEcu("APP_C_Speed", 25.5));
                        Assert.Equal(1, Count(TestData.ReachedPort));
                        Assert.Equal("0C00100020FF000000D654C513", HexCommand.GetTxCommand(Var("APP_C_Speed").Address, Var("APP_C_Speed").Datatype, 25.5 / Var("APP_C_Speed").Scaling), ignoreCase: true);
                        TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                    }
                });
            }
        }

        [Fact]
        public void WriteGatesRefuseBeforeThePortIsTouched()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("100"))
            {
                Load("7351007", _unit);
                Ui.Run(() =>
                {
                    DialogResult answer = DialogResult.Cancel;
                    using (Dialogs dialogs = new Dialogs((_title, _message) => answer))
                    {
                        TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                        Assert.True(Refused(Var("APP_C_Speed"), "25"));
                        TestData.SetConnectionState(States.STATE_APP_MODE);
                        Assert.False(Refused(Var("APP_C_Speed"), "25"));
                        Assert.True(Refused(null, "25"));
                        // deny list, address form, number
                        Assert.True(Refused(Var("PROD_M_HW_ID1"), "5"));
                        Assert.True(Refused(Var("APP_C_Level"), "5"));
                        Assert.Contains("APP_C_Level: " + Resources.str_Wrong_adress_format + " 0x12", Program.DebugString);
                        Assert.True(Refused(Var("APP_C_Speed"), "fast"));
                        Assert.Contains(Resources.str_You_didn_enter_valid_numerical_data, Program.DebugString);
                        // limits: integers in raw counts (comma as decimal sign), floats with a small tolerance
                        Assert.False(Refused(Var("APP_C_Speed"), "100,04"));
                        Assert.True(Refused(Var("APP_C_Speed"), "100.06"));
                        Assert.Contains("APP_C_Speed: " + Resources.str_Did_not_write_parameter_Variable + " 0 .. 100", Program.DebugString);
                        Assert.False(Refused(Var("APP_C_Gain"), "1.000005"));
                        Assert.True(Refused(Var("APP_C_Gain"), "1.0001"));
                        Assert.True(Refused(Var("APP_C_Speed"), "-0.1"));
                        Assert.Empty(dialogs.Messages);

                        // role 911 is asked instead, as long as the value fits the datatype
                        Session.Role("911");
                        Assert.True(Refused(Var("PROD_M_HW_ID1"), "5"));
                        Assert.Equal(Resources.str_Parameter_is_on_the_deny_write_access_list + "PROD_M_HW_ID1", dialogs.Messages.Last());
                        answer = DialogResult.OK;
                        Assert.False(Refused(Var("PROD_M_HW_ID1"), "5"));
                        Assert.False(Refused(Var("APP_C_Speed"), "150"));
                        Assert.Equal(Resources.str_Do_you_want_to_override_the_Limit_of + "APP_C_Speed", dialogs.Messages.Last());
                        Assert.True(Refused(Var("APP_C_Speed"), "7000"));
                        Assert.Equal(3, dialogs.Messages.Count);
                        answer = DialogResult.Cancel;
                        Assert.True(Refused(Var("APP_C_Speed"), "150"));
                        Assert.Equal(4, dialogs.Messages.Count);
                    }
                });

                // the write by name refuses what it cannot send before any gate
                ClearLog();
                Assert.False(Variables.SafeWriteToEcu("", 1));
                Assert.False(Variables.SafeWriteToEcu("APP_C_Speed", double.NaN));
                Assert.False(Variables.SafeWriteToEcu("APP_C_Unknown", 1));
                Assert.Equal(0, Count("Catching: SafeWriteToECU()"));
            }
        }

        [Fact]
        public void StoreResetAndBootloaderEntryWriteTheirCommandValues()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("100"))
            {
                Ui.Run(() =>
                {
                    using (Dialogs dialogs = new Dialogs())
                    using (Form1 form = TestData.OpenForm1("100"))
                    {
                        // each command variable accepts only its command value, the others only 0
                        Func<int, int, int, string[]> commands = (_store, _reset, _boot) => new[]
                        {
                            "EEPROM_Do_Store|Store|UBYTE|1|" + _store + "|" + _store + "|0x20000100|-",
                            "EEPROM_C_S_Trigger_SW_Reset|Reset|UBYTE|1|" + _reset + "|" + _reset + "|0x20000104|-",
                            "EEPROM_C_S_Enter_Bootloader|Bootloader|UWORD|1|" + _boot + "|" + _boot + "|0x20000108|-"
                        };
                        Action reachedPortOnce = () =>
                        {
                            Assert.Equal(1, Count(TestData.ReachedPort));
                            Assert.Equal(0, Count(Resources.str_Did_not_write_parameter_Variable));
                            Assert.Equal(0, Count("with NULL variable"));
                        };

                        Load("7351008", commands(1, 0, 0));
                        TestData.SetConnectionState(States.STATE_APP_MODE);
                        ClearLog();
                        Variables.StoreParameters();
                        reachedPortOnce();

                        Load("7351008", commands(0, 1, 0));
                        TestData.SetConnectionState(States.STATE_APP_MODE);
                        ClearLog();
                        TestData.Get<Button>(form, "btnResetEcu").PerformClick();
                        reachedPortOnce();
                        Assert.Contains(Resources.str_Resetting_the_ECU, Program.DebugString);

                        Load("7351008", commands(0, 0, 911));
                        TestData.SetConnectionState(States.STATE_APP_MODE);
                        ClearLog();
                        Variables.EnterBootLoaderMode();
                        reachedPortOnce();
                        // the unit leaves the application for its bootloader
                        Assert.Equal(States.STATE_NOT_CONNECTED, ConnectionManager.GetConnectionStatus());
                        Assert.Equal("0C080100208F030000ABD61A6D", HexCommand.GetTxCommand(Var("EEPROM_C_S_Enter_Bootloader").Address, Var("EEPROM_C_S_Enter_Bootloader").Datatype, 911), ignoreCase: true);

                        // storing needs app mode
                        Load("7351008", commands(1, 0, 0));
                        ClearLog();
                        Variables.StoreParameters();
                        Assert.Contains(Resources.str_Store_failed_Not_connected, Program.DebugString);
                        Assert.Equal(0, Count("Catching: SafeWriteToECU()"));
                        Assert.Empty(dialogs.Messages);
                    }
                });
            }
        }

        [Fact]
        public void CreateSnapshotWritesASignedEncryptedFileOfTheReadValues()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("100"))
            {
                Load("7351009", _unit);
                ReadUnit();
                TestData.SetConnectionState(States.STATE_APP_MODE);
                string path = Path.Combine(directory.Path, "unit.p");
                bool created = false;
                bool createdInMissingFolder = true;
                Dialogs dialogs = null;
                SignatureDialog signature = null;
                Ui.Run(() =>
                {
                    using (dialogs = new Dialogs())
                    using (signature = new SignatureDialog(true, "12", "7", "3", "201", "202", "203", "204"))
                    {
                        created = CreateSnapshotClass.CreateSnapshot(path);
                        // a file that cannot be written is no snapshot
                        createdInMissingFolder = CreateSnapshotClass.CreateSnapshot(Path.Combine(directory.Path, "missing", "unit.p"));
                    }
                });

                Assert.True(created);
                Assert.False(createdInMissingFolder);
                Assert.Equal(2, signature.Shown);
                Assert.Equal(new[] { Resources.str_Your_snapshot_was_stored }, dialogs.Messages);
                Assert.DoesNotContain("APP_C_Speed", File.ReadAllText(path));
                string[] lines = DecryptFile.DecryptPFile(path);
                Assert.Equal(new[]
                {
                    "BSW_C_BSW_ET_Snapshot_Control_Write=10;", "BSW_C_BSW_ET_Auth_Client_OEM_ID=12;", "BSW_C_BSW_ET_Auth_Client_Sub_ID=7;",
                    "BSW_C_BSW_ET_Auth_Client_Project_ID=3;", "BSW_C_BSW_ET_Dataset_ID1=201;", "BSW_C_BSW_ET_Dataset_ID2=202;",
                    "BSW_C_BSW_ET_Dataset_ID3=203;", "BSW_C_BSW_ET_Dataset_ID4=204;"
                }, lines.Take(8));
                // parameters ("_C_") before the footer, everything else after it; the signature variables are left out
                string[] body = lines.Skip(8).ToArray();
                int footer = Array.IndexOf(body, "BSW_C_BSW_ET_Snapshot_Control_Write=100;");
                Assert.Equal(
                    new[] { "APP_C_Speed", "APP_C_Gain", "APP_C_Level", "TRQ_DES_SRC1_C_Throttle_Lut_axis", "PROD_C_Client_OEM_ID", "PROD_C_Client_Sub_ID", "PROD_C_Client_Project_ID" }.OrderBy(_n => _n),
                    body.Take(footer).Select(_line => _line.Split('=')[0]).OrderBy(_n => _n));
                Assert.Equal(
                    new[] { "APP_XC_Boost", "APP_M_Current", "ERR_MEM_Count", "APP_C_M_Mix", "PROD_M_HW_ID1" }.OrderBy(_n => _n),
                    body.Skip(footer + 1).Select(_line => _line.Split('=')[0]).OrderBy(_n => _n));
                Assert.Contains("APP_C_Speed=25.5;% [km/h];Speed limit;0;100", body);
                Assert.Contains("APP_M_Current=-12.3;% [A];Motor current;-300;300", body);

                // the unit lost during the second pass (an outdated value finds no reply): no snapshot
                Var("APP_XC_Boost").LastUpdateTime = DateTime.MinValue;
                TestData.SetConnectionState(States.STATE_APP_MODE);
                string lost = Path.Combine(directory.Path, "lost.p");
                Ui.Run(() =>
                {
                    using (dialogs = new Dialogs())
                    using (new SignatureDialog(true, "12", "7", "3", "201", "202", "203", "204"))
                    {
                        created = CreateSnapshotClass.CreateSnapshot(lost);
                    }
                });
                Assert.False(created);
                Assert.False(File.Exists(lost));
                Assert.Equal(new[] { Resources.str_The_ECU_was_disconnected_during }, dialogs.Messages);
            }
        }

        [Fact]
        public void SignatureHeaderAndFooterFollowTheRole()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("911"))
            {
                Load("7351010", _unit);
                ReadUnit();
                string datasets = "BSW_C_BSW_ET_Dataset_ID1=101;\nBSW_C_BSW_ET_Dataset_ID2=102;\nBSW_C_BSW_ET_Dataset_ID3=103;\nBSW_C_BSW_ET_Dataset_ID4=104;\n";
                string fromUnit = "BSW_C_BSW_ET_Snapshot_Control_Write=10;\nBSW_C_BSW_ET_Auth_Client_OEM_ID=12;\nBSW_C_BSW_ET_Auth_Client_Sub_ID=7;\nBSW_C_BSW_ET_Auth_Client_Project_ID=3;\n" + datasets;
                string service = "Dummy=1;%This file was created by service-user and can not be distributed!\n" + datasets;
                string footer = "BSW_C_BSW_ET_Snapshot_Control_Write=100;\n";
                Ui.Run(() =>
                {
                    using (SignatureDialog signature = new SignatureDialog(false))
                    {
                        // developers sign by hand only where file decryption is allowed; cancelled, the unit's IDs sign
                        CryptoDb.Set("allowFileDecryption", true);
                        Assert.Equal(fromUnit, CreateSnapshotClass.GenerateSnapshotSignatureHeader());
                        Session.Role("123");
                        Assert.Equal(fromUnit, CreateSnapshotClass.GenerateSnapshotSignatureHeader());
                        Assert.Equal(2, signature.Shown);
                        CryptoDb.Set("allowFileDecryption", false);
                        Assert.Equal(service, CreateSnapshotClass.GenerateSnapshotSignatureHeader());
                        Assert.Equal(footer, CreateSnapshotClass.GenerateSnapshotSignatureFooter());
                        Assert.Equal(2, signature.Shown);
                        // role 100 always signs by hand; cancelled, there is no header
                        Session.Role("100");
                        Assert.Equal("", CreateSnapshotClass.GenerateSnapshotSignatureHeader());
                        Assert.Equal(3, signature.Shown);
                        Assert.Equal(footer, CreateSnapshotClass.GenerateSnapshotSignatureFooter());
                        // other roles: the service header, a footer only where file decryption is allowed
                        Session.Role("1");
                        Assert.Equal(service, CreateSnapshotClass.GenerateSnapshotSignatureHeader());
                        Assert.Equal("", CreateSnapshotClass.GenerateSnapshotSignatureFooter());
                        CryptoDb.Set("allowFileDecryption", true);
                        Assert.Equal(footer, CreateSnapshotClass.GenerateSnapshotSignatureFooter());
                        Assert.Equal(3, signature.Shown);
                    }
                });

                // outside app mode no snapshot is made, and an old file of that name is removed
                string old = Path.Combine(directory.Path, "old.p");
                File.WriteAllText(old, "old");
                TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                Assert.False(CreateSnapshotClass.CreateSnapshot(old));
                Assert.False(File.Exists(old));
            }
        }

        [Fact]
        public void WriteSnapshotWritesTheVariablesItsFlagsAllow()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("100"))
            {
                Load("7351011", _unit);
                ReadUnit();
                // a value that is no number is not written
                string path = WriteSnapshotFile(Path.Combine(directory.Path, "unit.p"), _signatureLines.Concat(_snapshotLines).Concat(new[] { "APP_C_Gain=half;% [-];Gain;0;1" }));
                List<string> plain = null;
                List<string> all = null;
                Dialogs dialogs = null;
                Ui.Run(() =>
                {
                    using (dialogs = new Dialogs())
                    {
                        TestData.SetConnectionState(States.STATE_APP_MODE);
                        WriteSnapshot.RewriteAllVariablesFromSnapShot(path, true);
                        plain = Attempted();

                        ClearLog();
                        TestData.SetConnectionState(States.STATE_APP_MODE);
                        WriteSnapshot.AllowWriteXc = true;
                        WriteSnapshot.AllowWriteMem = true;
                        WriteSnapshot.AllowWriteM = true;
                        WriteSnapshot.AllowWriteProd = true;
                        WriteSnapshot.RewriteAllVariablesFromSnapShot(path, true);
                        all = Attempted();
                    }
                });

                // parameters and the signature; never look-up tables, deny-listed or unknown names
                Assert.Equal(_authNames.Concat(new[] { "APP_C_Speed" }).OrderBy(_n => _n), plain);
                Assert.Equal(plain.Concat(new[] { "APP_XC_Boost", "ERR_MEM_Count", "APP_M_Current", "PROD_C_Client_OEM_ID" }).OrderBy(_n => _n), all);
                // every write ends at the missing port here: the unit is reset and the user told
                Assert.Equal(new[] { Resources.str_Your_snapshot_could_not_be_store_You, Resources.str_Your_snapshot_could_not_be_store_You }, dialogs.Messages);
                Assert.Contains(Resources.str_Resetting_the_ECU, Program.DebugString);
                Assert.Contains(Resources.str_invalid_value_entered + "APP_C_Gain", Program.DebugString);
            }
        }

        [Fact]
        public void SnapshotIsWrittenOnlyWhenSignedAndPermitted()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            using (new Session("100"))
            {
                Load("7351012", _unit);
                ReadUnit();
                string signed = WriteSnapshotFile(Path.Combine(directory.Path, "signed.p"), _signatureLines.Concat(_snapshotLines.Take(1)));
                string unsigned = WriteSnapshotFile(Path.Combine(directory.Path, "unsigned.p"), _signatureLines.Take(2).Concat(_snapshotLines.Take(1)));
                Ui.Run(() =>
                {
                    using (Dialogs dialogs = new Dialogs((_title, _message) => DialogResult.Cancel))
                    {
                        Func<string, string, List<string>> write = (_role, _path) =>
                        {
                            Session.Role(_role);
                            ClearLog();
                            TestData.SetConnectionState(States.STATE_APP_MODE);
                            WriteSnapshot.RewriteAllVariablesFromSnapShot(_path, true);
                            return Attempted();
                        };
                        Assert.Empty(write("100", unsigned));
                        Assert.Equal(Resources.str_This_snapshot_was_not_signed_properly, dialogs.Titles.Last());

                        // a unit of another OEM: role 1 is refused, role 100 asked whether to change the project code
                        TestData.SetRead("PROD_C_Client_OEM_ID", 99);
                        Assert.Empty(write("1", signed));
                        Assert.StartsWith(Resources.str_This_snapshot_does_not_match_your, dialogs.Titles.Last());
                        Assert.Empty(write("100", signed));
                        Assert.StartsWith(Resources.str_Do_you_want_to_update_project_id, dialogs.Messages.Last());

                        // a fresh unit (all IDs 0): role 100 is asked before it is branded, role 911 is not
                        TestData.SetRead("PROD_C_Client_OEM_ID", 0);
                        TestData.SetRead("PROD_C_Client_Sub_ID", 0);
                        TestData.SetRead("PROD_C_Client_Project_ID", 0);
                        Assert.Empty(write("100", signed));
                        Assert.StartsWith(Resources.str_warning_branding_this_new_ecu, dialogs.Messages.Last());
                        Assert.Equal(_authNames.Concat(new[] { "APP_C_Speed" }).OrderBy(_n => _n), write("911", signed));
                        Assert.Equal(Resources.str_Your_snapshot_could_not_be_store_You, dialogs.Messages.Last());

                        // outside app mode nothing is written
                        ClearLog();
                        TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                        WriteSnapshot.RewriteAllVariablesFromSnapShot(signed, true);
                        Assert.Empty(Attempted());
                        Assert.Equal(Resources.str_Snapshot_failed, dialogs.Messages.Last());
                    }
                });
            }
        }

        private static void Load(string _swVersion, params string[] _variables)
        {
            TestData.WriteVariableDescription(_swVersion, _variables);
            Assert.True(Variables.GetValidXmlFile(_swVersion));
        }

        /// <summary>
        /// Selects a tab as the user does, coming from the Log tab
        /// </summary>
        private static void SelectTab(Form1 _form, string _name)
        {
            TabControl tabs = TestData.Get<TabControl>(_form, "tabControl1");
            tabs.SelectTab("Log");
            tabs.SelectTab(_name);
        }

        private static void ReadUnit()
        {
            foreach (KeyValuePair<string, double> value in _unitValues)
            {
                TestData.SetRead(value.Key, value.Value);
            }
        }

        private static Variable Var(string _name)
        {
            return Variables.GetVariableInstanceByName(_name);
        }

        /// <summary>
        /// Answers the next request in app mode as the serial port's handler does: once the request
        /// has gone out (here it fails at the missing port, which marks the link lost), the frame
        /// goes into the receive buffer and the read counts as complete
        /// </summary>
        private static void Reply(string _frame)
        {
            TestData.SetConnectionState(States.STATE_APP_MODE);
            new System.Threading.Thread(() =>
            {
                System.Threading.SpinWait.SpinUntil(() => ConnectionManager.GetConnectionStatus() != States.STATE_APP_MODE, 5000);
                _receiveBufferField.SetValue(null, HexCommand.HexStringToByteArray(_frame));
                typeof(EcuReadWrite).GetField("_readCompleted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            }) { IsBackground = true }.Start();
        }

        private static readonly FieldInfo _receiveBufferField = typeof(EcuReadWrite).GetField("_ecuResponseArray", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// True when the write gates refuse the value; false when it reaches the (missing) port
        /// </summary>
        private static bool Refused(Variable _variable, string _value)
        {
            try
            {
                return EcuReadWrite.SafeWriteToEcu(_variable, _value);
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        private static string Display(string _name, double _value)
        {
            return (string)typeof(Form1).GetMethod("GetDisplayValue", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { _name, _value });
        }

        private static string Entry(string _resourceText)
        {
            return _resourceText.TrimEnd(',', ' ');
        }

        private static string[] Entries(string _text)
        {
            return _text.Split(',').Select(_entry => _entry.Trim()).Where(_entry => _entry.Length > 0).ToArray();
        }

        private static string WriteSnapshotFile(string _path, IEnumerable<string> _lines)
        {
            EncryptFile.EncryptPFileFromString(string.Join("\n", _lines), _path);
            return _path;
        }

        private static void ClearLog()
        {
            Program.DebugString = "";
        }

        private static int Count(string _text)
        {
            return Regex.Matches(Program.DebugString, Regex.Escape(_text)).Count;
        }

        /// <summary>
        /// The variables a failed snapshot write lists as not written, i.e. the ones it tried to write
        /// </summary>
        private static List<string> Attempted()
        {
            return Regex.Matches(Program.DebugString, Regex.Escape(Resources.str_Did_not_write) + @"(\S+)").Cast<Match>().Select(_match => _match.Groups[1].Value).OrderBy(_n => _n).ToList();
        }

        /// <summary>
        /// Sets the session of a selected VARIABLES_CONFIG (OEM 12, client 7, project 3, hardware type 1) with a
        /// role, and restores on dispose everything these tests change
        /// </summary>
        private sealed class Session : IDisposable
        {
            private readonly States _state = ConnectionManager.GetConnectionStatus();
            private readonly List<Variable> _variables = Variables.AvailableVariables.ToList();
            private readonly FieldInfo[] _variablesFields = new[] { "TargetedA2LXmlDocument", "_validXmlFileLoaded", "_targetedEcuSwVersion" }
                .Select(_name => typeof(Variables).GetField(_name, BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
            private readonly object[] _variablesValues;
            private readonly string[] _selection = { VariableConfigXmlProvider.User_Role, VariableConfigXmlProvider.OEM_Client_ID, VariableConfigXmlProvider.Sub_Client_ID, VariableConfigXmlProvider.Project_ID };
            private readonly int _hwType = VariableConfigXmlProvider.HWType;
            private readonly bool[] _flags = { WriteSnapshot.AllowWriteXc, WriteSnapshot.AllowWriteMem, WriteSnapshot.AllowWriteM, WriteSnapshot.AllowWriteProd };
            private readonly string _permission = CryptoDb.GetString("projectPermission");
            private readonly bool _allowFileDecryption = CryptoDb.GetBool("allowFileDecryption");
            private readonly bool _offline = Program.OfflineMode;
            private readonly string _log = Program.DebugString;
            private readonly object _receiveBuffer = _receiveBufferField.GetValue(null);

            internal Session(string _role)
            {
                _variablesValues = _variablesFields.Select(_field => _field.GetValue(null)).ToArray();
                Role(_role);
                VariableConfigXmlProvider.OEM_Client_ID = "12";
                VariableConfigXmlProvider.Sub_Client_ID = "7";
                VariableConfigXmlProvider.Project_ID = "3";
                VariableConfigXmlProvider.HWType = 1;
                CryptoDb.Set("projectPermission", "911-*-*-*");
                CryptoDb.Set("allowFileDecryption", false);
                Program.OfflineMode = true;
                ClearLog();
            }

            internal static void Role(string _role)
            {
                VariableConfigXmlProvider.User_Role = _role;
            }

            public void Dispose()
            {
                TestData.FreshWorkers();
                TestData.SetConnectionState(_state);
                Variables.AvailableVariables.Clear();
                _variables.ForEach(_variable => Variables.AvailableVariables.Add(_variable));
                for (int i = 0; i < _variablesFields.Length; i++)
                {
                    _variablesFields[i].SetValue(null, _variablesValues[i]);
                }
                VariableConfigXmlProvider.User_Role = _selection[0];
                VariableConfigXmlProvider.OEM_Client_ID = _selection[1];
                VariableConfigXmlProvider.Sub_Client_ID = _selection[2];
                VariableConfigXmlProvider.Project_ID = _selection[3];
                VariableConfigXmlProvider.HWType = _hwType;
                WriteSnapshot.AllowWriteXc = _flags[0];
                WriteSnapshot.AllowWriteMem = _flags[1];
                WriteSnapshot.AllowWriteM = _flags[2];
                WriteSnapshot.AllowWriteProd = _flags[3];
                CryptoDb.Set("projectPermission", _permission);
                CryptoDb.Set("allowFileDecryption", _allowFileDecryption);
                Program.OfflineMode = _offline;
                Program.DebugString = _log;
                _receiveBufferField.SetValue(null, _receiveBuffer);
            }
        }

        /// <summary>
        /// Fills in and answers the snapshot signature dialog when it opens on this UI thread
        /// </summary>
        private sealed class SignatureDialog : IDisposable
        {
            internal int Shown;
            private readonly Timer _timer = new Timer { Interval = 50 };

            /// <summary>
            /// _values: OEM client, sub client, project, dataset IDs 1 to 4
            /// </summary>
            internal SignatureDialog(bool _ok, params string[] _values)
            {
                string[] boxes = { "textBoxOemClientId", "textBoxSubClientId", "textBoxProjectId", "textBoxDatasetId1", "textBoxDatasetId2", "textBoxDatasetId3", "textBoxDatasetId4" };
                _timer.Tick += (_sender, _e) =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(_form => _form.Name == "CreateSignature" && _form.Visible && _form.Tag == null);
                    if (form == null)
                    {
                        return;
                    }
                    form.Tag = "answered";
                    Shown++;
                    for (int i = 0; i < _values.Length; i++)
                    {
                        form.Controls.Find(boxes[i], true)[0].Text = _values[i];
                    }
                    ((Button)form.Controls.Find(_ok ? "buttonOk" : "buttonCancel", true)[0]).PerformClick();
                };
                _timer.Start();
            }

            public void Dispose()
            {
                _timer.Dispose();
            }
        }
    }
}
