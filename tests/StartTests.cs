/*
 * Runs the program's private Main on a separate UI thread inside a new empty working directory,
 * while a Dialogs instance answers the legal disclaimer and any message boxes. Each test then
 * checks the disclaimer result, the recorded message box titles and the decrypted ET_Log.xml.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Xunit;

namespace Enable_Tool_NG.Tests
{
    public class StartTests
    {
        private static void RunMain()
        {
            // Main is private and static, so it is found by reflection and called with an empty
            // argument array.
            typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
        }

        [Fact]
        public void AcceptedDisclaimerLeadsToTheForcedUpdateBecauseTheToolIsExpired()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                Dialogs dialogs = null;
                Ui.Run(() =>
                {
                    // Created on the UI thread before Main, so its timer is already ticking when
                    // the disclaimer opens modally.
                    dialogs = new Dialogs();
                    RunMain();
                    dialogs.Dispose();
                });

                Assert.True(LegalDisclaimer.OkButton);
                Assert.Equal(new[] { Resources.str_forced_update_Your_version_of_Enable_Tool_is_out_of_date }, dialogs.Titles);
                Assert.Contains("maximum age", DecryptFile.DecryptXmlFile("ET_Log.xml").OuterXml);
            }
        }

        [Fact]
        public void DeclinedDisclaimerEndsWithTheLogWritten()
        {
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                Dialogs dialogs = null;
                Ui.Run(() =>
                {
                    dialogs = new Dialogs(_acceptDisclaimer: false);
                    RunMain();
                    dialogs.Dispose();
                });

                Assert.False(LegalDisclaimer.OkButton);
                // Declining the disclaimer ends the run before any message box opens.
                Assert.Empty(dialogs.Titles);
                Assert.Contains("not accept the legal statement", DecryptFile.DecryptXmlFile("ET_Log.xml").OuterXml);
            }
        }
    }
}
