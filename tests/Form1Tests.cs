/*
 * Checks that a main window opened for a chosen variables configuration builds its tab pages from
 * the configured entries, adds a service page after them, and fills the selected page's grid
 * straight away. A second window opened with role 911 gets a different tab set and grid. The role
 * is a static value, so it is reset in a finally block and later tests start from role 100 again.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Enable_Tool_NG.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void OpensAndBuildsTheTabsOfTheSelectedConfig()
        {
            // One WorkingDirectory scope spans both window runs and is disposed only after the
            // role has been reset.
            using (WorkingDirectory directory = new WorkingDirectory())
            {
                // the first window of the program: no tab was selected before
                Form1.CurrentlySelectedTabName = "";
                Ui.Run(() =>
                {
                    // Each argument after the role names a tab, with a comma-separated variable
                    // list after a colon; serviceTab has no list, as the assertions below read
                    // them.
                    using (Dialogs dialogs = new Dialogs())
                    using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed,SM_State", "serviceTab", "Log:SM_State"))
                    {
                        TabControl tabs = TestData.Get<TabControl>(form, "tabControl1");
                        // The three configured entries keep their given order, and tabPeService,
                        // which no argument names, is appended last.
                        Assert.Equal(new[] { "Parameters", "serviceTab", "Log", "tabPeService" }, tabs.TabPages.Cast<TabPage>().Select(_page => _page.Name));
                        // the designer's service page keeps its controls
                        Assert.Contains(TestData.Get<GroupBox>(form, "groupBoxErrorcodeDecoder"), tabs.TabPages[1].Controls.Cast<Control>());
                        // The count equals the full motor controller list in TestData, not just
                        // the two variables placed on Parameters.
                        Assert.Equal(TestData.MotorControllerVariables.Length, Variables.AvailableVariables.Count);
                        // the selected page shows its variables at once
                        DataGridView grid = TestData.Get<DataGridView>(form, "dataGridView1");
                        // The single dataGridView1 is a child of the selected page, so it has been
                        // moved there as part of opening the window.
                        Assert.Same(tabs.SelectedTab, grid.Parent);
                        Assert.Equal(new[] { "APP_C_Speed", "SM_State" }, grid.Rows.Cast<DataGridViewRow>().Select(_row => _row.Cells[0].Value));
                        // No message was recorded while the window opened and built its tabs.
                        Assert.Empty(dialogs.Messages);
                    }
                });

                // a developer gets the groups of the variable description and the Log tab; the
                // later tests run in the role of the first window again
                try
                {
                    Ui.Run(() =>
                    {
                        using (Dialogs dialogs = new Dialogs())
                        using (Form1 form = TestData.OpenForm1("911", "Parameters:APP_C_Speed,SM_State", "Log:SM_State"))
                        {
                            TabControl tabs = TestData.Get<TabControl>(form, "tabControl1");
                            // With role 911 the Parameters entry gives no page; one GROUP page
                            // comes first, then Log and the service page.
                            Assert.Equal(new[] { "GROUP", "Log", "tabPeService" }, tabs.TabPages.Cast<TabPage>().Select(_page => _page.Name));
                            // Every motor controller variable is listed in TestData order, each
                            // name being the text before the first '|' of its entry.
                            Assert.Equal(TestData.MotorControllerVariables.Select(_v => _v.Split('|')[0]), TestData.Get<DataGridView>(form, "dataGridView1").Rows.Cast<DataGridViewRow>().Select(_row => _row.Cells[0].Value));
                        }
                    });
                }
                finally
                {
                    // Reset in finally so that a failed assertion in the 911 run still puts the
                    // static role back.
                    VariableConfigXmlProvider.User_Role = "100";
                }
            }
        }
    }
}
