/*
 * Finds encrypted XML files in the process's current working directory whose path contains
 * "VARIABLES_CONFIG" and keeps those whose decrypted header is complete and accepted by the
 * session's permission check. loadAllVariableConfigFiles drives this: it gets candidate paths from
 * getAllVariableConfigXmlFilesFromDirectory, filters them by name, builds one XMLFileData per
 * candidate and lets checkIfApplicableVariableConfig fill it and decide whether it is kept.
 * XMLFileData returns its description from ToString, so the resulting list can be shown directly
 * in a list control. The static header properties default to "0", and the methods in this class
 * neither read nor write them.
 */
using Enable_Tool_NG.Crypto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Enable_Tool_NG
{
    class VariableConfigXmlProvider
    {
        #region A2LFile

        // Function to get all Project-XML-Files as strings
        static private List<string> getAllVariableConfigXmlFilesFromDirectory(string directory)
        {
            // Returns an empty list when the directory cannot be listed.
            try
            {
                List<string> filesFoundInDirectory = new List<string>();
                // Only the top level is listed, so subfolders are ignored. A path is kept only
                // when DecryptFile.IsEncrypted says so, and a file whose check throws is dropped
                // by the inner empty catch, so one unreadable file does not discard the rest.
                string[] XmlFiles = Directory.GetFiles(directory, "*.xml", SearchOption.TopDirectoryOnly);
                foreach (string item in XmlFiles)
                {
                    try
                    {
                        if (DecryptFile.IsEncrypted(item)) filesFoundInDirectory.Add(item);
                    }
                    catch { }


                }

                return filesFoundInDirectory;
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching in getAllA2lXmlFilesFromDirectory(): " + ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Values of the attribute "ConnectToHardwareType" in the xml header
        /// </summary>
        internal enum HwTypeXmlAttribut
        {
            /// <summary>
            /// XMLFileData.HWType keeps the ConnectToHardwareType attribute as raw text, and
            /// nothing in this class converts it to these values.
            /// </summary>
            HW_TYPE_PE = 1,
            HW_TYPE_BMS = 2
        }

        /// <summary>
        /// Volatile makes each read see the latest write from any thread, but a read followed by a
        /// write is still not atomic.
        /// </summary>
        private static volatile string _User_Role = "0";
        internal static string Description { get; set; }
        internal static string XMLFilePath { get; set; }
        internal static int HWType { get; set; }
        internal static string User_Role { get => _User_Role; set => _User_Role = value; }

        private static volatile string _OEM_Client_ID = "0";
        internal static string OEM_Client_ID { get => _OEM_Client_ID; set => _OEM_Client_ID = value; }

        private static volatile string _Sub_Client_ID = "0";
        internal static string Sub_Client_ID { get => _Sub_Client_ID; set => _Sub_Client_ID = value; }

        private static volatile string _Project_ID = "0";
        internal static string Project_ID { get => _Project_ID; set => _Project_ID = value; }

        /// <summary>
        /// Decrypts the file, copies six root-element attributes into updateObject and returns true
        /// only when all six are non-empty and SessionSetup accepts the role and the three IDs. Any
        /// exception is logged and yields false, for example when a document has no root element
        /// and xNode is null. updateObject can be partly filled even when false is returned.
        /// </summary>
        static bool checkIfApplicableVariableConfig(string xmlFilePath, XMLFileData updateObject)
        {
            try
            {
                //load the attributes from XML-Header
                XmlDocument xDoc = DecryptFile.DecryptXmlFile(xmlFilePath);
                if (xDoc == null)
                {
                    WriteDebug.UserMessage(Properties.Resources.str_Enable_Tool_does_not_Work + " #E1 (Corrupt XML in temp folder)");
                    return false;
                }

                XmlNode xNode = xDoc.DocumentElement;

                // Clearing to "" first lets the check below detect a missing attribute, since the
                // "0" defaults of XMLFileData would otherwise pass as present.
                updateObject.User_Role = "";
                updateObject.OEM_Client_ID = "";
                updateObject.Sub_Client_ID = "";
                updateObject.Project_ID = "";
                updateObject.HWType = "";
                updateObject.description = "";

                // Names are compared case-sensitively, so an attribute spelled "user_role" is
                // ignored and that field stays empty.
                foreach (XmlAttribute item in xNode.Attributes) // loop for reading the header attributes
                {
                    if (item.Name.Equals("User_Role")) updateObject.User_Role = xNode.Attributes["User_Role"].Value;
                    if (item.Name.Equals("OEM_Client_ID")) updateObject.OEM_Client_ID = xNode.Attributes["OEM_Client_ID"].Value;
                    if (item.Name.Equals("Sub_Client_ID")) updateObject.Sub_Client_ID = xNode.Attributes["Sub_Client_ID"].Value;
                    if (item.Name.Equals("Project_ID")) updateObject.Project_ID = xNode.Attributes["Project_ID"].Value;
                    if (item.Name.Equals("ConnectToHardwareType")) updateObject.HWType = xNode.Attributes["ConnectToHardwareType"].Value;
                    if (item.Name.Equals("Description")) updateObject.description = xNode.Attributes["Description"].Value;
                }

                // All six must be non-empty although only four reach the permission check. For
                // example, a header with valid IDs but no Description attribute is rejected here.
                if (updateObject.User_Role.Equals("") ||
                    updateObject.OEM_Client_ID.Equals("") ||
                    updateObject.Sub_Client_ID.Equals("") ||
                    updateObject.Project_ID.Equals("") ||
                    updateObject.HWType.Equals("") ||
                    updateObject.description.Equals(""))
                {
                    WriteDebug.DeveloperMessage("Found old/incompatible VARIABLES_CONFIG with too little descibers in the xml header:" + xmlFilePath);
                    return false;
                }

                if (SessionSetup.checkVariableConfigAgainstDatabasePermission(updateObject.User_Role, updateObject.OEM_Client_ID, updateObject.Sub_Client_ID, updateObject.Project_ID, "checkIfApplicableVariableConfig()"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching in checkIfApplicableVariableConfig(): " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// The current directory is read at call time, so the result depends on the working
        /// directory. Splash progress advances once for every encrypted XML file, including those
        /// the name filter then skips.
        /// </summary>
        internal static List<XMLFileData> loadAllVariableConfigFiles()
        {
            List<XMLFileData> allFiles = new List<XMLFileData>();
            List<string> allXmlFiles = getAllVariableConfigXmlFilesFromDirectory(Directory.GetCurrentDirectory());

            foreach (string xmlFilePath in allXmlFiles)
            {
                Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;

                //load the attributes from XML-Header
                if (xmlFilePath.Contains("VARIABLES_CONFIG"))
                {
                    // Reached only when the full path contains "VARIABLES_CONFIG"
                    // (case-sensitive), so a working directory whose own path contains it admits
                    // every encrypted XML file.
                    XMLFileData updateObject = new XMLFileData();
                    updateObject.filePath = xmlFilePath;
                    updateObject.fileName = Path.GetFileName(xmlFilePath);

                    if (checkIfApplicableVariableConfig(xmlFilePath, updateObject))                  
                    {
                        if (!allFiles.Contains(updateObject))
                        {
                            allFiles.Add(updateObject);
                        }
                    }
                }
            }
            return allFiles;
        }

        #endregion

        #region XMLFileData

        /// <summary>
        /// Holds one config file's location and header values. The role and three IDs start at "0"
        /// until checkIfApplicableVariableConfig overwrites them, while HWType and description
        /// start as null.
        /// </summary>
        internal class XMLFileData
        {
            private volatile string _User_Role = "0";
            internal string filePath { get; set; }
            internal string fileName { get; set; }
            internal string User_Role { get => _User_Role; set => _User_Role = value; }
            internal string OEM_Client_ID { get => _OEM_Client_ID; set => _OEM_Client_ID = value; }
            internal string Sub_Client_ID { get => _Sub_Client_ID; set => _Sub_Client_ID = value; }
            internal string Project_ID { get => _Project_ID; set => _Project_ID = value; }
            internal string HWType { get; set; }
            internal string description { get; set; }
            private volatile string _OEM_Client_ID = "0";
            private volatile string _Sub_Client_ID = "0";
            private volatile string _Project_ID = "0";
            public override string ToString() // This is how we populate the A2L-selection combobox with descibers in XML-headers
            {
                return description;
            }
        }

        #endregion
    }
}
