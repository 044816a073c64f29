using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program keeps its state in static fields, so the tests run one after the other
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enable_Tool_NG.Tests
{
    /// <summary>
    /// Runs test code on its own UI thread, so that modal dialogs get a message loop
    /// </summary>
    internal static class Ui
    {
        internal static void Run(Action _action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    _action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "UI thread did not finish");
            if (error != null)
            {
                throw new Exception("Failure on the UI thread", error);
            }
        }

        /// <summary>
        /// Lets the message loop of this thread run for a while (timers, events)
        /// </summary>
        internal static void Pump(int _milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(_milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// Answers the dialogs that open on the current UI thread and records their text: message
    /// boxes (title and message) and the legal disclaimer. Create it on the UI thread.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        internal readonly List<string> Titles = new List<string>();
        internal readonly List<string> Messages = new List<string>();

        private readonly Func<string, string, DialogResult> _answer;
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly HashSet<Form> _answered = new HashSet<Form>();

        /// <summary>
        /// _answer gets title and message of a message box and returns the button to click;
        /// _acceptDisclaimer decides the legal disclaimer.
        /// </summary>
        internal Dialogs(Func<string, string, DialogResult> _answer = null, bool _acceptDisclaimer = true)
        {
            this._answer = _answer ?? ((_title, _message) => DialogResult.OK);
            _timer.Tick += (_sender, _e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Visible || _answered.Contains(form))
                    {
                        continue;
                    }

                    if (form.Name == "MetroMessageBox")
                    {
                        _answered.Add(form);
                        string message = form.Controls.Find("labelMessage", true)[0].Text;
                        Titles.Add(form.Text);
                        Messages.Add(message);
                        Click(form, "button" + this._answer(form.Text, message));
                    }
                    else if (form.Name == "LegalDisclaimer")
                    {
                        _answered.Add(form);
                        Click(form, _acceptDisclaimer ? "buttonAccept" : "buttonDecline");
                    }
                }
            };
            _timer.Start();
        }

        private static void Click(Form _form, string _buttonName)
        {
            Control[] buttons = _form.Controls.Find(_buttonName, true);
            if (buttons.Length == 0)
            {
                _form.Close();
                return;
            }
            ((Button)buttons[0]).PerformClick();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }

    /// <summary>
    /// A new empty working directory for one test; the program reads and writes its files there
    /// </summary>
    internal sealed class WorkingDirectory : IDisposable
    {
        private readonly string _previous = Directory.GetCurrentDirectory();
        internal readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "et_test_" + Guid.NewGuid().ToString("N"));

        internal WorkingDirectory()
        {
            Directory.CreateDirectory(Path);
            Directory.SetCurrentDirectory(Path);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previous);
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
