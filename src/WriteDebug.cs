/*
 * Keeps a newest-first, timestamped in-memory debug log in Program.DebugString, optionally showing
 * messages on the main form first. UserMessage passes text to any open form whose name contains
 * "Form1", then always records it through DeveloperMessage, which prepends entries and caps the
 * old text kept. ExportLog turns the log into XML, one element per line, and hands it to the
 * encryption helper. Errors in either caller are written back into the log rather than thrown.
 */
using System;
using System.Linq;

using System.Windows.Forms;
using System.IO;
using System.Text;
using Crypto = Enable_Tool_NG.Crypto;
using System.Xml;

namespace Enable_Tool_NG
{
    static class WriteDebug
    {
        /// <summary>
        /// write a message to form to inform the user what is going on
        /// </summary>
        internal static void UserMessage(string _text)
        {
            try
            {
                // i tracks the current form's position in the enumeration, so openedForms[i] is
                // the same form as OpenedForm.
                int i = 0;
                var openedForms = Application.OpenForms;

                foreach (Form OpenedForm in openedForms)
                {

                    if (OpenedForm.Name.Contains("Form1"))
                    {
                        Form1 form1 = (Form1)openedForms[i];
                        form1.SetText(_text);

                    }
                    i++;
                }

            }
            catch (Exception ex)
            {
                // A failed cast or update is logged here, and the text is still logged below.
                DeveloperMessage("Catching in UserMessage(): " + ex.ToString());
            }
            DeveloperMessage(_text);
        }
        
        /// <summary>
        /// writes a (composed) message to the in-memory debug log to show the developer
        /// </summary>
        internal static void DeveloperMessage(string _text)
        {

            try
            {
                int debugLength = Program.DebugString.Length;

                // Truncation keeps the start of the string, which holds the newest entries. The
                // new entry is added afterwards, so the log can exceed the cap by one entry.
                if (debugLength > Program.MAX_DEBUG_STRING_LENGTH)
                {
                    debugLength = Program.MAX_DEBUG_STRING_LENGTH;
                }

                if (debugLength != 0)
                {
                    // Keeps at most 50,000 characters of the old log before prepending, so memory
                    // stays bounded.
                    Program.DebugString = Program.DebugString.Substring(0, debugLength);
                }

                Program.DebugString = (DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + " in " + ConnectionManager.GetStateName().ToLower() + ": " + _text + "\n" + Program.DebugString);
            }
            catch
            {
                // Reached when building the normal entry throws, for example in the state lookup.
                Program.DebugString = (DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + "Catching in DeveloperMessage() Form1 not ready: " + _text + "\n" + Program.DebugString);
            }
        }


        /// <summary>
        /// exports debuglogs to external encrypted xml file
        /// </summary>
        internal static void ExportLog()
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                StringBuilder sb = new StringBuilder();
                // The trailing "\n" yields an empty last item, so "b\na\n" gives three DS
                // elements, the last one empty.
                var data = Program.DebugString.Split('\n');

                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {


                    writer.WriteStartDocument();
                    writer.WriteStartElement("LOG");

                    foreach (var line in data)
                    {
                        writer.WriteElementString("DS", line);

                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                // sb is read only after the using block disposes the writer, which flushes its
                // output.
                Crypto.EncryptFile.EncryptPFileFromString(sb.ToString(), "ET_Log.xml");
            }
            catch (Exception ex)
            {
                DeveloperMessage("Catching in ExportLog(): " + ex.ToString());
            }
        }
    }
}
