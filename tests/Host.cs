using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TORVEBEX;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TORVEBEX.Tests
{
    /// <summary>
    /// Hosts the control in a form on the tests' UI thread, as the page does. While CloseBoxes is on,
    /// it closes each message box by clicking its button, as a person would, keeping its text.
    /// Details keeps each text the detail line has shown.
    /// </summary>
    sealed class Host
    {
        public readonly torvebex Control = new torvebex();
        public readonly List<string> Boxes = new List<string>();
        public readonly List<string> Details = new List<string>();
        public bool CloseBoxes = true;
        private readonly Form form = new Form();
        private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };

        private Host()
        {
            form.Controls.Add(Control);
            form.Show();
            Find<Label>("lbl_detail").TextChanged += (sender, e) => Details.Add(Detail);
            closer.Tick += (sender, e) => CloseMessageBoxes();
            closer.Start();
        }

        // One UI thread for the whole run: Mono's Windows Forms posts WebClient's progress to the
        // first thread that ran a message loop.
        private static readonly Control ui = StartUiThread();

        private static Control StartUiThread()
        {
            Control marshal = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                marshal = new Control();
                marshal.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return marshal;
        }

        public static void Run(Action<Host> steps)
        {
            Exception failure = null;
            var done = new ManualResetEvent(false);
            ui.BeginInvoke((MethodInvoker)(() =>
            {
                var host = new Host();
                try { steps(host); }
                catch (Exception e) { failure = e; }
                host.closer.Dispose();
                host.form.Dispose();
                done.Set();
            }));
            if (!done.WaitOne(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("the control's UI thread is still busy (a message box left open?)");
            if (failure != null)
                throw new Exception("on the UI thread", failure);
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)Control.Controls[name];
        }

        public string Detail
        {
            get { return Find<Label>("lbl_detail").Text; }
        }

        public void Click(string button)
        {
            Find<Button>(button).PerformClick();
        }

        public void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("the job did not finish; detail line: " + Detail);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private void CloseMessageBoxes()
        {
            if (!CloseBoxes)
                return;
            foreach (Form box in Application.OpenForms)
            {
                // Mono's MessageBox keeps its text in this field; a person reads it off the screen.
                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text == null)
                    continue;
                Boxes.Add(((string)text.GetValue(box)).Trim());
                foreach (Control button in box.Controls)
                {
                    if (button is Button)
                    {
                        ((Button)button).PerformClick();
                        return;
                    }
                }
            }
        }
    }
}
