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
                    else if (form.GetType().Name == "MessageBoxForm")
                    {
                        // Mono's own message box (e.g. of a file dialog): noted and closed
                        _answered.Add(form);
                        Titles.Add(form.Text);
                        Messages.Add(string.Join(" ", form.Controls.Cast<Control>().Select(_c => _c.Text)));
                        form.Close();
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
    /// Answers the file dialogs (Mono's FileDialog is a form with a file name box and an accept
    /// button) with the queued paths, a null path cancels; accepts the snapshot signature dialog.
    /// Create it on the UI thread.
    /// </summary>
    internal sealed class FileDialogs : IDisposable
    {
        internal readonly Queue<string> Paths = new Queue<string>();
        internal readonly List<string> Titles = new List<string>();
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly HashSet<Form> _answered = new HashSet<Form>();

        internal FileDialogs(params string[] _paths)
        {
            foreach (string path in _paths)
            {
                Paths.Enqueue(path);
            }
            _timer.Tick += (_sender, _e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Visible || _answered.Contains(form))
                    {
                        continue;
                    }
                    if (form.Name == "CreateSignature")
                    {
                        _answered.Add(form);
                        ((Button)form.AcceptButton).PerformClick();
                    }
                    else if (form.GetType().Name == "DialogForm" && form.AcceptButton != null)
                    {
                        _answered.Add(form);
                        Titles.Add(form.Text);
                        string path = Paths.Count > 0 ? Paths.Dequeue() : null;
                        if (path == null)
                        {
                            ((Button)form.CancelButton).PerformClick();
                            continue;
                        }
                        // into the file's folder first (the dialog may start in a folder that is gone), then the file
                        ComboBox fileName = form.Controls.OfType<ComboBox>().Single(_box => _box.DropDownStyle == ComboBoxStyle.DropDown);
                        fileName.Text = Path.GetDirectoryName(path);
                        ((Button)form.AcceptButton).PerformClick();
                        fileName.Text = Path.GetFileName(path);
                        ((Button)form.AcceptButton).PerformClick();
                    }
                }
            };
            _timer.Start();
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
