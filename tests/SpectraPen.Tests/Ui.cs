using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives WinForms under Xvfb: runs the message loop, finds controls, and answers every modal
    /// dialog that opens (message boxes by their text), keeping what they said.
    /// </summary>
    public sealed class Ui : IDisposable
    {
        private static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            ?.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        public readonly List<string> Dialogs = new List<string>();

        /// <summary>
        /// Gives the answer to a dialog; it may also fill the dialog or click one of its buttons
        /// (and answer None). The default is OK.
        /// </summary>
        public Func<Form, string, DialogResult> Answer = (form, text) => DialogResult.OK;

        public Ui()
        {
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (form != null)
                {
                    string text = MessageText != null && MessageText.DeclaringType.IsInstanceOfType(form) ? (string)MessageText.GetValue(form) : form.Text;
                    Dialogs.Add(text);
                    var answer = Answer(form, text);
                    if (answer != DialogResult.None)
                        form.DialogResult = answer;
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }

        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work = new System.Collections.Concurrent.BlockingCollection<Action>();

        /// <summary>
        /// Runs the action on the one thread that shows windows (Mono ties WinForms' own
        /// synchronization context to the first such thread) and passes on what failed there.
        /// </summary>
        public static void OnThread(Action action)
        {
            lock (Work)
            {
                if (UiThread == null)
                {
                    UiThread = new Thread(() =>
                    {
                        foreach (var work in Work.GetConsumingEnumerable())
                            work();
                    }) { IsBackground = true };
                    UiThread.SetApartmentState(ApartmentState.STA);
                    UiThread.Start();
                }
            }
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
                throw new TargetInvocationException(failure.Message, failure);
        }

        private static Thread UiThread;

        /// <summary>
        /// The main window names its thread, which Mono allows once per thread; this forgets the
        /// name so the next window can set it again.
        /// </summary>
        public static void ForgetThreadName()
        {
            var thread = typeof(Thread).GetField("internal_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Thread.CurrentThread);
            var flags = thread.GetType().GetField("flags", BindingFlags.NonPublic | BindingFlags.Instance);
            flags.SetValue(thread, new IntPtr(((IntPtr)flags.GetValue(thread)).ToInt64() & ~2L)); // the "name set" flag
        }

        public static bool Pump(Func<bool> until, int milliseconds = 30000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return until();
        }

        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (var child in All(c))
                    yield return child;
            }
        }

        public static T Find<T>(Control root, string name = null) where T : Control
        {
            return All(root).OfType<T>().First(c => name == null || c.Name == name);
        }

        /// <summary>
        /// Clicks a control as the user would, also on a tab page that is not in front.
        /// </summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static Form Show(Control content, int width = 1000, int height = 600)
        {
            var form = new Form { Width = width, Height = height };
            form.Controls.Add(content);
            form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
