using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Tabs_Operations;

namespace Enable_Tool_NG.Tests
{
    /// <summary>
    /// Makes the program's input files with its own file cipher, and puts the program into the
    /// states a selection or a read from the control unit would leave
    /// </summary>
    internal static class TestData
    {
        /// <summary>
        /// Writes an encrypted VARIABLES_CONFIG file; each tab is "TabName:VAR1,VAR2"
        /// </summary>
        internal static string WriteVariablesConfig(string _fileName, int _hwType, string _userRole, string _description, params string[] _tabs)
        {
            XElement root = new XElement("VARIABLES_CONFIG",
                new XAttribute("User_Role", _userRole),
                new XAttribute("OEM_Client_ID", "12"),
                new XAttribute("Sub_Client_ID", "7"),
                new XAttribute("Project_ID", "3"),
                new XAttribute("ConnectToHardwareType", _hwType),
                new XAttribute("Description", _description));
            foreach (string tab in _tabs)
            {
                string[] parts = tab.Split(':');
                root.Add(new XElement(parts[0], (parts.Length > 1 ? parts[1].Split(',') : new string[0]).Select(_name => new XElement("NAME", _name))));
            }
            string path = Path.Combine(Directory.GetCurrentDirectory(), _fileName);
            EncryptFile.EncryptPFileFromString(root.ToString(), path);
            return path;
        }

        /// <summary>
        /// Writes an encrypted variable description V&lt;sw&gt;.xml; each variable is
        /// "NAME|LONGIDENTIFIER|DATATYPE|SCALING|MIN|MAX|ADDRESS|UNIT"
        /// </summary>
        internal static void WriteVariableDescription(string _swVersion, params string[] _variables)
        {
            XElement group = new XElement("GROUP");
            foreach (string variable in _variables)
            {
                string[] f = variable.Split('|');
                group.Add(new XElement("VARIABLE",
                    new XElement("NAME", f[0]), new XElement("LONGIDENTIFIER", f[1]), new XElement("DATATYPE", f[2]),
                    new XElement("SCALING", f[3]), new XElement("LOWERLIMIT", f[4]), new XElement("UPPERLIMIT", f[5]),
                    new XElement("ADDRESS", f[6]), new XElement("UNIT", f[7])));
            }
            EncryptFile.EncryptPFileFromString(new XElement("A2L", group).ToString(), Path.Combine(Directory.GetCurrentDirectory(), "V" + _swVersion + ".xml"));
        }

        /// <summary>
        /// Selects a VARIABLES_CONFIG file the way VariablesConfigSelection does after the session
        /// setup was loaded: the session's permission is set in memory, no file is made.
        /// </summary>
        internal static void SelectVariablesConfig(string _path, string _projectPermission = "911-*-*-*")
        {
            CryptoDb.Set("projectPermission", _projectPermission);
            VariableConfigXmlProvider.XMLFileData selection = VariableConfigXmlProvider.loadAllVariableConfigFiles().Single(_f => _f.filePath == _path);
            VariableConfigXmlProvider.XMLFilePath = selection.filePath;
            VariableConfigXmlProvider.Description = selection.description;
            VariableConfigXmlProvider.HWType = int.Parse(selection.HWType);
            VariableConfigXmlProvider.User_Role = selection.User_Role;
            VariableConfigXmlProvider.OEM_Client_ID = selection.OEM_Client_ID;
            VariableConfigXmlProvider.Sub_Client_ID = selection.Sub_Client_ID;
            VariableConfigXmlProvider.Project_ID = selection.Project_ID;
        }

        /// <summary>
        /// Sets the connection state as the connection manager would
        /// </summary>
        internal static void SetConnectionState(ConnectionManager.ConnectionManagerStates _state)
        {
            typeof(ConnectionManager).GetField("_connectionStatus", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _state);
        }

        /// <summary>
        /// Puts a value into a loaded variable as a read from the control unit would
        /// </summary>
        internal static void SetRead(string _name, double _rawValue)
        {
            Variable variable = Variables.GetVariableInstanceByName(_name);
            variable.RawValue = _rawValue;
            variable.LastUpdateTime = DateTime.Now.AddHours(1);
        }

        /// <summary>
        /// The default description for hardware type 1 (motor controller): software 100021024
        /// </summary>
        internal static readonly string[] MotorControllerVariables =
        {
            "APP_C_Speed|Speed limit|UWORD|0.1|0|100|0x1000|km/h",
            "SM_State|State StateList; 0 = Init; 1 = Run; 2 = Error|UBYTE|1|0|10|0x1004|-",
            "ERR_Errorcode|Errorcode|ULONG|1|0|4294967295|0x1008|-",
            "PROD_M_HW_ID1|HW ID 1|ULONG|1|0|4294967295|0x100C|-",
            "PROD_M_HW_ID2|HW ID 2|ULONG|1|0|4294967295|0x1010|-",
            "PROD_M_HW_ID3|HW ID 3|ULONG|1|0|4294967295|0x1014|-",
            "PROD_M_HW_ID4|HW ID 4|ULONG|1|0|4294967295|0x1018|-"
        };

        /// <summary>
        /// Idle workers for the link and the logger, as at program start: each first run of a main
        /// window adds its handlers to them, and a worker whose end was posted to an ended test
        /// thread stays busy. The transfer slot is idle again too.
        /// </summary>
        internal static void FreshWorkers()
        {
            const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(CommunicationHandler).GetField("_bgWorkerCommHandler", all).SetValue(null, new BackgroundWorker());
            typeof(CommunicationHandler).GetField("_timerCommHandlerCyclicTask", all).SetValue(null, new System.Windows.Forms.Timer());
            typeof(DataLogging).GetField("_bgWorkerLogFile", all).SetValue(null, new BackgroundWorker());
            FieldInfo slot = typeof(EcuReadWrite).GetNestedType("TransmissionSlot", BindingFlags.NonPublic).GetField("_manualTransmissionSlotState", all);
            slot.SetValue(null, Enum.ToObject(slot.FieldType, 0));
        }

        /// <summary>
        /// Opens the main window behind the start gate, as VariablesConfigSelection does after a
        /// selection, and lets its first timer ticks build the tabs. Call it on the UI thread.
        /// </summary>
        internal static Form1 OpenForm1(string _userRole = "100", params string[] _tabs)
        {
            WriteVariableDescription("100021024", MotorControllerVariables);
            string config = WriteVariablesConfig("PE_VARIABLES_CONFIG.xml", 1, _userRole, "Motor controller", _tabs.Length > 0 ? _tabs : new[] { "Parameters:APP_C_Speed,SM_State", "Log:SM_State" });
            SelectVariablesConfig(config);
            Program.OfflineMode = true;
            SetConnectionState(ConnectionManager.ConnectionManagerStates.FIRST_RUN);
            FreshWorkers();

            Form1 form = new Form1();
            form.Show();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!Get<System.Windows.Forms.TabControl>(form, "tabControl1").Visible && DateTime.Now < end)
            {
                Ui.Pump(50);
            }
            return form;
        }

        /// <summary>
        /// What the debug log names when a write passed every gate and reached the serial port, which is missing here
        /// </summary>
        internal const string ReachedPort = "Catching: SafeWriteToECU() System.NullReferenceException";

        internal static T Get<T>(object _instance, string _field)
        {
            return (T)_instance.GetType().GetField(_field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(_instance);
        }

        internal static object Call(object _instance, string _method, params object[] _arguments)
        {
            return _instance.GetType().GetMethod(_method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(_instance, _arguments);
        }
    }
}
