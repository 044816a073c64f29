using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Enable_Tool_NG.FTP;
using Enable_Tool_NG.xDialog;
using Microsoft.Win32;
using System.Management;
using System.Net.NetworkInformation;
using Enable_Tool_NG.Properties;
using Version = System.Version;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Application entry point and process-wide state: constants, startup diagnostics, machine
    /// identifiers and the application state shared with the other classes.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Main sets this to true before the local session setup is checked, so anything reading it
        /// after startup sees offline mode.
        /// </summary>
        internal static volatile bool OfflineMode = false;

        #region Constants

        internal const string TOOL_VERSION = "70.5.0.0";
        /// <summary>
        /// Convert.ToDateTime parses this with the current thread culture, not with the en-US
        /// CultureInfo field below.
        /// </summary>
        private const string TOOL_LIFETIME = "2020-6-30";
        internal const double MIN_REQUIRED_SESSION_SETUP_VERSION = 50.4;

        internal const string DATABASE_SERVER_ADRESS = @"database.vendor.example";

        /// <summary>
        /// Written by check_tool_age() on each call; its Days part is what decides whether the tool
        /// may start.
        /// </summary>
        internal static TimeSpan RemainingDaysInEnableToolLifetime;
        internal const int MAX_DEBUG_STRING_LENGTH = 50000;
        internal const int DAYS_UNTIL_NEXT_ONLINE_REFRESH = 45;

        internal static readonly CultureInfo CultureInfo = new CultureInfo("en-US");

        /// <summary>
        /// The resource language is used to allow localized access to the database
        /// and to other languages, e.g. the video files
        /// </summary>
        internal static readonly string ResourceFileLanguage = Resources.resource_language_short_identifier.ToLower();

        /// <summary>
        /// SessionSetup.LoadSessionSetupFromFile() sets MISSING_SESSION_SETUP or
        /// APPLICATION_SESSION_SETUP_AVAILABLE_BUT_NOT_VALID when loading fails.
        /// </summary>
        internal enum ApplicationStates {INIT, APPLICATION_START, PREPARE_APPLICATION, APPLICATION_LIVE, APPLICATION_CLOSE, SESSION_SETUP_NEEDS_REFRESH, MISSING_SESSION_SETUP, APPLICATION_MISSING_VARIABLE_CONFIG, APPLICATION_SESSION_SETUP_AVAILABLE_BUT_NOT_VALID};

        /// <summary>
        /// The debug info fields are filled once in Main; if a query throws, they keep these
        /// defaults.
        /// </summary>
        internal static volatile string DebugString = "";
        internal static volatile float DebugInfoCpuSpeed = default(float);
        internal static volatile float DebugInfoCpuCores = default(float);
        internal static volatile string DebugInfoCpuManufacturer = "";
        internal static volatile string DebugInfoOsVersion = default(string);
        internal static volatile string DebugInfoCpuName = default(string);
        internal static volatile string DebugInfoCpuVersion = default(string);
        internal static volatile string DebugScreenSize = "";
        internal static volatile float DebugInfoReadingAllVariablesTimingMin = 0;
        internal static volatile float DebugInfoReadingAllVariablesTimingAverage = 0;
        internal static volatile float DebugInfoReadingAllVariablesTimingMax = 0;

        internal const int APPMODE_DENIED_TIMEOUT = 10000;
        internal const int RESET_AFTER_SNAPSHOT = 15000;
        internal const int VERIFY_SNAPSHOT = 15000;
        internal const int FIND_ECU_ON_PORT = 250;
        internal const int GET_RESPONCE = 250;
        internal const int GET_MANUAL_TRANSMISSION_SLOT = 5000;
        internal const int CONNECTION_LOST_DELAY_NEXT_SCAN = 1500;
        internal const int WEBSITE_REQUEST_TIMEOUT = 10000;
        internal const int DFU_DEVICE_SCAN_RATE = 1000;
        internal const int TIMEOUT_BMS_PROGRAMMING = 60000;
        internal const int COM_PORT_READ_TIMEOUT = 250;

        // Version of this Enable-Tool
        internal static readonly int EtVersionMajor = Assembly.GetExecutingAssembly().GetName().Version.Major;
        internal static readonly int EtVersionMinor = Assembly.GetExecutingAssembly().GetName().Version.Minor;
        /// <summary>
        /// Reads correctly only while Minor is a single digit: Major 70 with Minor 5 gives 70.5,
        /// but Minor 12 would give 71.2.
        /// </summary>
        internal static readonly double EtVersionDouble = EtVersionMajor + EtVersionMinor / 10d;
        /// <summary>
        /// "F1" with the invariant culture always uses '.', so 70.5 formats as "70.5".
        /// </summary>
        internal static readonly string EtVersionString = EtVersionDouble.ToString("F1", CultureInfo.InvariantCulture).Replace(',', '.');

        #endregion

        #region Device specific definitions
        /// <summary>
        /// The numbers 1 to 3 are what GetDeviceShortName, GetDeviceLongName and GetDeviceId switch
        /// on.
        /// </summary>
        private const int HW_TYPE1_NUMBER_PE = 1;
        private const int HW_TYPE2_NUMBER_BMS = 2;
        private const int HW_TYPE3_NUMBER_BCM = 3;

        private const string HW_TYPE1_SHORT_NAME_PE = "PE";
        private const string HW_TYPE2_SHORT_NAME_BMS = "BMS";
        private const string HW_TYPE3_SHORT_NAME_BCM = "BCM";

        private const string HW_TYPE1_LONG_NAME_PE = "Power Electronic (PE)";
        private const string HW_TYPE2_LONG_NAME_BMS = "Battery Management System (BMS)";
        private const string HW_TYPE3_LONG_NAME_BCM = "Body Controller Module (BCM)";
        #endregion

        #region Variables and properties

        // Name of the directory containing the configuration of user
        internal static string UserWorkingDirectory = Directory.GetCurrentDirectory();

        // Variables needed for Splashscreen
        internal static volatile int splashScreenProgressValue = 0;     // Variable needed to indicate the progress of the Splashscreen (0=empty, 100=full)
        internal static volatile int splashScreenProgressIncrement = 2; // Variable needed to set increments of the Splashscreen

        /// <summary>
        /// Main moves this to APPLICATION_START only after the session setup and at least one
        /// VARIABLES_CONFIG file have been found valid.
        /// </summary>
        internal static volatile ApplicationStates StateOfApplication = ApplicationStates.INIT; // Variable for the state of the application

        

        /// <summary>
        /// Store the active serial number of this device, e.g. "5961E9B9;"
        /// </summary>
        internal static volatile string ActiveHddId = "";

        /// <summary>
        /// Store the active CPU id of this device
        /// </summary>
        internal static volatile string ActiveCpuId = "";

        /// <summary>
        /// Store the active MAC id of this device
        /// </summary>
        internal static volatile string ActiveMacId = "";

        /// <summary>
        /// A list of all available MAC ids. There may be many!
        /// </summary>
        private static volatile List<string> _allMacIdList = new List<string>();

        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] _args)
        {
            // Every exception is logged here so execution still reaches ExportLog; the early
            // returns leave Main before the log is exported.
            try
            {
                Application.EnableVisualStyles();
                // Both calls must run before the first form is created, because WinForms rejects
                // SetCompatibleTextRenderingDefault after that.
                Application.SetCompatibleTextRenderingDefault(false);

                // Release WinSCP .NET assembly DLL to the TEMPORARY folder and load it
                EmbeddedDllClass.ExtractEmbeddedDlls("WinSCPnet.dll", Resources.WinSCPnet);

                // Release WinSCP binary to the TEMPORARY folder
                EmbeddedDllClass.ExtractEmbeddedDlls("WinSCP.exe", Resources.WinSCP);
                // Both WinSCP files are extracted before the .NET wrapper is loaded, so the
                // wrapper's executable is already in the same temp folder.
                EmbeddedDllClass.LoadDll(Path.Combine(GetTempFolder(), "WinSCPnet.dll"));

                // Release MySQLData DLL to the TEMPORARY folder and load it
                EmbeddedDllClass.ExtractEmbeddedDlls("MySql.Data.dll", Resources.MySql_Data);
                EmbeddedDllClass.LoadDll(Path.Combine(GetTempFolder(), "MySql.Data.dll"));

                // Release DataMatrix DLL to the TEMPORARY folder and load it
                EmbeddedDllClass.ExtractEmbeddedDlls("DataMatrix.dll", Resources.DataMatrix);
                EmbeddedDllClass.LoadDll(Path.Combine(GetTempFolder(), "DataMatrix.dll"));

                // Release barcodeLib DLL to the TEMPORARY folder and load it
                EmbeddedDllClass.ExtractEmbeddedDlls("BarcodeLib.dll", Resources.BarcodeLib);
                EmbeddedDllClass.LoadDll(Path.Combine(GetTempFolder(), "BarcodeLib.dll"));

                // Release MetroFramework DLL to the TEMPORARY folder and load it
                EmbeddedDllClass.ExtractEmbeddedDlls("MetroFramework.dll", Resources.MetroFramework);
                EmbeddedDllClass.LoadDll(Path.Combine(GetTempFolder(), "MetroFramework.dll"));

                // Release MetroFramework.Design DLL to the TEMPORARY folder and load it
                EmbeddedDllClass.ExtractEmbeddedDlls("MetroFramework.Design.dll", Resources.MetroFramework_Design);
                EmbeddedDllClass.LoadDll(Path.Combine(GetTempFolder(), "MetroFramework.Design.dll"));

                // Release MetroFramework.Fonts DLL to the TEMPORARY folder and load it
                EmbeddedDllClass.ExtractEmbeddedDlls("MetroFramework.Fonts.dll", Resources.MetroFramework_Fonts);
                EmbeddedDllClass.LoadDll(Path.Combine(GetTempFolder(), "MetroFramework.Fonts.dll"));

                // The handler is registered only after every DLL has been extracted and loaded, so
                // EmbeddedDllClass.Get can serve these assemblies when the runtime asks for them.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                // End any open Updater threads
                EndTask("Enable_Tool_Updater");
                // End any open winscp thread
                EndTask("WinSCP");

                // Ensure that only one instance of Enable-Tool is running
                if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Count() > 1)
                {
                    // The current process is part of the result, so more than one process means
                    // another copy is already running.
                    Messagebox.AskQuestion(Resources.str_Another_Instance_Is_Running_Already, Resources.str_Unable_to_start, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Ensure that ET can start by deleting leftover updater and files (due to access rights in Windows 7)
                if (File.Exists("Enable_Tool_Updater.exe"))
                {
                    try
                    {
                        // The path is relative to the current directory. If deleting the updater
                        // throws, Session_Setup.xml is not deleted either.
                        File.Delete("Enable_Tool_Updater.exe");
                        File.Delete("Session_Setup.xml");
                    }
                    catch (Exception)
                    {
                        WriteDebug.DeveloperMessage("Could not delete Enable_Tool_Updater.exe from local folder");
                    }
                }

                // The Enable-Tool works best with a specific minimum screen resolution, test this!
                var screenSizeBounds = Screen.PrimaryScreen.Bounds;
                DebugScreenSize = screenSizeBounds.Width + "x" + screenSizeBounds.Height;

                WriteDebug.DeveloperMessage("Found screen with screenResolution " + screenSizeBounds.Width + "x" + screenSizeBounds.Height);
                // Only the primary screen is tested; anything smaller than 1024x720 ends the
                // program.
                if (screenSizeBounds.Height < 720 || screenSizeBounds.Width < 1024) // 720 Might not be supported on screens using 16:10 aspect ratio
                {
                    Messagebox.AskQuestion(Resources.str_This_program_requires_minimum_screen, Resources.str_Unable_to_start, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Query additional system information
                try
                {
                    // Only the Win32_Processor results are read. On machines with several
                    // processors, the last one enumerated overwrites the values.
                    using (var cpuTools = new ManagementObjectSearcher("select * from Win32_Processor"))
                    using (new ManagementObjectSearcher("select * from Win32_ComputerSystem")) // Take a look at this object is something is needed in the future
                    using (new ManagementObjectSearcher("select * from Win32_PhysicalMemory")) // Take a look at this object is something is needed in the future
                    {
                        foreach (ManagementObject cpuInfo in cpuTools.Get())
                        {
                            var clockSpeed = cpuInfo["CurrentClockSpeed"].ToString();
                            // The WMI property CurrentClockSpeed is in MHz.
                            DebugInfoCpuSpeed = Convert.ToInt32(clockSpeed);
                            DebugInfoCpuName = cpuInfo["Name"].ToString();
                            DebugInfoCpuManufacturer = cpuInfo["Manufacturer"].ToString();
                            DebugInfoCpuVersion = cpuInfo["Version"].ToString();
                            WriteDebug.DeveloperMessage("Running on CPU: " + DebugInfoCpuManufacturer + " " + clockSpeed);
                        }
                    }
                }
                catch
                {
                    WriteDebug.DeveloperMessage("Catching in Main(): Could not get CPU clockspeed");
                }
                try
                {
                    // The count comes from the registry subkeys per processor entry; if the
                    // registry cannot be read, it falls back to 1.
                    DebugInfoCpuCores = DetermineNumberOfProcessorCores();
                }
                catch
                {
                    WriteDebug.DeveloperMessage("Catching in Main(): Could not get CPU clockspeed");
                }
                try
                {
                    DebugInfoOsVersion = Environment.OSVersion.Platform + ";" + Environment.OSVersion.ServicePack + ";" + Environment.OSVersion.Version + ";" + Environment.OSVersion.VersionString;
                }
                catch
                {
                    WriteDebug.DeveloperMessage("Catching in Main(): Could not get OS Version String");
                }

                if (screenSizeBounds.Height < 720 || screenSizeBounds.Width < 1024) // 720 Might not be supported on screens using 16:10 aspect ratio
                {
                    Messagebox.AskQuestion(Resources.str_This_program_requires_minimum_screen, Resources.str_Unable_to_start, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Store the serial number of the hard-disk
                SetActiveHddId();

                // Store the mac-adress and the cpu id
                SetActiveMacAdress();
                SetActiveCpuId();

                // Additional check if the user has accepted the terms of use
                Form legalDisclaimer = new LegalDisclaimer();
                legalDisclaimer.BringToFront();
                // ShowDialog blocks until the disclaimer closes. Only after that does
                // LegalDisclaimer.OkButton hold the user's choice.
                legalDisclaimer.ShowDialog();

                WriteDebug.DeveloperMessage(Resources.str_Welcome);
                if (LegalDisclaimer.OkButton)
                {
                    // Now load the main Enable-Tool GUI
                    try
                    {
                        WriteDebug.DeveloperMessage("Try Main!");

                        // First off, check if this ET version is lifetime-expired
                        if (check_tool_age())
                        {
                            // Now display the splashscreen
                            var splashScreen = new Thread(SplashScreenDisplay) { IsBackground = true };
                            splashScreen.Start();

                            // And set ET in offline mode
                            OfflineMode = true;

                            // Now check the local session setup - is it valid?
                            if (LicenseCheckLocal.CheckLocalSessionSetupValid())
                            {
                                if (VariableConfigXmlProvider.loadAllVariableConfigFiles().Count > 0)
                                {
                                    WriteDebug.DeveloperMessage("Local session setup okay without refresh and there is at lease one VARIABLES_CONFIG file");
                                    StateOfApplication = ApplicationStates.APPLICATION_START;
                                    // Application.Run blocks until the selection form and its
                                    // message loop end.
                                    Application.Run(new VariablesConfigSelection());
                                }
                                else
                                {
                                    // No VARIABLES_CONFIG file available
                                    HandleConfigProblems();
                                }
                            }
                            else
                            {
                                // The local session setup is either missing or not valid
                                HandleConfigProblems();
                            }
                        }
                        else
                        {
                            // If this tool version is outdated, then prompt the user to start the updater and update
                            Enable_Tool_NG.FTP.UpdateService.ManualUpdate(true);
                        }
                    }
                    catch (Exception e)
                    {
                        // Catching here lets the disclaimer still be closed and the log still be
                        // exported after a failure in the main GUI.
                        WriteDebug.DeveloperMessage("Catching in Main() at an inner level" + e);
                    }

                    WriteDebug.DeveloperMessage("Regular goodbye, with correct closing of Form1");
                    legalDisclaimer.Close();
                }
                else
                {
                    legalDisclaimer.Close();
                    WriteDebug.DeveloperMessage("User decided to not accept the legal statement. Goodbye");
                }
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching in Main() at top level: " + e);
            }

            WriteDebug.DeveloperMessage("Ending operation, last action will be to export the log");
            WriteDebug.ExportLog();
        }

        /// <summary>
        /// The same message is shown for a missing or invalid session setup and for a missing
        /// VARIABLES_CONFIG file.
        /// </summary>
        private static void HandleConfigProblems()
        {
            Messagebox.AskQuestion("Your local version of Enable-Tool Express is not valid. Please download a new version from the website!", Resources.str_Unable_to_start, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Check if tool version has been build recently, enough to ensure a valid license
        /// </summary>
        /// <returns>Return true, if there remained more than 0 days of lifetime for this client</returns>
        private static bool check_tool_age()
        {
            // TimeSpan.Days truncates toward zero. With 23 hours left, Days is 0 and the tool
            // counts as expired.
            RemainingDaysInEnableToolLifetime = Convert.ToDateTime(TOOL_LIFETIME) - DateTime.Now;
            // Both conditions are required: enough lifetime remaining and a positive result from
            // the system date check.
            if ((RemainingDaysInEnableToolLifetime.Days > 0) && (LicenseCheckLocal.Verify_SystemDateAndTime()))
                return true;

            WriteDebug.DeveloperMessage("This Enable-Tool Express reached it's maximum age!\nYPlease download a new version from the website!");
            return false;
        }

        private static int DetermineNumberOfProcessorCores()
        {
            RegistryKey localMachineKey = Registry.LocalMachine;
            string[] nameList;

            try
            {
                // A missing key anywhere along the path makes OpenSubKey return null. The
                // resulting exception is caught and 1 is returned.
                nameList = localMachineKey.OpenSubKey("HARDWARE").OpenSubKey("DESCRIPTION").OpenSubKey("System").OpenSubKey("CentralProcessor").GetSubKeyNames();
            }
            catch
            {
                return 1;
            }

            return nameList.Length;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object _sender, ResolveEventArgs _args)
        {
            // Returning null from an AssemblyResolve handler leaves the load failing as it would
            // without the handler.
            return EmbeddedDllClass.Get(_args.Name);
        }

        /// <summary>
        /// Store the serial number of the first hard drive
        /// </summary>
        private static void SetActiveHddId()
        {
            try
            {
                WriteDebug.DeveloperMessage("Try getHarddrive_IDs!");
                List<string> all_hdds = HddSerialNumber.getHarddrive_IDs();

                if (all_hdds.Count > 0)
                {
                    // Only the first drive is used, with a ';' appended as in "5961E9B9;". An
                    // empty list leaves ActiveHddId as "".
                    ActiveHddId = all_hdds[0] + ";";
                }
                WriteDebug.DeveloperMessage("active HDD-ID: " + ActiveHddId);
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching getHarddrive_IDs(): " + e);
            }
        }

        /// <summary>
        /// get cpu id
        /// </summary>
        private static void SetActiveCpuId()
        {
            try
            {
                ManagementClass mc = new ManagementClass("win32_processor");
                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    // The id is taken from the first processor only, and only while it is still
                    // empty. A second call keeps the earlier value.
                    if (ActiveCpuId == "")
                    {
                        // A null processorID throws here; the catch below leaves ActiveCpuId
                        // empty.
                        ActiveCpuId = mo.Properties["processorID"].Value.ToString();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching setActiveMacAdress(): " + e);
            }
        }

        /// <summary>
        /// get the first active mac id and all mac ids in the system
        /// </summary>
        private static void SetActiveMacAdress()
        {
            try
            {
                var ni = NetworkInterface.GetAllNetworkInterfaces().Where(nic => (nic.OperationalStatus == OperationalStatus.Up));
                // The first interface that is Up, in the order the system lists them. With no
                // interface up, this is null. PhysicalAddress.ToString gives hex digits without
                // separators.
                ActiveMacId = ni.Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();

                // This list also includes interfaces that are down; only those whose status is
                // Unknown are left out.
                ni = NetworkInterface.GetAllNetworkInterfaces().Where(nic => (nic.OperationalStatus != OperationalStatus.Unknown));
                _allMacIdList = ni.Select(nic => nic.GetPhysicalAddress().ToString()).ToList();
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching setActiveMacAdress(): " + e);
            }
        }

        /// <summary>
        /// Get a per-user temporary folder
        /// </summary>
        /// <returns>Returns the name of a directory where we can store our data, e.g. .NET DLLs</returns>
        internal static string GetTempFolder()
        {
            // Let's get the per-user temporary directory, plus name of this assembly
            var assembly = Assembly.GetExecutingAssembly();
            var name = assembly.GetName();

            // Generate dot-separated name of the directory
            var directoryName = string.Format("{0}.{1}.{2}", name.Name, name.ProcessorArchitecture, name.Version);
            // The folder is named "{Name}.{ProcessorArchitecture}.{Version}", e.g.
            // "App.MSIL.1.2.0.0", so each version and architecture extracts into its own folder.
            var directoryPath = Path.Combine(Path.GetTempPath(), directoryName);

            // Create this directory if it does not yet exist
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // And return the name
            return directoryPath;
        }


        /// <summary>
        /// Returns the current directory, which is not necessarily the folder the executable lives
        /// in. The relative file paths used elsewhere depend on it.
        /// </summary>
        internal static string GetLocalExecutableFolder()
        {
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Any number outside 1 to 3 yields a readable "Unknown HW-Type (n)" text rather than an
        /// exception.
        /// </summary>
        internal static string GetDeviceShortName(int _hwTypeNumber)
        {
            switch (_hwTypeNumber)
            {
                case 1:     // PE
                    return HW_TYPE1_SHORT_NAME_PE;
                case 2:     // BMS
                    return HW_TYPE2_SHORT_NAME_BMS;
                case 3:     // BCM
                    return HW_TYPE3_SHORT_NAME_BCM;
            }
            return "Unknown HW-Type (" + _hwTypeNumber + ")";
        }

        internal static string GetDeviceLongName(int _hwTypeNumber)
        {
            switch (_hwTypeNumber)
            {
                case 1:     // PE
                    return HW_TYPE1_LONG_NAME_PE;
                case 2:     // BMS
                    return HW_TYPE2_LONG_NAME_BMS;
                case 3:     // BCM
                    return HW_TYPE3_LONG_NAME_BCM;
            }
            return "Unknown HW-Type (" + _hwTypeNumber + ")";
        }

        /// <summary>
        /// Numbers 1 to 3 map to themselves; every other number yields 0.
        /// </summary>
        internal static int GetDeviceId(int _hwTypeNumber)
        {
            switch (_hwTypeNumber)
            {
                case 1:     // PE
                    return HW_TYPE1_NUMBER_PE;
                case 2:     // BMS
                    return HW_TYPE2_NUMBER_BMS;
                case 3:     // BCM
                    return HW_TYPE3_NUMBER_BCM;
            }
            return 0;
        }

        /// <summary>
        /// Forcefully stop any applications
        /// </summary>
        /// <param name="taskname">E.g. Winscp.exe</param>
        private static void EndTask(string taskname)
        {
            string processName = taskname;
            // Process.GetProcessesByName expects the name without ".exe", so the extension is
            // stripped first.
            string processNameWithoutExe = taskname.Replace(".exe", "");

            // If one Kill throws, the remaining processes in that loop are skipped and the
            // exception is only logged.
            try
            {
                if (taskname.Contains(".exe"))
                {
                    foreach (Process process in Process.GetProcessesByName(processNameWithoutExe))
                    {
                        WriteDebug.DeveloperMessage("Killing process: " + process);
                        process.Kill();
                    }
                }
                else if (!taskname.Contains(".exe"))
                {
                    foreach (Process process in Process.GetProcessesByName(processName))
                    {
                        WriteDebug.DeveloperMessage("Killing process: " + process);
                        process.Kill();
                    }
                }
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching in EndTask(): Could not kill " + taskname + " " + e);
            }
        }

        /// <summary>
        /// Show a short splashscreen
        /// </summary>
        private static void SplashScreenDisplay()
        {
            // ShowDialog blocks this splash thread until the form closes.
            Form splashscreen = new SplashScreen();
            splashscreen.BringToFront();
            splashscreen.ShowDialog();
        }
    }
}
