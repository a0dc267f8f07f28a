using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PDF2CADDYTIFF.Tests
{
    /// <summary>
    /// Runs window tests on one long-lived UI thread (under Xvfb), reads the forms' private parts,
    /// and answers the modal windows they open, so that no test hangs.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs the action on the UI thread and hands back what it throws.
        /// </summary>
        public static void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                Assert.True(done.Wait(TimeSpan.FromMinutes(3)), "the UI thread did not answer");
            }
            if (error != null)
                throw new Exception("On the UI thread: " + error.Message, error);
        }

        /// <summary>
        /// Pumps the message loop as Application.Run does until the condition holds (or a minute passes).
        /// </summary>
        public static void PumpUntil(Func<bool> condition, string what, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                // The idle work that Application.Run would do once the queue is empty.
                Application.RaiseIdle(EventArgs.Empty);
                Thread.Sleep(20);
            }
            Assert.True(condition(), "not reached while pumping: " + what);
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void Call(object owner, string method, params object[] args)
        {
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        /// <summary>
        /// Texts of the message boxes answered so far.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Answers each message box that opens while the action runs with the next of the given
        /// results, and hands each other modal window to the handler. Records the message texts.
        /// </summary>
        public static void Answering(Action action, DialogResult[] answers, Action<Form> onDialog = null)
        {
            Queue<DialogResult> queue = new Queue<DialogResult>(answers);
            HashSet<Form> seen = new HashSet<Form>();
            Messages.Clear();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Modal || !form.Visible || seen.Contains(form))
                        continue;
                    seen.Add(form);
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        Messages.Add(MessageText(form));
                        form.DialogResult = queue.Count > 0 ? queue.Dequeue() : DialogResult.OK;
                    }
                    else if (onDialog != null)
                        onDialog(form);
                    else
                        form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        /// <summary>
        /// The text a message box shows: every string it holds but its caption.
        /// </summary>
        static string MessageText(Form box)
        {
            List<string> texts = new List<string>();
            for (Type type = box.GetType(); type != typeof(Form); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                    if (field.FieldType == typeof(string) && field.GetValue(box) is string text && text != box.Text)
                        texts.Add(text);
            return string.Join(" ", texts);
        }
    }
}
