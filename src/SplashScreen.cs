/*
 * Shows a borderless, topmost start window whose bar follows the shared
 * Program.splashScreenProgressValue. A 50 ms timer adds Program.splashScreenProgressIncrement on
 * each tick, and the form closes itself once the value reaches 100.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Short splash screen, shown on its own thread while the tool starts. It shows the progress in
    /// Program.splashScreenProgressValue and closes itself when the progress is full.
    /// </summary>
    class SplashScreen : Form
    {
        private Label labelSplash;
        private ProgressBar progressBarSplash;
        private Timer timerSplash;

        internal SplashScreen()
        {
            InitializeComponent();
        }

        private void timerSplash_Tick(object _sender, EventArgs _e)
        {
            // The splash screen moves on by itself; each loading step moves it on faster
            Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;
            // Clamped because a Value above the bar's Maximum of 100 throws; with an increment of
            // 3 the value reaches 102 on tick 34.
            progressBarSplash.Value = Math.Min(Program.splashScreenProgressValue, 100);

            if (Program.splashScreenProgressValue >= 100)
            {
                timerSplash.Enabled = false;
                Close();
            }
        }

        private void InitializeComponent()
        {
            this.labelSplash = new Label();
            this.progressBarSplash = new ProgressBar();
            this.timerSplash = new Timer();
            this.SuspendLayout();
            // 
            // labelSplash
            // 
            this.labelSplash.Font = new Font("Segoe UI", 16, FontStyle.Regular);
            this.labelSplash.Location = new Point(20, 30);
            this.labelSplash.Name = "labelSplash";
            this.labelSplash.Size = new Size(360, 40);
            this.labelSplash.Text = "Starting V" + Program.EtVersionString;
            this.labelSplash.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // progressBarSplash
            // 
            this.progressBarSplash.Location = new Point(20, 90);
            this.progressBarSplash.Name = "progressBarSplash";
            this.progressBarSplash.Size = new Size(360, 20);
            // 
            // timerSplash
            // 
            this.timerSplash.Interval = 50;
            this.timerSplash.Enabled = true;
            this.timerSplash.Tick += new EventHandler(this.timerSplash_Tick);
            // 
            // SplashScreen
            // 
            this.BackColor = Color.White;
            this.ClientSize = new Size(400, 140);
            this.Controls.Add(this.labelSplash);
            this.Controls.Add(this.progressBarSplash);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SplashScreen";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
