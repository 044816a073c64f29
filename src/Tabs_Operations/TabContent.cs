/*
 * Builds the tab list, where each tab is a name plus a list of variable names, from either the
 * variables configuration file or a loaded A2L document. Each child of the document root becomes
 * one tab and each of its children gives one name. Developer mode takes the A2L groups as tabs and
 * appends only the Log tab from the configuration file.
 */
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Enable_Tool_NG.Tabs_Operations
{
    class TabContent
    {
        internal string TabName { get; set; }
        internal List<string> ChildrenNames { get; set; }

        /// <summary>
        /// Returns null if decryption fails or any exception is thrown while reading.
        /// </summary>
        internal static List<TabContent> GetTabContentFromVariablesConfig()
        {
            List<TabContent> _tabContents = new List<TabContent>();

            XmlDocument _variablesConfigXmlDoc = new XmlDocument();

            try
            {
                _variablesConfigXmlDoc = DecryptFile.DecryptXmlFile(VariableConfigXmlProvider.XMLFilePath);
                if (_variablesConfigXmlDoc == null) {
                    WriteDebug.UserMessage(Resources.str_Error_parsing_VARIABLES_CONFIG_xml);
                    return null;
                }

                XmlNode _variablesConfigRootNode = _variablesConfigXmlDoc.DocumentElement;
                XmlNodeList _variablesConfigRootNodeChildren = _variablesConfigRootNode.ChildNodes;
                foreach (XmlNode _variablesConfigRootNodeChild in _variablesConfigRootNodeChildren)
                {
                    // The element named "LOGTAB" is skipped, but a "Log" element becomes an
                    // ordinary tab named "Log", holding the logged variable names.
                    if (_variablesConfigRootNodeChild.Name.Equals("LOGTAB"))
                        continue;

                    List<string> _childrenNamesCache = new List<string>();

                    foreach (XmlNode _childNode in _variablesConfigRootNodeChild.ChildNodes)
                    {
                        // The inner text of each child is taken as it is, so a child with nested
                        // elements yields their concatenated text.
                        _childrenNamesCache.Add(_childNode.InnerText);
                    }

                    TabContent _tabContent = new TabContent
                    {
                        TabName = _variablesConfigRootNodeChild.Name,
                        ChildrenNames = _childrenNamesCache
                    };


                    _tabContents.Add(_tabContent);
                }
                return _tabContents;


            }
            catch (Exception _exception)
            {
                WriteDebug.DeveloperMessage("Catching in GetTabContentFromVariablesConfig(): " + _exception.ToString());
            }

            return null;
        }


        /// <summary>
        /// Unlike the configuration path, this A2L path has no catch block, so a failure here is
        /// thrown to the caller.
        /// </summary>
        internal static List<TabContent> GetTabContentDeveloperMode()
        {
            // Without an A2L document the configuration tabs are used; with one, its groups become
            // the tabs, followed by the configured Log tab.
            if (Variables.TargetedA2LXmlDocument == null)
            {
                return GetTabContentFromVariablesConfig();
            }
            else
            {
                List<TabContent> _tabContents = new List<TabContent>();

                if (Variables.TargetedA2LXmlDocument == null)
                {
                    WriteDebug.DeveloperMessage("Error in GetTabContentDeveloperMode _masterXmlFile == null)");
                    return null;
                }

                //A2L Tabs
                XmlNode _a2lFileRootNode = Variables.TargetedA2LXmlDocument.DocumentElement;
                XmlNodeList _a2lFileRootNodeChildren = _a2lFileRootNode.ChildNodes;


                foreach (XmlNode _a2LFileRootNodeChild in _a2lFileRootNodeChildren)
                {

                    List<string> _childrenNamesCache = new List<string>();

                    foreach (XmlNode _childNode in _a2LFileRootNodeChild.ChildNodes)
                    {
                        // Every child of an A2L group must contain a NAME element; if one does
                        // not, the indexer returns null and this line throws.
                        _childrenNamesCache.Add(_childNode["NAME"].InnerText);
                    }

                    TabContent _tabContentCache = new TabContent
                    {
                        TabName = _a2LFileRootNodeChild.Name,
                        ChildrenNames = _childrenNamesCache
                    };
                    _tabContents.Add(_tabContentCache);
                }

                //Log tabs
                List<TabContent> _logTabs = GetTabContentFromVariablesConfig();
                foreach (TabContent _logTab in _logTabs)
                {
                    if (_logTab.TabName.Equals("Log"))
                        _tabContents.Add(_logTab);
                }
                return _tabContents;
            }
        }


        /// <summary>
        /// Joins all tabs into one list, keeping the tab order but reversing the names within each
        /// tab and keeping duplicates. For example, the tabs [A, B] and [C] give B, A, C.
        /// </summary>
        internal static List<string> GetAllVariablesNamesFromAllTabs(List<TabContent> _tabContents)
        {
            List<string> _allNames = new List<string>();

            foreach (TabContent _tabContent in _tabContents)
            {
                for (int c = _tabContent.ChildrenNames.Count - 1; c > -1; c--)
                {
                    _allNames.Add(_tabContent.ChildrenNames[c]);
                }
            }

            return _allNames;
        }


    }
}
