/*
 * Sends one plain-text email over SMTP with SSL on port 587 and reports success as a boolean. The
 * sender address and the login come from EncryptFile.Decrypt. The body joins headline, body and
 * salutation with blank lines. Any exception, while building the message or while sending it, is
 * logged and turns into false.
 */
using Enable_Tool_NG;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.Tabs_Operations;
using Enable_Tool_NG.xDialog;

using MetroFramework;
using MetroFramework.Forms;

using Microsoft.Win32;

using System;
using System.Management;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    /// <summary>
    /// This class uses "1blu" for email sending.
    /// </summary>
    internal class Mail : Form
    {
        #region Methods

        internal static bool SendMail(
            string _adress, 
            string _subject, 
            string _headline, 
            string _body, 
            string _salutation)
        {
            try
            {

                MailMessage mail = new MailMessage()
                {
                    From = new MailAddress(
                        address: EncryptFile.Decrypt("dihGych2d92fMn1FWAZxqtr0wvdt8b2Cykhm8EKSeBkUTco1DWGQFOjcAuf5UQIr"),
                        displayName: "Enable-Tool Registration Service")
                };
                // A malformed recipient address throws here and lands in the outer catch, which
                // returns false.
                mail.To.Add(_adress);



                mail.Subject = _subject;
                // For headline "Hi", body "Text" and salutation "Bye", this gives Hi, a blank
                // line, Text, a blank line, Bye.
                mail.Body = _headline + "\n\n" + _body + "\n\n" + _salutation;

                // Timeout is in milliseconds, so Send gives up after 10 seconds.
                SmtpClient smtpClient = new SmtpClient()
                {
                    UseDefaultCredentials = false,
                    Credentials = new NetworkCredential(
                        userName: EncryptFile.Decrypt(""),
                        password: EncryptFile.Decrypt("")),
                    Host = "smtp.1blu.de",
                    Port = 587,
                    EnableSsl = true,
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    Timeout = 10000
                };

                try
                {
                    smtpClient.Send(mail);
                    return true;
                }
                catch (Exception _ex)
                {
                    WriteDebug.DeveloperMessage("In eMail.send: " + _ex);
                    return false;
                }
                finally
                {
                    // Runs whether Send succeeded or threw, so both objects are disposed before
                    // the result is returned.
                    mail.Dispose();
                    smtpClient.Dispose();
                }
            }
            catch (Exception _ex)
            {
                WriteDebug.DeveloperMessage("In eMail.send: " + _ex);
                return false;
            }
        }
        #endregion Methods
    }
}
