/*
 * Gives each test a fresh temporary folder as the unit through HID_DEVICE_DIR, plus helpers for
 * user files, repeatable random bytes, reflection on private members and message-pumping waits.
 * Dialogs runs a background thread that finds open message boxes and file dialogs, records message
 * texts and answers them on their own threads, so code that shows modal dialogs runs unattended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// Each test gets a new unit (HID_DEVICE_DIR names a new folder) and a watcher that answers
    /// the dialogs the program opens.
    /// </summary>
    public abstract class UnitFixture
    {
        /// <summary>
        /// Public and non-public instance members, so Get and Call reach private fields and methods
        /// such as WndProc.
        /// </summary>
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        string root;
        protected string unit;
        protected Dialogs dialogs;

        [SetUp]
        public void AttachUnit()
        {
            // A new GUID-named root per test keeps tests apart; the unit folder and the user files
            // both sit inside it, so one recursive delete removes them all.
            root = Path.Combine(Path.GetTempPath(), "gps-test-" + Guid.NewGuid().ToString("N"));
            unit = Path.Combine(root, "unit");
            Directory.CreateDirectory(unit);
            // This attaches the unit for the whole process, in normal mode because the new folder
            // has no update-mode file.
            Environment.SetEnvironmentVariable("HID_DEVICE_DIR", unit);
            dialogs = new Dialogs();
        }

        [TearDown]
        public void DetachUnit()
        {
            // The watcher stops first, before the unit is detached and its folder deleted.
            dialogs.Dispose();
            Environment.SetEnvironmentVariable("HID_DEVICE_DIR", null);
            Directory.Delete(root, true);
        }

        protected string InUnit(string name) { return Path.Combine(unit, name); }

        protected static byte[] RandomBytes(int length)
        {
            byte[] bytes = new byte[length];
            // Seeding Random with the length gives the same bytes for the same length on every
            // run, so a failure repeats.
            new Random(length).NextBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// A path beside the unit's folder, written with content unless that is null.
        /// </summary>
        protected string UserFile(string name, byte[] content = null)
        {
            string path = Path.Combine(root, name);
            // With no content the path stays absent, which the missing-file tests rely on.
            if (content != null) File.WriteAllBytes(path, content);
            return path;
        }

        protected static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Members).GetValue(owner);
        }

        protected static void Call(object owner, string name, params object[] args)
        {
            owner.GetType().GetMethod(name, Members).Invoke(owner, args);
        }

        /// <summary>
        /// Pumps the calling thread's messages (timers included) until done() or the time is up.
        /// </summary>
        protected static bool WaitFor(Func<bool> done, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done() && DateTime.Now < end)
            {
                // DoEvents lets the window's timers and BeginInvoke calls run on this thread while
                // waiting.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // The last check decides the result, so a condition met right at the deadline still
            // counts.
            return done();
        }
    }

    /// <summary>
    /// Records and closes every MessageBox with Answer; gives a file dialog FileName and accepts it,
    /// or cancels it while FileName is null.
    /// </summary>
    public class Dialogs : IDisposable
    {
        const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance;
        readonly List<string> messages = new List<string>();
        readonly Thread watcher;
        volatile bool stopped;
        /// <summary>
        /// Read once for each file dialog, so a change applies only to dialogs found later.
        /// </summary>
        public volatile string FileName;
        public DialogResult Answer = DialogResult.OK;

        public Dialogs()
        {
            watcher = new Thread(Watch) { IsBackground = true };
            watcher.Start();
        }

        public bool Shown(string message)
        {
            lock (messages) return messages.Contains(message);
        }

        public int Count
        {
            get { lock (messages) return messages.Count; }
        }

        public void Dispose()
        {
            stopped = true;
            // Join returns once the watcher thread has ended, so no new answer is posted after
            // Dispose.
            watcher.Join();
        }

        void Watch()
        {
            List<Form> answered = new List<Form>();
            while (!stopped)
            {
                Thread.Sleep(50);
                try
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // Each form is answered only once; a hidden form is skipped until it
                        // shows.
                        if (answered.Contains(form) || !form.Visible) continue;
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            lock (messages) messages.Add((string)form.GetType().GetField("msgbox_text", Members).GetValue(form));
                            DialogResult answer = Answer;
                            // The answer is set through BeginInvoke on the form's own thread, and
                            // setting DialogResult closes the modal box with that result.
                            form.BeginInvoke((MethodInvoker)delegate { form.DialogResult = answer; });
                        }
                        else if (form.GetType().Name == "DialogForm")
                        {
                            FileDialog dialog = (FileDialog)form.GetType().GetField("owner", Members).GetValue(form);
                            string fileName = FileName;
                            form.BeginInvoke((MethodInvoker)delegate
                            {
                                // A null FileName picks the cancel button, so the dialog returns
                                // Cancel.
                                if (fileName != null)
                                {
                                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Members).GetValue(dialog)).Text = fileName;
                                }
                                ((Button)typeof(FileDialog).GetField(fileName != null ? "openSaveButton" : "cancelButton", Members).GetValue(dialog)).PerformClick();
                            });
                        }
                        else continue;
                        answered.Add(form);
                        // One form per pass; the next pass rereads OpenForms, which the posted
                        // answer may have changed.
                        break;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The list of open forms changed while it was read; read it again.
                }
            }
        }
    }
}
