/*
 * Keeps a process-wide set of Variable objects, built from an encrypted description document that
 * is picked by the connected ECU's software version. GetValidXmlFile finds, decrypts or downloads
 * that document and fills AvailableVariables. GetVariableInstanceByName returns nothing until that
 * load has finished, and every read, write and flag helper goes through it. Values are read on
 * demand through EcuReadWrite whenever the cached copy is older than a caller's timeout. Writes
 * are verified by reading the value back. Other helpers set the update and logging flags, read all
 * variables, build the hardware id string and send reset or bootloader commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.DFU;
using Enable_Tool_NG.FTP;
using Enable_Tool_NG.Tabs_Operations;

namespace Enable_Tool_NG
{
   internal static class Variables
   {
      internal enum UpdateMode
      {
         SINGLE,
         AUTO
      }

      /// <summary>
      /// Variable does not override equality, so two entries with the same name are both kept, and
      /// lookups by name return whichever one the set enumerates first.
      /// </summary>
      internal static volatile HashSet<Variable> AvailableVariables = new HashSet<Variable>();
      private static volatile string _targetedEcuSwVersion = "";

      internal static volatile XmlDocument TargetedA2LXmlDocument;

      /// <summary>
      /// Gates GetVariableInstanceByName: while this is false, every lookup returns null, even if
      /// the set has entries.
      /// </summary>
      private static volatile bool _validXmlFileLoaded = false;

      internal static UpdateMode VariableUpdateMode = UpdateMode.SINGLE;

      /// <summary>
      /// Update timeouts in milliseconds for values by the memory they are stored in
      /// </summary>
      internal static class MemAddress
      {
         // Values stored in the EEPROM change rarely, e.g. the production date
         internal const int Eeprom = 5000;
      }

      /// <summary>
      /// Returns the cached physical value, first reading it from the ECU if the last update is
      /// older than the timeout. With a 5000 ms timeout and a last read 6 s ago, a read is made. A
      /// never-read variable has LastUpdateTime at MinValue, so its first call always reads. An
      /// unknown name, or no loaded description, gives NaN.
      /// </summary>
      internal static double GetDoubleFromDb(string _variableName, int _lastUpdateTimeout)
      {
         Variable variable = GetVariableInstanceByName(_variableName, "GetDoubleFromDb");
         if (variable != null)
         {
            // In AUTO mode, any variable that is queried is also flagged for cyclic update.
            if (Variables.VariableUpdateMode == UpdateMode.AUTO)
            {
               variable.UpdateRequired = true;
            }

            TimeSpan timeSinceLastUpdate = DateTime.Now - variable.LastUpdateTime;
            if (timeSinceLastUpdate > TimeSpan.FromMilliseconds(_lastUpdateTimeout))
            {
               EcuReadWrite.SafeReadFromEcu(_variableName, "GetDoubleFromDb", 204);
               return variable.PhysicalValue;
            }
            else
            {
               return variable.PhysicalValue;
            }
         }

         return double.NaN;
      }

      /// <summary>
      /// Works like GetDoubleFromDb but formats the physical value with Program.CultureInfo. An
      /// unknown name gives an empty string rather than NaN.
      /// </summary>
      internal static string GetStringValueFromDb(string _variableName, int _lastUpdateTimeout)
      {
         Variable variable = GetVariableInstanceByName(_variableName, "GetStringValueFromDb");
         if (variable != null)
         {
            if (Variables.VariableUpdateMode == UpdateMode.AUTO)
            {
               variable.UpdateRequired = true;
            }

            TimeSpan timeSinceLastUpdate = DateTime.Now - variable.LastUpdateTime;
            if (timeSinceLastUpdate > TimeSpan.FromMilliseconds(_lastUpdateTimeout))
            {
               EcuReadWrite.SafeReadFromEcu(_variableName, "GetStringValueFromDb", 231);
               return variable.PhysicalValue.ToString(Program.CultureInfo);
            }
            else
            {
               return variable.PhysicalValue.ToString(Program.CultureInfo);
            }
         }

         return "";
      }

      internal static string GetTargetedEcuSwVersion()
      {
         return _targetedEcuSwVersion;
      }

      /// <summary>
      /// Finds a description for the given software version in this order: the executable folder,
      /// then the temp folder, then a server download that is loaded from the temp folder. At each
      /// stage the language-specific name is tried before the plain one. It returns true only when
      /// a document was found and every variable node loaded. Any other outcome shows a user
      /// message and reports that application mode is denied.
      /// </summary>
      internal static bool GetValidXmlFile(string _connectedEcuSwVersion)
      {
         _validXmlFileLoaded = false;

         try
         {
            // Recorded before the search, so GetTargetedEcuSwVersion reports the requested version
            // even when loading fails.
            _targetedEcuSwVersion = _connectedEcuSwVersion;
            // Cleared first because each later stage runs only while the document is still null,
            // and the local-folder loader skips its scan when a document is already set.
            TargetedA2LXmlDocument = null;

            // The trailing dot stops "V12" from matching "V123", and the "V" stops "V1.2" from
            // matching "V11.2".
            Variables.LoadTargetedA2LXmlFromLocalFolder("V" + _targetedEcuSwVersion + "_" + Program.ResourceFileLanguage + ".");
            if (TargetedA2LXmlDocument == null)
            {
               Variables.LoadTargetedA2LXmlFromLocalFolder("V" + _targetedEcuSwVersion + ".");
            }

            if (TargetedA2LXmlDocument == null)
            {
               Variables.LoadTargetedA2LXmlFromTempFolder("V" + _targetedEcuSwVersion + "_" + Program.ResourceFileLanguage + ".");
            }

            if (TargetedA2LXmlDocument == null)
            {
               Variables.LoadTargetedA2LXmlFromTempFolder("V" + _targetedEcuSwVersion + ".");
            }

            if (TargetedA2LXmlDocument == null)
            {
               WriteDebug.DeveloperMessage("server scan for: V" + _targetedEcuSwVersion);
               string downloadedFileName = Download.DownloadVariablesXml(_targetedEcuSwVersion + "_" + Program.ResourceFileLanguage);
               // The download helper signals failure with an empty name, so the plain-version file
               // is fetched only after the language-specific download fails.
               if (downloadedFileName.Equals(""))
               {
                  downloadedFileName = Download.DownloadVariablesXml(_targetedEcuSwVersion);
                  if (!downloadedFileName.Equals(""))
                  {
                     Variables.LoadTargetedA2LXmlFromTempFolder("V" + _targetedEcuSwVersion + ".");
                  }
               }
               else
               {
                  Variables.LoadTargetedA2LXmlFromTempFolder("V" + _targetedEcuSwVersion + "_" + Program.ResourceFileLanguage + ".");
               }
            }

            if (TargetedA2LXmlDocument != null)
            {
               // A document that is found but has a node that cannot be read still counts as a
               // failure here, even though the rest of its variables were loaded.
               if (Variables.LoadAllVariablesFromTargetedA2LXmFile())
               {
                  return true;
               }
               else
               {
                  WriteDebug.UserMessage(Properties.Resources.str_Cannot_find_XML_for_SW_version + " " + _targetedEcuSwVersion);
               }
            }
            else
            {
               WriteDebug.UserMessage(Properties.Resources.str_Cannot_find_XML_for_SW_version + " " + _targetedEcuSwVersion);
            }
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in getValidXmlFile(): " + ex);
         }

         WriteDebug.UserMessage(Properties.Resources.str_Cannot_find_XML_for_SW_version + " " + _targetedEcuSwVersion);
         ConnectionManager.NotifyDeviceAppModeDenied("GetValidXmlFile", 324);
         return false;
      }

      /// <summary>
      /// Scans the encrypted XML files next to the executable for names that contain the search
      /// string, skipping any VARIABLES_CONFIG file. Each match that decrypts becomes the current
      /// document and is copied into the temp folder, overwriting an existing copy. A file that
      /// fails to decrypt is deleted. Errors on one file are logged and the scan goes on. It
      /// returns true only for exactly one match.
      /// </summary>
      private static bool LoadTargetedA2LXmlFromLocalFolder(string _searchString)
      {
         int counter = 0;

         try
         {
            List<string> fileList = Variables.GetAllA2LXmlFilesFromDirectory(Program.GetLocalExecutableFolder());
            // Guards against replacing a document that an earlier stage already loaded.
            if (TargetedA2LXmlDocument == null)
            {
               foreach (string file in fileList)
               {
                  try
                  {
                     if (!file.Contains(_searchString) || file.Contains("VARIABLES_CONFIG"))
                     {
                        continue;
                     }

                     string filename = Path.GetFileName(file);
                     string documentsFile = Path.Combine(Program.GetTempFolder(), filename);

                     XmlDocument document = DecryptFile.DecryptXmlFile(file);
                     if (document != null)
                     {
                        TargetedA2LXmlDocument = document;
                        File.Copy(file, documentsFile, true);
                        counter++;
                     }
                     else
                     {
                        File.Delete(file);
                     }
                  }
                  catch (Exception ex)
                  {
                     WriteDebug.DeveloperMessage("Catching in GetValidXmlFile(): " + ex.ToString());
                  }
               }
            }
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in GetValidXmlFile(): " + ex.ToString());
         }

         // A count of 2 or more means the search string was ambiguous. Because every match
         // overwrote the document, that document is discarded rather than kept as the last match.
         switch (counter)
         {
            case 0:
               return false;

            case 1:
               return true;

            default:
               // No description is loaded from an ambiguous match
               TargetedA2LXmlDocument = null;
               WriteDebug.UserMessage(Properties.Resources.str_Enable_Tool_does_not_Work + " #E0 (Multiple matching XML)");
               ConnectionManager.NotifyDeviceAppModeDenied("LoadTargetedA2LXmlFromLocalFolder", 390);
               return false;
         }
      }

      /// <summary>
      /// Same search as the local-folder loader but over the temp folder, with no copy step. An
      /// exception on any file is rethrown to the outer catch and ends the scan, and the matches
      /// counted so far still decide the result.
      /// </summary>
      private static bool LoadTargetedA2LXmlFromTempFolder(string _searchString)
      {
         int counter = 0;

         try
         {
            List<string> fileList = Variables.GetAllA2LXmlFilesFromDirectory(Program.GetTempFolder());
            foreach (string file in fileList)
            {
               try
               {
                  if (!file.Contains(_searchString) || file.Contains("VARIABLES_CONFIG"))
                  {
                     continue;
                  }

                  XmlDocument document = DecryptFile.DecryptXmlFile(file);
                  if (document != null)
                  {
                     TargetedA2LXmlDocument = document;
                     counter++;
                  }
                  else
                  {
                     WriteDebug.DeveloperMessage("WARNING: Deleting corrupt XML file");
                     File.Delete(file);
                  }
               }
               catch (Exception)
               {
                  throw;
               }
            }
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in GetValidXmlFile(): " + ex.ToString());
         }

         switch (counter)
         {
            case 0:
               return false;

            case 1:
               return true;

            default:
               TargetedA2LXmlDocument = null;
               WriteDebug.UserMessage(Properties.Resources.str_Enable_Tool_does_not_Work + " #E0 (Multiple matching XML)");
               ConnectionManager.NotifyDeviceAppModeDenied("LoadTargetedA2LXmlFromTempFolder", 449);
               return false;
         }
      }

      /// <summary>
      /// Rebuilds AvailableVariables from the current document. The document is expected as root,
      /// then group elements, then variable elements with NAME, LONGIDENTIFIER, DATATYPE, SCALING,
      /// LOWERLIMIT, UPPERLIMIT, ADDRESS and UNIT children. A node missing any of these throws when
      /// it is read. That node is skipped and logged, the result becomes false, and the other nodes
      /// still load.
      /// </summary>
      internal static bool LoadAllVariablesFromTargetedA2LXmFile()
      {
         bool returnValue = true;

         try
         {
            // Lookups return null while the set is being cleared and refilled.
            _validXmlFileLoaded = false;
            AvailableVariables.Clear();

            XmlNode baseNode = TargetedA2LXmlDocument.DocumentElement;
            foreach (XmlNode groupNode in baseNode.ChildNodes)
            {
               foreach (XmlNode node in groupNode)
               {
                  try
                  {
                     string nodeName = node["NAME"].InnerText;
                     string nodeLongIdentifier = node["LONGIDENTIFIER"].InnerText;
                     string nodeDatatype = node["DATATYPE"].InnerText;

                     double nodeScaling = double.NaN;
                     // The comma is replaced so that "0,5" and "0.5" both parse as 0.5 under the
                     // invariant culture. When TryParse fails, it sets the out value to 0, so the
                     // variable keeps a 0 rather than the NaN assigned above, and the failure is
                     // only logged.
                     if (!double.TryParse(node["SCALING"].InnerText.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out nodeScaling))
                     {
                        WriteDebug.DeveloperMessage("LoadAllVariablesFromTargetedA2LXmFile() problem with SCALING in a2l xml at node " + nodeName);
                     }

                     double nodeLowerLimit = double.NaN;
                     if (!double.TryParse(node["LOWERLIMIT"].InnerText.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out nodeLowerLimit))
                     {
                        WriteDebug.DeveloperMessage("LoadAllVariablesFromTargetedA2LXmFile() problem with LOWERLIMIT in a2l xml at node " + nodeName);
                     }

                     double nodeUpperLimit = double.NaN;
                     if (!double.TryParse(node["UPPERLIMIT"].InnerText.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out nodeUpperLimit))
                     {
                        WriteDebug.DeveloperMessage("LoadAllVariablesFromTargetedA2LXmFile() problem with UPPERLIMIT in a2l xml at node " + nodeName);
                     }

                     string nodeAddress = node["ADDRESS"].InnerText;
                     string nodeUnit = node["UNIT"].InnerText;

                     Variables.AvailableVariables.Add(new Variable(nodeName, nodeLongIdentifier, nodeDatatype, nodeScaling, nodeLowerLimit, nodeUpperLimit, nodeAddress, nodeUnit));
                  }
                  catch (Exception ex)
                  {
                     WriteDebug.DeveloperMessage("Catching LoadAllVariablesFromTargetedA2lXmFile(): " + ex);
                     returnValue = false;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            _validXmlFileLoaded = false;
            WriteDebug.DeveloperMessage("Catching in getVariableDataFromMasterXmlFile(): " + ex);
            returnValue = false;
         }

         _validXmlFileLoaded = true;
         return returnValue;
      }

      /// <summary>
      /// Lists the top-level *.xml files in a folder, keeping only those that
      /// DecryptFile.IsEncrypted accepts. A file that throws during that check is logged and left
      /// out. It returns null if the folder itself cannot be listed.
      /// </summary>
      private static List<string> GetAllA2LXmlFilesFromDirectory(string _directory)
      {
         try
         {
            List<string> fileList = new List<string>();
            string[] files = Directory.GetFiles(_directory, "*.xml", SearchOption.TopDirectoryOnly);

            foreach (string file in files)
            {
               try
               {
                  if (DecryptFile.IsEncrypted(file))
                  {
                     fileList.Add(file);
                  }
               }
               catch (Exception ex)
               {
                  WriteDebug.DeveloperMessage("Catching in GetAllA2LXmlFilesFromDirectory(): " + ex.ToString());
               }
            }

            return fileList;
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in getAllA2lXmlFilesFromDirectory(): " + ex);
            return null;
         }
      }

      /// <summary>
      /// First clears UpdateRequired on every variable, then sets IsBeingLogged to the new state
      /// for each name the tab lists. The logging flag of variables outside the tab is left as it
      /// was.
      /// </summary>
      internal static void SetIsBeingLoggedPropertyByTab(TabContent _tab, bool _newState)
      {
         try
         {
            foreach (Variable v in AvailableVariables)
            {
               v.UpdateRequired = false;
            }

            foreach (string parameterName in _tab.ChildrenNames)
            {
               Variable variable = GetVariableInstanceByName(parameterName, "SetIsBeingLoggedPropertyByTab");
               // A name not in the description gives null here and is skipped.
               if (variable != null)
               {
                  variable.IsBeingLogged = _newState;
               }
            }
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in SetIsBeingLoggedPropertyByTab(): " + ex);
         }
      }

      /// <summary>
      /// Makes only this tab's variables update cyclically. A name that is not found is skipped;
      /// other errors are swallowed.
      /// </summary>
      internal static void SetUpdateRequiredPropertyByTab(TabContent _tab, bool _newState, [CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
      {
         try
         {
            // A null tab, or an empty set, returns before anything is cleared, so the existing
            // flags stay as they are.
            if (_tab == null)
            {
               return;
            }

            if (AvailableVariables.Count == 0)
            {
               return;
            }

            // Clearing every flag first leaves only this tab's variables flagged when _newState is
            // true.
            foreach (Variable variable in AvailableVariables)
            {
               variable.UpdateRequired = false;
            }

            foreach (string parameterName in _tab.ChildrenNames)
            {
               Variable variable = GetVariableInstanceByName(parameterName, "SetUpdateRequiredPropertyByTab");
               if (variable != null)
               {
                  variable.UpdateRequired = _newState;
               }
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Counts variables flagged for update, logging or both, and a variable with both flags
      /// counts once. An exception while iterating is logged, and the count reached so far is
      /// returned.
      /// </summary>
      internal static int GetNumberOfCurrentlyUpdatedVariables()
      {
         int counter = 0;

         try
         {
            foreach (Variable variable in AvailableVariables)
            {
               if (variable.UpdateRequired || variable.IsBeingLogged)
               {
                  counter++;
               }
            }
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in GetNumberOfCurrentlyUpdatedVariables(): " + ex);
         }

         return counter;
      }

      /// <summary>
      /// An unknown name gives a null variable. The resulting NullReferenceException is caught and
      /// logged, so nothing changes.
      /// </summary>
      internal static void SetUpdateRequiredPropertyByName(string _variableName, bool _newState)
      {
         try
         {
            Variable variable = GetVariableInstanceByName(_variableName, "SetUpdateRequiredPropertyByName");
            variable.UpdateRequired = _newState;
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in SetUpdateRequiredPropertyByName() : " + ex);
         }
      }

      /// <summary>
      /// Resets every variable through SetAllVariablesOutdated, which also clears the update and
      /// logging flags. It then reads each variable, trying up to 10 times until its LastUpdateTime
      /// leaves MinValue. The connection state is checked again for each variable, and any state
      /// outside the three listed ones ends the method with false. A variable still unread after 10
      /// tries is left unread, and the result is still true.
      /// </summary>
      internal static bool ReadAllVariablesfromEcu()
      {
         try
         {
            Variables.SetAllVariablesOutdated();
            Stopwatch sw = new Stopwatch();
            sw.Restart();

            foreach (var variable in AvailableVariables)
            {
               int counter = 0;
               switch (ConnectionManager.GetConnectionStatus())
               {
                  case ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR:
                  case ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE:
                  case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE:
                     while (counter < 10 && variable.LastUpdateTime == DateTime.MinValue)
                     {
                        EcuReadWrite.SafeReadFromEcu(variable.Name, "ReadAllVariablesfromEcu", 670);
                        if (variable.LastUpdateTime == DateTime.MinValue)
                        {
                           counter++;
                        }
                     }
                     break;

                  default:
                     return false;
               }
            }

            sw.Stop();
            WriteDebug.DeveloperMessage(Properties.Resources.str_Reading + " " + AvailableVariables.Count + " in " + sw.ElapsedMilliseconds + "ms");

            // A stored minimum below 0.001 counts as not yet recorded, so the first run always
            // sets it. The maximum below uses the same test.
            if ((Math.Abs(Program.DebugInfoReadingAllVariablesTimingMin) < 0.001) || (sw.ElapsedMilliseconds < Program.DebugInfoReadingAllVariablesTimingMin))
            {
               Program.DebugInfoReadingAllVariablesTimingMin = sw.ElapsedMilliseconds;
            }

            if ((Math.Abs(Program.DebugInfoReadingAllVariablesTimingMax) < 0.001) || (sw.ElapsedMilliseconds > Program.DebugInfoReadingAllVariablesTimingMax))
            {
               Program.DebugInfoReadingAllVariablesTimingMax = sw.ElapsedMilliseconds;
            }

            if (Math.Abs(Program.DebugInfoReadingAllVariablesTimingAverage) < 0.001)
            {
               Program.DebugInfoReadingAllVariablesTimingAverage = sw.ElapsedMilliseconds;
            }
            else
            {
               // This is not a true mean: each run halves the weight of all earlier runs. An
               // average of 100 and a new run of 200 give 150.
               Program.DebugInfoReadingAllVariablesTimingAverage = (sw.ElapsedMilliseconds + Program.DebugInfoReadingAllVariablesTimingAverage) / 2f;
            }

            return true;
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in ReadAllVariablesfromECU(): " + ex);
            return false;
         }
      }

      /// <summary>
      /// A linear, case-sensitive ordinal search by name. It returns null when no description has
      /// been fully loaded or when the name is absent. Every caller in this class tests for null or
      /// catches the resulting exception.
      /// </summary>
      internal static Variable GetVariableInstanceByName(string _variableName, [CallerMemberName] string _callerId = "")
      {
         try
         {
            if (_validXmlFileLoaded)
            {
               foreach (Variable variable in AvailableVariables)
               {
                  if (variable.Name.Equals(_variableName))
                  {
                     return variable;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in getVariableInstanceByName(): " + ex);
         }

         return null;
      }

      /// <summary>
      /// Loads the DFU file first, so that DFU.DFU.TargetName reflects it, and then reads the
      /// hardware type from the ECU. Flashing is allowed only when that file's target name contains
      /// the tag for the detected type. The type value is truncated to an int before the switch. An
      /// unknown type, or any exception, gives false.
      /// </summary>
      internal static bool ReadHwType(string _dfuFilePath)
      {
         try
         {
            bool tryFlashing = false;
            DFU.DFU.loadDFUFile(_dfuFilePath);

            switch ((int)Variables.GetDoubleFromDb("PROD_M_HW_Type", MemAddress.Eeprom))
            {
               case 1:
                  WriteDebug.UserMessage(Properties.Resources.str_HW_Type_Motor_Control_PE_detected);
                  if (DFU.DFU.TargetName.Contains("TIM") || DFU.DFU.TargetName.Contains("MC"))
                  {
                     tryFlashing = true;
                  }

                  break;

               case 2:
                  WriteDebug.UserMessage(Properties.Resources.str_HW_Type_Battery_Management_detected);
                  if (DFU.DFU.TargetName.Contains("BMS"))
                  {
                     tryFlashing = true;
                  }

                  break;

               case 3:
                  WriteDebug.UserMessage(Properties.Resources.str_HW_Type_Body_Controller_Module);
                  if (DFU.DFU.TargetName.Contains("BCM"))
                  {
                     tryFlashing = true;
                  }

                  break;

               default:
                  // The raw type value is appended to the message. This is a second call that can
                  // trigger another ECU read if the cached value is older than the EEPROM timeout.
                  WriteDebug.UserMessage(Properties.Resources.str_Update_failed_unknown_HW_Type + Variables.GetStringValueFromDb("PROD_M_HW_Type", MemAddress.Eeprom));
                  tryFlashing = false;
                  break;
            }

            return tryFlashing;
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in readHWType(): " + ex);
         }

         return false;
      }

      /// <summary>
      /// The connection is reported as lost right after the write, whatever the write returned,
      /// because SafeWriteToEcu's result is ignored here.
      /// </summary>
      internal static void EnterBootLoaderMode()
      {
         try
         {
            SafeWriteToEcu("EEPROM_C_S_Enter_Bootloader", 911);
            WriteDebug.DeveloperMessage("NotifyConnectionLost() from enterBootLoaderMode");
            ConnectionManager.NotifyConnectionLost("EnterBootLoaderMode", 805);
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in enterBootLoaderMode(): " + ex);
         }
      }

      /// <summary>
      /// Puts every variable back into its never-read state. After this, DateTime.Now minus
      /// MinValue exceeds any timeout, so the next GetDoubleFromDb for any variable reads from the
      /// ECU. The raw value is zeroed, so PhysicalValue reads 0 until the variable is read again.
      /// </summary>
      internal static bool SetAllVariablesOutdated()
      {
         try
         {
            foreach (Variable variable in AvailableVariables)
            {
               variable.LastUpdateTime = DateTime.MinValue;
               variable.RawValue = 0;
               variable.UpdateRequired = false;
               variable.IsBeingLogged = false;
            }

            return true;
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in SetAllVariablesOutdated(): " + ex);
         }

         return false;
      }

      /// <summary>
      /// Sets both the update flag and the logging flag to the same state on every variable. It
      /// returns false only if iteration throws.
      /// </summary>
      internal static bool SetAllVariablesUpdateRequired(bool _newState)
      {
         try
         {
            foreach (Variable variable in AvailableVariables)
            {
               variable.UpdateRequired = _newState;
               variable.IsBeingLogged = _newState;
            }

            return true;
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in SetAllVariablesUpdateRequired(): " + ex);
         }

         return false;
      }

      /// <summary>
      /// The store command is sent only in STATE_APP_MODE. In any other state the user is told the
      /// store failed and nothing is written.
      /// </summary>
      internal static void StoreParameters()
      {
         try
         {
            if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
            {
               SafeWriteToEcu("EEPROM_Do_Store", 1);
            }
            else
            {
               WriteDebug.UserMessage(Properties.Resources.str_Store_failed_Not_connected);
            }
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in StoreParameters(): " + ex);
         }
      }

      /// <summary>
      /// Unlike StoreParameters, this sends the reset command in any connection state. The write
      /// result is not checked.
      /// </summary>
      internal static void Trigger_ECU_Reset()
      {
         try
         {
            WriteDebug.UserMessage(Properties.Resources.str_Resetting_the_ECU);
            SafeWriteToEcu("EEPROM_C_S_Trigger_SW_Reset", 1);
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in Trigger_ECU_Reset(): " + ex);
         }
      }

      /// <summary>
      /// Builds the hardware id from four parts in reverse order, so parts 11, 22, 33 and 44 for
      /// ID1 to ID4 give "44-33-22-11". It returns "0-0-0-0" when the connection is not in one of
      /// the three listed states or when any part reads exactly "0". The four reads use the EEPROM
      /// timeout, so cached values up to 5 s old are reused.
      /// </summary>
      internal static string GetHwIdLongString()
      {
         try
         {
            switch (ConnectionManager.GetConnectionStatus())
            {
               case ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR:
               case ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE:
               case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE:
                  break;

               default:
                  return "0-0-0-0";
            }

            string hwId1 = Variables.GetStringValueFromDb("PROD_M_HW_ID1", MemAddress.Eeprom);
            string hwId2 = Variables.GetStringValueFromDb("PROD_M_HW_ID2", MemAddress.Eeprom);
            string hwId3 = Variables.GetStringValueFromDb("PROD_M_HW_ID3", MemAddress.Eeprom);
            string hwId4 = Variables.GetStringValueFromDb("PROD_M_HW_ID4", MemAddress.Eeprom);

            if (hwId1.Equals("0"))
            {
               return "0-0-0-0";
            }

            if (hwId2.Equals("0"))
            {
               return "0-0-0-0";
            }

            if (hwId3.Equals("0"))
            {
               return "0-0-0-0";
            }

            if (hwId4.Equals("0"))
            {
               return "0-0-0-0";
            }

            return hwId4 + "-" + hwId3 + "-" + hwId2 + "-" + hwId1;
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching in getHwIdLongString(): " + ex);
         }

         return "0-0-0-0";
      }

      internal static volatile List<string> WriteAccessDeniedList = new List<string>(new string[]{
         "PROD_M_HW_ID", "PROD_M_HW_ID1", "PROD_M_HW_ID2", "PROD_M_HW_ID3", "PROD_M_HW_ID4",
         "PROD_M_BSW_Ver_Release", "PROD_M_BSW_Ver_Revision", "PROD_M_BSW_Ver_Cal_Data",
         "PROD_M_BSW_Ver_NV_Data_1", "PROD_M_BSW_Ver_NV_Data_2",
         "PROD_C_LIC_Date", "PROD_C_LIC_ID", "PROD_C_LIC_USER", "PROD_C_LIC_Time", "BSW_C_BSW_ET_Ver_Req_Min"});

      internal static volatile List<string> ExcludeFromSnapshotList = new List<string>(new string[]{
         "BSW_C_BSW_ET_Auth_User_Role",
         "BSW_C_BSW_ET_Ver_Req_Min",
         "BSW_C_BSW_ET_Auth_Client_OEM_ID",
         "BSW_C_BSW_ET_Auth_Client_Sub_ID",
         "BSW_C_BSW_ET_Auth_Client_Project_ID",
         "BSW_C_BSW_ET_Snapshot_Control_Write",
         "BSW_C_BSW_ET_Snapshot_Control_Read",
         "BSW_C_BSW_ET_Dataset_Date",
         "BSW_C_BSW_ET_Dataset_User",
         "BSW_C_BSW_ET_Dataset_ID1",
         "BSW_C_BSW_ET_Dataset_ID2",
         "BSW_C_BSW_ET_Dataset_ID3",
         "BSW_C_BSW_ET_Dataset_ID4"});

      /// <summary>
      /// Rejects an empty name, a NaN or infinite value, and an unknown variable before touching
      /// the ECU. The value is sent as an invariant-culture string, so 12.5 becomes "12.5" whatever
      /// the UI culture. After a successful write the value is read back. It returns true only if
      /// the new physical value is within 0.01 of the requested one.
      /// </summary>
      internal static bool SafeWriteToEcu(string _variableName, double _valueToWrite)
      {
         if ((_variableName == null) || _variableName.Equals(""))
         {
            WriteDebug.DeveloperMessage("Error in SafeWriteToEcu(): _variableName empty or null");
            return false;
         }

         if (double.IsNaN(_valueToWrite) || double.IsInfinity(_valueToWrite) || double.IsNegativeInfinity(_valueToWrite) || double.IsPositiveInfinity(_valueToWrite))
         {
            WriteDebug.DeveloperMessage("Error in SafeWriteToEcu(): _valueToWrite is NaN");
            return false;
         }

         Variable variable = GetVariableInstanceByName(_variableName, "SafeWriteToEcu");
         if (variable == null)
         {
            WriteDebug.DeveloperMessage("Warning: Trying to SafeWriteToECU() with NULL variable ");
            return false;
         }

         try
         {
            // EcuReadWrite.SafeWriteToEcu returns true when the write failed, so the read-back
            // runs only on false.
            bool writeError = EcuReadWrite.SafeWriteToEcu(variable, _valueToWrite.ToString(CultureInfo.InvariantCulture), "SafeWriteToEcu", 972);
            if (!writeError)
            {
               EcuReadWrite.SafeReadFromEcu(variable.Name, "SafeWriteToEcu", 976);
            }
            else
            {
               return false;
            }

            double currentValue = variable.PhysicalValue;
            // With a scaling of 0.1, a request for 12.34 that reads back as 12.3 differs by 0.04
            // and fails. A request for 12.5 that reads back as 12.5 passes.
            if (Math.Abs(currentValue - _valueToWrite) < 0.01)
            {
               return true;
            }

            // For this message the value is fetched again with a 1000 ms timeout, which can cause
            // a further ECU read if the read-back is more than one second old.
            WriteDebug.DeveloperMessage(Properties.Resources.str_Bad_precision + " (" + _variableName + " " + _valueToWrite.ToString(CultureInfo.InvariantCulture) + " vs. " + Variables.GetStringValueFromDb(_variableName, 1000) + ")");
            return false;
         }
         catch (Exception ex)
         {
            WriteDebug.DeveloperMessage("Catching: SafeWriteToECU() " + ex);
         }

         return false;
      }

      /// <summary>
      /// Loads a fixed software version's description based on VariableConfigXmlProvider.HWType.
      /// Any unlisted hardware type falls back to the same version as the motor controller. The
      /// result of GetValidXmlFile is ignored, so a failure shows up only through its own user
      /// messages.
      /// </summary>
      internal static void LoadDefaultSoftwareDescription()
      {
         switch (VariableConfigXmlProvider.HWType)
         {
            case (int)HardwareReleaseDataType.MotorController:
               Variables.GetValidXmlFile(@"100021024");
               break;
            case (int)HardwareReleaseDataType.BMS:
               Variables.GetValidXmlFile(@"200004421");
               break;
            case (int)HardwareReleaseDataType.RegenControl:
               Variables.GetValidXmlFile(@"315");
               break;
            default:
               Variables.GetValidXmlFile(@"100021024");
               break;
         }
      }
   }
}
