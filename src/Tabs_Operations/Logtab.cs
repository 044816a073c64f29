/*
 * Keeps the list of logged variable names as NAME children of the Log element in the variables
 * configuration file and mirrors each change in a TabContent's ChildrenNames. Reads and writes go
 * through DecryptFile and EncryptFile, and every change is saved straight back to the same path.
 * Deletion first tries the file as plain XML and, when that throws, falls back to the encrypted
 * form.
 */
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using System;
using System.Linq;
using System.Xml;

namespace Enable_Tool_NG.Tabs_Operations
{
    static class Logtab
    {
        /// <summary>
        /// Adds a variable name under the Log node of the encrypted configuration and to the given
        /// tab; returns false if it is already present or on any failure.
        /// </summary>
        internal static bool AddVariableToLog(string _variableName, TabContent _log)
        {
            //Encryption/Decryption for _variablesConfigXmlDoc
            XmlDocument _variablesConfigXmlDoc;

            // Any exception from decrypting, querying or saving ends up in the catch below and
            // yields false.
            try
            {
                _variablesConfigXmlDoc = new XmlDocument();
                _variablesConfigXmlDoc = DecryptFile.DecryptXmlFile(VariableConfigXmlProvider.XMLFilePath);
                if (_variablesConfigXmlDoc == null) {
                    WriteDebug.UserMessage("Error parsing VARIABLES_CONFIG.xml.");
                    return false;
                }

                XmlNode _logNode = _variablesConfigXmlDoc.SelectSingleNode("//Log");

                // A missing Log element is added under the root and saved at once, even when the
                // name later turns out to be a duplicate.
                if (_logNode == null)
                {
                    XmlElement _newLogNode = _variablesConfigXmlDoc.CreateElement("Log");
                    _variablesConfigXmlDoc.DocumentElement.AppendChild(_newLogNode);
                    EncryptFile.EncryptPFileFromString(_variablesConfigXmlDoc.OuterXml, VariableConfigXmlProvider.XMLFilePath);
                }

                XmlNodeList _searchedNodeList = _variablesConfigXmlDoc.SelectNodes("//Log/NAME");

                // The comparison is exact and case-sensitive, so "Speed" and "speed" count as two
                // different entries.
                foreach (XmlNode _foundNode in _searchedNodeList)
                {
                    if (_foundNode.InnerText.Equals(_variableName))
                    {
                        return false;
                    }
                }

                XmlElement _newNameNode = _variablesConfigXmlDoc.CreateElement("NAME");
                _newNameNode.InnerText = _variableName;
                // "//Log" returns the first Log element anywhere in the document, which is the one
                // that was just created when none existed before.
                _variablesConfigXmlDoc.DocumentElement.SelectSingleNode("//Log").AppendChild(_newNameNode);
                EncryptFile.EncryptPFileFromString(_variablesConfigXmlDoc.OuterXml, VariableConfigXmlProvider.XMLFilePath);

                // The tab is updated only after the file has been written, so if saving fails the
                // tab is left unchanged.
                _log.ChildrenNames.Add(_variableName);
                return true;

            }
            catch (Exception _exception)
            {
                WriteDebug.DeveloperMessage("Catching in AddVariableToLog()" + _exception.ToString());
            }

            return false;
        }

        /// <summary>
        /// Does the same setup step as the start of AddVariableToLog: it makes sure a Log element
        /// exists and saves the file only when it had to add one. Failures are logged and ignored.
        /// </summary>
        internal static void CreateLogNodeIfNotExists()
        {

            //Encryption/Decryption for _variablesConfigXmlDoc
            XmlDocument _variablesConfigXmlDoc = new XmlDocument();
        
            try
            {
                _variablesConfigXmlDoc = DecryptFile.DecryptXmlFile(VariableConfigXmlProvider.XMLFilePath);
                if (_variablesConfigXmlDoc == null)
                {
                    WriteDebug.UserMessage("Error parsing VARIABLES_CONFIG.xml.");
                    return;
                }

                XmlNode _logNode = _variablesConfigXmlDoc.SelectSingleNode("//Log");

                if (_logNode == null)
                {
                    XmlElement _newLogNode = _variablesConfigXmlDoc.CreateElement("Log");
                    _variablesConfigXmlDoc.DocumentElement.AppendChild(_newLogNode);
                    EncryptFile.EncryptPFileFromString(_variablesConfigXmlDoc.OuterXml, VariableConfigXmlProvider.XMLFilePath);
                }
            }
            catch (Exception _exception)
            {
                WriteDebug.DeveloperMessage("Catching in CreateLogNodeIfNotExists(): " + _exception.ToString());
            }
        }

        /// <summary>
        /// Removes every NAME entry under Log that equals the name, first trying the file as plain
        /// XML and then, if that throws, as the encrypted form.
        /// </summary>
        internal static void DeleteVariableFromLog(string _variableName, TabContent _log)
        {
            // Setting XmlResolver to null keeps Load from resolving external DTDs or entities.
            XmlDocument _variablesConfigXmlDoc = new XmlDocument { XmlResolver = null };
            try
            {
                // Encrypted content is not valid XML, so Load throws at this point; an
                // XmlException is a SystemException and leads to the branch below.
                _variablesConfigXmlDoc.Load(VariableConfigXmlProvider.XMLFilePath);

                XmlNodeList _searchedNodeList = _variablesConfigXmlDoc.SelectNodes("//Log/NAME");

                foreach (XmlNode _foundNode in _searchedNodeList)
                {
                    if (_foundNode.InnerText.Equals(_variableName))
                    {
                        // Removing the node does not change the list returned by SelectNodes, so
                        // the loop still visits every match.
                        _foundNode.ParentNode.RemoveChild(_foundNode);
                    }
                }
                _variablesConfigXmlDoc.Save(VariableConfigXmlProvider.XMLFilePath);

                // Like the file, the tab loses every entry of the name.
                _log.ChildrenNames.RemoveAll(_y => _y.Equals(_variableName));

            }
            catch (SystemException)
            {
                //Case XML encrypted

                //Encryption/Decryption for _variablesConfigXmlDoc
                _variablesConfigXmlDoc = DecryptFile.DecryptXmlFile(VariableConfigXmlProvider.XMLFilePath);
                // If decryption fails, only the user message is shown, and both the file and the
                // tab are left as they were.
                if (_variablesConfigXmlDoc == null) {
                    WriteDebug.UserMessage(Resources.str_Error_parsing_VARIABLES_CONFIG_xml);
                    return;
                }

                XmlNodeList _searchedNodeList = _variablesConfigXmlDoc.SelectNodes("//Log/NAME");

                foreach (XmlNode _foundNode in _searchedNodeList)
                {
                    if (_foundNode.InnerText.Equals(_variableName))
                    {
                        _foundNode.ParentNode.RemoveChild(_foundNode);
                    }
                }
                // In this branch the file is written back in encrypted form, not as the plain XML
                // that the first branch saves.
                EncryptFile.EncryptPFileFromString(_variablesConfigXmlDoc.OuterXml, VariableConfigXmlProvider.XMLFilePath);

                _log.ChildrenNames.RemoveAll(_y => _y.Equals(_variableName));
            }

        }






    }
}
